/*
 * Exception for a transaction that was already performed; the ID constructor fills a Russian
 * template, while the string constructor takes a ready-made message.
 */
using System;
using System.Runtime.Serialization;

namespace UniversalDeviceManager.Exceptions
{
    [Serializable]
    public class TransactionWasPerformedEarlierException: Exception
    {
        /// <summary>
        /// String.Format puts the ID into the {0} placeholder, so ID 42 ends the message with "ID:
        /// 42".
        /// </summary>
        public TransactionWasPerformedEarlierException(uint idTransaction) : base(String.Format(_message, idTransaction)) { }
        public TransactionWasPerformedEarlierException(string message) : base(message) { }
        protected TransactionWasPerformedEarlierException(SerializationInfo info, StreamingContext contex) : base(info, contex) { }

        private static string _message = "Транзакция уже выполнялась ранее! ID: {0}";
    }
}

using System;
using System.Threading;
using UniversalDeviceManager.Devices;

namespace UniversalDeviceManager.Transactions
{
    /// <summary>
    /// Sends a ready request as it is and keeps the raw answer; checking the answer is left to
    /// the caller.
    /// </summary>
    public class WriteByteHighPriorityTask : HighPriorityTask
    {
        private readonly byte[] _request;

        /// <summary>
        /// Сырой ответ устройства, пустой массив, если ответа не было
        /// </summary>
        public byte[] RecoverByte = Array.Empty<byte>();

        /// <summary>
        /// Создает экземпляр задачи отправки готового пакета [высокоприоритетная]
        /// </summary>
        /// <param name="device">Устройство, на канал которого отправляется пакет</param>
        /// <param name="rawRequest">Пакет для отправки</param>
        public WriteByteHighPriorityTask(SlaveDevice device, byte[] rawRequest)
            : base(device, null, new CancellationToken())
        {
            _request = rawRequest ?? throw new NullReferenceException("Буфер для записи не может быть NULL");
        }

        protected internal override int WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswerMS, out int firstAnswerBlockSize)
        {
            // The answer length is unknown, so the whole answer is read up to the silence.
            firstAnswerBlockSize = 0;
            Buffer.BlockCopy(_request, 0, sndBuf, 0, _request.Length);
            return _request.Length;
        }

        protected internal override TransactionResult ProcessAnswer(ref int newTrNumber, byte[] sndBuf, int sendedBytes, byte[] rcvBuf, int receivedBytes)
        {
            newTrNumber = 0;
            RecoverByte = new byte[receivedBytes];
            Buffer.BlockCopy(rcvBuf, 0, RecoverByte, 0, receivedBytes);
            return receivedBytes == 0 ? TransactionResult.NoAnswer : TransactionResult.Done;
        }
    }
}

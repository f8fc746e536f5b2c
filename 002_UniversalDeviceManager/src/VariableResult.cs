/*
 * Carries the outcome of a variable operation: the transaction status, a message and, in the
 * generic form, the value.
 */
using UniversalDeviceManager.Devices;

namespace UniversalDeviceManager
{
    [System.Diagnostics.DebuggerDisplay("ResultStatus: {ResultStatus}, Value: {Value}")]
    public class VariableResult<T> : VariableResult
    {
        /// <summary>
        /// Stored even when the status is not Done, so IsSuccessfully tells whether it holds data.
        /// </summary>
        public readonly T Value;

        public VariableResult(T value, TransactionResult resultStatus, string message) : base(resultStatus, message)
        {
            Value = value;
        }

        public override string ToString()
        {
            return $"Status: {ResultStatus}, Value: {Value}";
        }
    }

    public class VariableResult
    {
        public readonly TransactionResult ResultStatus;
        public readonly bool IsSuccessfully;
        public readonly string Message;

        public VariableResult(TransactionResult resultStatus, string message)
        {
            ResultStatus = resultStatus;
            // Success means exactly Done; every other status, Undefined included, counts as
            // failure.
            IsSuccessfully = resultStatus == TransactionResult.Done;
            Message = message;
        }

        public override string ToString()
        {
            return $"Status: {ResultStatus}";
        }
    }
}

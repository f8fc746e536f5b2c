/*
 * Plain data record for one logged exchange: raw bytes, time, task id and name, log type and
 * result.
 */
using System;

namespace UniversalDeviceManager
{
    public class ExchangeMessageArgs
    {
        public byte[] Message;
        public TimeSpan Time;
        public uint TaskId;
        public string TaskName;
        public LogEventType LogType;
        public TransactionResult TransactionResult;
    }
}

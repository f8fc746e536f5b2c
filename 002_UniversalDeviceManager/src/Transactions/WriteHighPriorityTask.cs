/*
 * A high-priority task that writes one variable. WriteCommandToSndBuf builds the packet with the
 * protocol's MakePacketWrite from the stored value bytes, and ProcessAnswer passes the reply to
 * the protocol's ParsePacket for the same variable.
 */
using System;
using System.Threading;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.TransactionReport;
using UniversalDeviceManager.Protocol;

namespace UniversalDeviceManager.Transactions
{
    public class WriteHighPriorityTask : HighPriorityTask
    {
        public ASlaveVariable Variable;
        public byte[] _buff;

        /// <summary>
        /// Создает экземпляр задачи записи переменной в устройство [высокоприоритетная]
        /// </summary>
        /// <param name="device">Устройство, для записи переменной</param>
        /// <param name="variable">Записываемая переменная</param>
        /// <param name="value">Записываемое значение</param>
        public WriteHighPriorityTask(SlaveDevice device, ASlaveVariable variable, byte[] value) 
            : base(device, null, new CancellationToken())
        {
            // The task gets a default CancellationToken, which can never be cancelled. A null
            // value buffer throws here, but the variable itself is not checked.
            Variable = variable;
            _buff = value ?? throw new NullReferenceException("Буфер для записи не может быть NULL");
        }

        protected internal override int WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswerMS, out int firstAnswerBlockSize)
        {
            // The expected size of the first reply block comes from the protocol, whose default
            // implementation returns 0.
            firstAnswerBlockSize = ProtocolData.GetPositionPackageSize();
            return ProtocolData.MakePacketWrite(DeviceSource, Variable, sndBuf, _buff);
        }

        protected internal override TransactionResult ProcessAnswer(ref int newTrNumber, byte[] sndBuf, int sendedBytes, byte[] rcvBuf, int receivedBytes)
        {
            return ProtocolData.ParsePacket(Variable, ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);
        }

    }
}

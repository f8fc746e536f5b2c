using System.Threading;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.Protocol;

namespace UniversalDeviceManager.Transactions
{
    /// <summary>
    /// Reads one variable as a single transaction; the packet format and the reply parsing are
    /// both delegated to the device's protocol.
    /// </summary>
    public class ReadHighPriorityTask : HighPriorityTask
    {
        public ASlaveVariable Variable;
        private readonly byte[] _param;

        /// <summary>
        /// Создает экземпляр задачи чтения переменной из устройства [высокоприоритетная]
        /// </summary>
        /// <param name="device">Устройство, из которого читается переменная</param>
        /// <param name="variable">Читаемая переменная</param>
        public ReadHighPriorityTask(SlaveDevice device, ASlaveVariable variable)
            : this(device, variable, null)
        {
        }

        /// <summary>
        /// Создает экземпляр задачи чтения переменной с дополнительными параметрами запроса
        /// </summary>
        /// <param name="device">Устройство, из которого читается переменная</param>
        /// <param name="variable">Читаемая переменная</param>
        /// <param name="param">Параметры запроса, передаются протоколу без изменений</param>
        public ReadHighPriorityTask(SlaveDevice device, ASlaveVariable variable, byte[] param)
            : base(device, null, new CancellationToken())
        {
            Variable = variable;
            _param = param;
        }

        protected internal override int WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswerMS, out int firstAnswerBlockSize)
        {
            firstAnswerBlockSize = ProtocolData.GetPositionPackageSize();
            return ProtocolData.MakePacketRead(new MakeCmdReadArg { Device = DeviceSource, Variable = Variable, Param = _param }, sndBuf);
        }

        protected internal override TransactionResult ProcessAnswer(ref int newTrNumber, byte[] sndBuf, int sendedBytes, byte[] rcvBuf, int receivedBytes)
        {
            return ProtocolData.ParsePacket(Variable, ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);
        }
    }
}

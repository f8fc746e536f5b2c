using System;
using System.Threading;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Transactions
{
    /// <summary>
    /// Runs one command of the device as a single transaction; the packet format and the reply
    /// parsing are both delegated to the device's protocol.
    /// </summary>
    public class RunningCommandTask : HighPriorityTask
    {
        public readonly VariableCommandParam CommandParam;

        /// <summary>
        /// Создает экземпляр задачи выполнения команды с параметрами [высокоприоритетная]
        /// </summary>
        /// <param name="device">Устройство, выполняющее команду</param>
        /// <param name="commandParam">Команда и её параметры</param>
        public RunningCommandTask(SlaveDevice device, VariableCommandParam commandParam)
            : base(device, null, new CancellationToken())
        {
            CommandParam = commandParam;
        }

        /// <summary>
        /// Создает экземпляр задачи выполнения команды без параметров
        /// </summary>
        public RunningCommandTask(SlaveDevice device, SlaveVarCommand command)
            : this(device, new VariableCommandParam(command))
        {
        }

        protected internal override int WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswerMS, out int firstAnswerBlockSize)
        {
            firstAnswerBlockSize = ProtocolData.GetPositionPackageSize();
            // A command without parameters goes out with an empty parameter block.
            return ProtocolData.MakePacketCommand(DeviceSource, CommandParam.VariableCommand, CommandParam.Param ?? Array.Empty<byte>(), sndBuf);
        }

        protected internal override TransactionResult ProcessAnswer(ref int newTrNumber, byte[] sndBuf, int sendedBytes, byte[] rcvBuf, int receivedBytes)
        {
            return ProtocolData.ParsePacketCommand(CommandParam.VariableCommand, ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Threading;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Protocol;

namespace UniversalDeviceManager.Transactions
{
    /// <summary>
    /// Reads a group either one packet per part the protocol splits it into (GetReadParts) or one
    /// variable per transaction, depending on the protocol. The variables of the group are updated
    /// in place. Commands given with their parameters are run first, one per transaction.
    /// </summary>
    public class ReadListOfVariablesTask : HighPriorityTask
    {
        public readonly IList<ASlaveVariable> Variables;
        private readonly GroupOfVariables _group;
        private IList<GroupOfVariables> _parts;
        private readonly VariableCommandParam[] _commandParams;
        private int _commandNumber;

        /// <summary>
        /// Создает экземпляр задачи чтения группы переменных из устройства
        /// </summary>
        /// <param name="taskSource">Слейв-устройство, из которого читается группа переменных</param>
        /// <param name="commandParams">Команды с параметрами, выполняемые перед чтением</param>
        public ReadListOfVariablesTask(SlaveDevice taskSource, GroupOfVariables group, params VariableCommandParam[] commandParams)
            : base(taskSource, null, new CancellationToken())
        {
            _group = group;
            Variables = group;
            _commandParams = commandParams;
        }

        protected internal override int WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswerMS, out int firstAnswerBlockSize)
        {
            firstAnswerBlockSize = ProtocolData.GetPositionPackageSize();

            IsTaskCancel();

            if (_commandNumber < _commandParams.Length)
            {
                var commandParam = _commandParams[_commandNumber];
                return ProtocolData.MakePacketCommand(DeviceSource, commandParam.VariableCommand, commandParam.Param ?? Array.Empty<byte>(), sndBuf);
            }

            // The first read after the commands starts from the first part or variable.
            if (_commandNumber == _commandParams.Length && _commandNumber > 0)
            {
                _commandNumber++;
                trNumber = 0;
            }

            if (ProtocolData.IsProtocolMultiReadVariable)
            {
                if (trNumber == 0)
                    _parts = ProtocolData.GetReadParts(_group);
                return ProtocolData.MakePacketMultiRead(DeviceSource, _parts[trNumber], sndBuf);
            }

            if (trNumber < Variables.Count)         // если еще не запросили все переменные, надо продолжать запрос
            {
                return ProtocolData.MakePacketRead(new MakeCmdReadArg { Device = DeviceSource, Variable = Variables[trNumber] }, sndBuf);
            }

            trNumber = 0;
            return 0;
        }

        protected internal override TransactionResult ProcessAnswer(ref int newTrNumber, byte[] sndBuf, int sendedBytes, byte[] rcvBuf, int receivedBytes)
        {
            var result = TransactionResult.Undefined;

            IsTaskCancel();

            if (_commandNumber < _commandParams.Length)
            {
                result = ProtocolData.ParsePacketCommand(_commandParams[_commandNumber].VariableCommand, ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);
                // A step number above 0 keeps the exchange going to the next command or the reads.
                if (result == TransactionResult.Done)
                {
                    _commandNumber++;
                    newTrNumber = 1;
                }
                return result;
            }

            if (ProtocolData.IsProtocolMultiReadVariable)
            {
                var part = newTrNumber;
                result = ProtocolData.ParsePacketMulti(_parts[part], ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);
                // Each part is one request; the next one follows a read part, 0 ends the task.
                if (result == TransactionResult.Done && _parts.Count > 1)
                    newTrNumber = part + 1 < _parts.Count ? part + 1 : 0;
                return result;
            }

            if (newTrNumber < Variables.Count)
            {
                result = ProtocolData.ParsePacket(Variables[newTrNumber], ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);
                // No answer or bad data keeps the step, so the executor repeats the same request.
                if (result != TransactionResult.NoAnswer && result != TransactionResult.DataError)
                {
                    ++newTrNumber;
                }
            }
            else
            {
                newTrNumber = 0;
            }

            return result;
        }
    }
}

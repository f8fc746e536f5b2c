/*
 * A high-priority task that writes a group of variables. If the protocol supports multi-write, a
 * single packet built by MakePacetMultiWrite covers the whole group and ParsePacketMulti parses
 * its reply. Otherwise trNumber indexes the group: WriteCommandToSndBuf builds a write for the
 * current variable, and ProcessAnswer parses its reply, advances the index and reports progress. A
 * returned length of 0 with trNumber reset to 0 signals that every variable has been written.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.TransactionReport;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Protocol;
using System.Linq;

namespace UniversalDeviceManager.Transactions
{
    public class WriteListHighPriorityTask : HighPriorityTask
    {
        public readonly IList<ASlaveVariable> Variables;
        private readonly GroupOfVariables _group;
        TaskProgress _taskProgress;

        /// <summary>
        /// Создает экземпляр задачи записи группы переменных в устройство
        /// </summary>
        /// <param name="taskSource">Слейв-устройство, куда записывается группа переменных</param>
        public WriteListHighPriorityTask(SlaveDevice taskSource, GroupOfVariables group, TaskProgress taskProgress = null)
            : base(taskSource, null, new CancellationToken())
        {
            _taskProgress = taskProgress;

            _group = group;
            // Variables and _group refer to the same group object.
            Variables = group;
        }

        protected internal override int WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswerMS, out int firstAnswerBlockSize)
        {
            firstAnswerBlockSize = ProtocolData.GetPositionPackageSize();

            IsTaskCancel();

            if (ProtocolData.IsProtocolMultiWriteVariable)
            {
                return ProtocolData.MakePacetMultiWrite(DeviceSource, _group, sndBuf);
            }

            // Progress is initialized only at the start of the sequence, with the total variable
            // count.
            if(trNumber == 0)
            {
                _taskProgress?.Inizialization(Variables.Count);
            }

            if (trNumber < Variables.Count)         // если еще не запросили все переменные, надо продолжать запрос
            {
                ASlaveVariable variable = Variables[trNumber];
                // Each variable is written from its own current data buffer.
                byte[] dataBuff = variable.GetDataBuffer();
                return ProtocolData.MakePacketWrite(DeviceSource, variable, sndBuf, dataBuff);
            }

            // With 3 variables, indices 0, 1 and 2 produce packets and ProcessAnswer advances the
            // index to 3. This call then resets the index to 0 and returns 0.
            trNumber = 0;
            return 0;
        }

        protected internal override TransactionResult ProcessAnswer(ref int newTrNumber, byte[] sndBuf, int sendedBytes, byte[] rcvBuf, int receivedBytes)
        {
            var result = TransactionResult.Undefined;

            IsTaskCancel();

            if (ProtocolData.IsProtocolMultiWriteVariable)
            {
                return ProtocolData.ParsePacketMulti(_group, ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);
            }

            // An empty reply, or an index past the end, resets the index to 0 and returns
            // Undefined.
            if (newTrNumber < Variables.Count && receivedBytes != 0)
            {
                ASlaveVariable variable = Variables[newTrNumber];
                result = ProtocolData.ParsePacket(variable, ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);
                // The index is incremented after ParsePacket, which receives it by reference and
                // may change it first. The new value is the number of variables handled, which is
                // what progress reports.
                ++newTrNumber;
                _taskProgress?.Progress(newTrNumber);
            }
            else
            {
                newTrNumber = 0;
            }

            return result;
        }
    }
}

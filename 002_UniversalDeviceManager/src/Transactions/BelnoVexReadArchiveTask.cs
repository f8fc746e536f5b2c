/*
 * Reads a BelnoVex device archive as a four-step state machine. For each transaction,
 * WriteCommandToSndBuf builds the request for the current _state, and ProcessAnswer parses the
 * reply and moves _state on. The header read fits the requested range to the records the device
 * holds and computes an hour offset. The select command sends that offset, and the current-element
 * read checks that the selected record is timed at DateEnd. Records are then read one per
 * transaction into _archiveArg.ArchiveDataBlock until one is at or before DateStart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UniversalDeviceManager.TransactionReport;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.Protocol;

namespace UniversalDeviceManager.Transactions
{
    public class BelnoVexReadArchiveTask : HighPriorityTask
    {
        /// <summary>
        /// The steps run as GET_HEADER, SELECT_ELEMENT, GET_CURRENT_ELEMENT, then
        /// GET_ARCHIVE_ELEMENT repeated; a new task starts in GET_HEADER, the enum's zero value.
        /// </summary>
        private enum ArchiveState : byte
        { 
              GET_HEADER=0, 
              GET_CURRENT_ELEMENT=1,
              GET_ARCHIVE_ELEMENT=2,
              SELECT_ELEMENT=3
        } 

        private  ArchiveArgForTask _archiveArg;

        private ArchiveState _state;
     
        /// <summary>
        /// Hours from the header's latest record back to DateEnd, sent with the select command; it
        /// is 0 when DateEnd is at or after the header time.
        /// </summary>
        private  int _indexSelectdHeader;

        private readonly IBelnoVexDevice _belnoVexDevice;

        private BelnoVexArchiveHeader _linkArchiveHeader;

        /// <summary>
        /// Resets the header and select-row device variables that this task reads and writes.
        /// </summary>
        internal void VariableRest()
        {
           _belnoVexDevice.R_GetArchiveHeader.Reset();
           _belnoVexDevice.C_SelectArchiveRow.Reset();
        }
        internal BelnoVexReadArchiveTask(SlaveDevice taskSource, ArchiveArgForTask archiveModel, TaskProgress taskProgress = null) : base(taskSource, taskProgress)
        {
            _archiveArg = archiveModel;
            // The cast throws InvalidCastException unless the device implements IBelnoVexDevice.
            _belnoVexDevice = (IBelnoVexDevice)taskSource;
        }

        protected internal override int  WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswerMS, out int firstAnswerBlockSize)
        {
            firstAnswerBlockSize = ProtocolData.GetPositionPackageSize();
            // Every request goes out as transaction 1; progress is carried by _state, not by the
            // transaction number.
            trNumber = 1;

            if (_state == ArchiveState.GET_ARCHIVE_ELEMENT)
            {
                var arg = MakeReadArchiveCmdArg.GetDefault(DeviceSource);
                // Each send in this state yields one record, and the stop test in ProcessAnswer
                // expects the records newest first.
                arg.FunctionCode = (byte)FunctionCodeBelnoVex.ARCHIVE_CURRENT_BACK;

                return BelnoVexUtilites.MakePacketArchive(arg, sndBuf);
            }

            if (_state == ArchiveState.GET_HEADER)
            {
                MakeCmdReadArg arg = new MakeCmdReadArg()
                {
                    Device = DeviceSource,
                    Variable = _belnoVexDevice.R_GetArchiveHeader,
                    Param = null
                };

                return ProtocolData.MakePacketRead(arg, sndBuf);
            }
           
            if (_state == ArchiveState.SELECT_ELEMENT)
            {
                // The offset is sent as the 4 bytes of an int in the machine's byte order.
                byte[] data = BitConverter.GetBytes(_indexSelectdHeader);
                return ProtocolData.MakePacketCommand(DeviceSource, _belnoVexDevice.C_SelectArchiveRow,data,sndBuf);
            }

            if (_state == ArchiveState.GET_CURRENT_ELEMENT)
            {
                // Reads the record at the selected position so that ProcessAnswer can check its
                // time against DateEnd.
                var arg = MakeReadArchiveCmdArg.GetDefault(DeviceSource);
                arg.FunctionCode = (byte)FunctionCodeBelnoVex.ARCHIVE_CURRENT;

                return BelnoVexUtilites.MakePacketArchive(arg, sndBuf);
            }

            return 0;

        }



        protected internal override   TransactionResult ProcessAnswer(ref int newTrNumber, byte[] sndBuf, int sendedBytes, byte[] rcvBuf, int receivedBytes)
        {

            newTrNumber = 1;

            if (_state == ArchiveState.GET_ARCHIVE_ELEMENT)
            {

                byte[] data = new byte[receivedBytes];
                Buffer.BlockCopy(rcvBuf, 0, data, 0, data.Length);
                // A reply whose second byte is 'L' is taken as error text; only an undefined
                // function code error stops here, reported as NoAnswer, and any other reply is
                // still decoded as a record.
                if (data.Length > 2 && data[1] == 'L')
                {
                    string resultval = Encoding.ASCII.GetString(data);


                    var result = BelnoVexUtilites.CheckForErrors(resultval);
                    if (result == TransactionResult.UndefinedFcodeError)
                        return TransactionResult.NoAnswer;

                }

                // Decodes one record into the requested variables; a null result fails the task.
                ArchiveDataModel adm = BelnoVexUtilites.GetArchiveVariables(data, _archiveArg.Variables);
                if (adm == null)
                    return TransactionResult.ArchiveException;

                _archiveArg.ArchiveDataBlock.Add(adm);

                // Reaching or passing DateStart sets 0 here, even when no record time equals it
                // exactly.
                if (adm.DateTime <= _archiveArg.DateStart)
                {
                    // Return also sets 0 when a task finishes; the record just read stays in the
                    // block.
                    newTrNumber = 0;
                  
                }

                // Each 16th record publishes the last 16 as a batch, so a count of 32 sends items
                // 16 to 31; records after the last full batch are only in ArchiveDataBlock.
                if (_archiveArg.ArchiveDataBlock.Count % 16 == 0)
                {
                    _archiveArg.OnIntermediateResultEvent(this, _archiveArg.ArchiveDataBlock.GetRange(_archiveArg.ArchiveDataBlock.Count - 16, 16));
                }

                return TransactionResult.Done;

            }

            if (_state == ArchiveState.GET_HEADER)
            {
                TransactionResult result = ProtocolData.ParsePacket(_belnoVexDevice.R_GetArchiveHeader, ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);
                if (result != TransactionResult.Done)
                    return result;

                byte[] tmp = _belnoVexDevice.R_GetArchiveHeader.Value;

                _linkArchiveHeader = BelnoVexUtilites.GetHeader(tmp);

                // A header for another period type ends the task before any record is read.
                if (_linkArchiveHeader.ArchiveType != _archiveArg.PeriodType)
                {
                    return TransactionResult.ArchiveRecordNotPresented;
                }

                // Requested variables missing from the header mask are dropped before any record
                // is decoded.
                VariableExcludeByMask(_linkArchiveHeader.Mask);

                bool isCorrection = false;
                // The header covers NumRec hourly records back from its time: with header 12:00
                // and NumRec 100, an earlier DateStart is moved up to 100 hours before 12:00.
                if (_linkArchiveHeader.DateTime.AddHours(-_linkArchiveHeader.NumRec) > _archiveArg.DateStart)
                {
                    _archiveArg.DateStart = _linkArchiveHeader.DateTime.AddHours(-_linkArchiveHeader.NumRec);
                    isCorrection = true;
                }

                if (_linkArchiveHeader.DateTime > _archiveArg.DateEnd)
                {
                    // Example: header 12:00 and DateEnd 09:00 give offset 3; the int cast drops
                    // any part of an hour.
                    _indexSelectdHeader = (int)(_linkArchiveHeader.DateTime - _archiveArg.DateEnd).TotalHours;
                    _state = ArchiveState.SELECT_ELEMENT;
                }
                else if (_linkArchiveHeader.DateTime < _archiveArg.DateEnd)
                {
                    // A DateEnd after the newest record is pulled back to it and selected with
                    // offset 0; if that empties the range, the task fails.
                    _archiveArg.DateEnd = _linkArchiveHeader.DateTime;
                    isCorrection = true;
                    if (_archiveArg.DateEnd < _archiveArg.DateStart)
                    {
                        return TransactionResult.ArchiveException;
                    }
                    _indexSelectdHeader = 0;

                }
                else if (_linkArchiveHeader.DateTime == _archiveArg.DateEnd)
                {
                    _indexSelectdHeader = 0;
                }


                // Subscribers hear of the range only when a bound changed.
                if (isCorrection)
                    _archiveArg.OnCorrectionRangeEvent(this, _archiveArg.DateStart, _archiveArg.DateEnd);

                _state = ArchiveState.SELECT_ELEMENT;


                return TransactionResult.Done;
            }
            
            if (_state == ArchiveState.SELECT_ELEMENT)
            {
                TransactionResult result = ProtocolData.ParsePacketCommand(_belnoVexDevice.C_SelectArchiveRow, ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);
                if (result != TransactionResult.Done)
                    return result;

                _state = ArchiveState.GET_CURRENT_ELEMENT;


                return TransactionResult.Done;
            }

            if (_state == ArchiveState.GET_CURRENT_ELEMENT)
            {
                byte[] data = new byte[receivedBytes];
                Buffer.BlockCopy(rcvBuf, 0, data, 0, data.Length);
                if (data.Length > 2 && data[1] == 'L')
                {
                    string resultval = Encoding.ASCII.GetString(data);

                    var result = BelnoVexUtilites.CheckForErrors(resultval);
                    return result;
                }

                ArchiveDataModel adm = BelnoVexUtilites.GetArchiveVariables(data, _archiveArg.Variables);
                if (adm == null)
                    return TransactionResult.ArchiveException;

                // The selected record must be timed exactly at DateEnd, otherwise the task fails.
                if (adm.DateTime == _archiveArg.DateEnd)
                {
                    _state = ArchiveState.GET_ARCHIVE_ELEMENT;
                    return TransactionResult.Done;
                }


                return TransactionResult.ArchiveException;
            }


            return TransactionResult.ArchiveException;

        }


        /// <summary>
        /// Removes each variable whose Mask shares no bit with the header mask: mask 0b0101 drops a
        /// variable with mask 0b0010. A null Mask makes the AND null, which is not equal to 0, so
        /// that variable stays. The loop scans a sorted copy and removes afterwards, so the scanned
        /// list is never changed.
        /// </summary>
        private void VariableExcludeByMask(uint mask)
        {
            var temp = new List<ASlaveVariable>();
            var varc = new List<ASlaveVariable>(_archiveArg.Variables.OrderBy(r => r.Mask).ToList());
            for (int i = 0; i < varc.Count; i++)
            {
                uint? maskVal = mask & varc[i].Mask;
                if (maskVal == 0)
                {
                    temp.Add(varc[i]);
                }
            }
            temp.ForEach(r => _archiveArg.Variables.Remove(r));
        }




        internal override void TaskOnCompleted()
        {
            _archiveArg.OnCompletedEvent(this);
        }
    }
}

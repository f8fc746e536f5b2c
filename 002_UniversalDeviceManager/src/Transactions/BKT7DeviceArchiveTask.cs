/*
 * Reads a device's archive as a numbered chain of request and answer transactions:
 * WriteCommandToSndBuf builds the frame for the current step number, and ProcessAnswer checks the
 * reply and moves the number on. Steps 0 to 3 run in order: they read the archive's stored date
 * range and clamp the requested range to it, write the period type, read the device's variable
 * list and write that list back. From step 4 on, even steps write the archive timestamp held in
 * _offset and odd steps read one record at that time. These pairs walk _offset backward from the
 * requested end date toward the start date. _archiveModel is shared with the caller: its dates may
 * be rewritten and each record is appended to its ArchiveDataBlock.
 */
using System;
using System.Linq;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.Transactions;
using System.Collections.Generic;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Utilites;

namespace UniversalDeviceManager.Transactions
{
    public class BKT7DeviceArchiveTask : HighPriorityTask<BKT7Device>
    {
        #region Private

        /// <summary>
        /// Caller-owned request: its DateStart and DateEnd are rewritten when the device's range is
        /// narrower, and every record read is appended to its ArchiveDataBlock.
        /// </summary>
        private readonly ArchiveArgForTask _archiveModel;
        /// <summary>
        /// Masks and sizes read at step 2; their order fixes how each record's bytes are split at
        /// the odd steps, so the list must be filled before step 3 writes it back.
        /// </summary>
        private List<BKT7ProtocolUtilites.BKT7VariablesModel> _variables;

        /// <summary>
        /// Receives the raw variable-list reply at step 2 through ProtocolData.ParsePacket.
        /// </summary>
        private readonly SlaveVarBytes _variableButes;

        /// <summary>
        /// Timestamp of the next record to fetch; starts at the clamped DateEnd and moves back one
        /// period after each record is read.
        /// </summary>
        private DateTime _offset;

        #endregion

        public BKT7DeviceArchiveTask(BKT7Device taskSource, ArchiveArgForTask archiveModel, TaskProgress taskProgress = null)
            : base(taskSource, taskProgress)
        {
            _archiveModel = archiveModel;
            _variableButes = new SlaveVarBytes(null, null);
        }

        protected internal override int WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswer_MS, out int firstAnswerBlockSize)
        {
            firstAnswerBlockSize = ProtocolData.GetPositionPackageSize();

            // The serial number doubles as the bus address, and uint.Parse throws on a non-numeric
            // serial. The BKT7 frame builders keep only its low byte, so serial 300 is sent as
            // address 44.
            uint symbAdress = uint.Parse(DeviceSource.SerialNumber);

            if (trNumber == 0)
            {
                byte[] pacet = BKT7ProtocolUtilites.MakePacketArchiveDateRange(symbAdress);
                Buffer.BlockCopy(pacet, 0, sndBuf, 0, pacet.Length);

                return pacet.Length;
            }

            if (trNumber == 1)
            {
                byte[] pacetWriteArchiveRule = BKT7ProtocolUtilites.MakePacetRequestWriteValueType(symbAdress, _archiveModel.PeriodType);
                Buffer.BlockCopy(pacetWriteArchiveRule, 0, sndBuf, 0, pacetWriteArchiveRule.Length);

                return pacetWriteArchiveRule.Length;
            }

            if (trNumber == 2)
            {
                var args = new MakeCmdReadArg()
                {
                    Device = DeviceSource,
                    Variable = DeviceSource.M_ReadParamDevice,
                    Param = null
                };

                // Step 2 goes through the generic protocol layer instead of the BKT7 helpers, and
                // its reply is parsed by ProtocolData.ParsePacket too.
                return ProtocolData.MakePacketRead(args, sndBuf);
            }

            if (trNumber == 3)
            {
                byte[] pWriteVariables = BKT7ProtocolUtilites.CreateVariableWrite(symbAdress, _variables);
                Buffer.BlockCopy(pWriteVariables, 0, sndBuf, 0, pWriteVariables.Length);

                return pWriteVariables.Length;
            }

            // From step 4 the steps pair up: 4, 6, 8 and so on set the archive time, and 5, 7, 9
            // and so on read the record at that time.
            if (trNumber % 2 == 0)
            {
                byte[] pWriteArchDateTime = BKT7ProtocolUtilites.MakePacketWriteDateTimeArchive(symbAdress, _offset);
                Buffer.BlockCopy(pWriteArchDateTime, 0, sndBuf, 0, pWriteArchDateTime.Length);

                return pWriteArchDateTime.Length;
            }
            else
            {
                byte[] pReadRecord = BKT7ProtocolUtilites.MakePacetReadCurrentVariable(symbAdress);
                Buffer.BlockCopy(pReadRecord, 0, sndBuf, 0, pReadRecord.Length);

                return pReadRecord.Length;
            }
        }

        protected internal override TransactionResult ProcessAnswer(ref int newTrNumber, byte[] sndBuf, int sendedBytes, byte[] rcvBuf, int receivedBytes)
        {
            TransactionResult resultOperation;

            // An empty reply is reported before any step check, and newTrNumber is not advanced.
            if (receivedBytes == 0)
                return TransactionResult.NoAnswer;

            if (newTrNumber == 0)
            {
                if (rcvBuf[1] != sndBuf[1])
                    return Return(TransactionResult.ProtocolError, ref newTrNumber);

                // The Modbus CRC over the whole frame, its own CRC bytes included, comes out 0
                // when the frame is intact.
                if (CRCHash.GetCRCModbus(rcvBuf, 0, receivedBytes) != 0)
                    return Return(TransactionResult.BadAnswer, ref newTrNumber);

                // rcvBuf[2] is the payload byte count; it must fit in the bytes after the header,
                // or the copy below would run past the received data.
                if (receivedBytes < ModbusRTUProtocol.LENGTH_HEDER || rcvBuf[2] > receivedBytes - ModbusRTUProtocol.LENGTH_HEDER)
                    return Return(TransactionResult.ProtocolException, ref newTrNumber);

                byte[] buff = new byte[rcvBuf[2]];
                Buffer.BlockCopy(rcvBuf, ModbusRTUProtocol.LENGTH_HEDER, buff, 0, rcvBuf[2]);
                var archRange = BKT7ProtocolUtilites.ParsePacketArchiveDateRange(buff);

                if (archRange == null)
                    return Return(TransactionResult.ProtocolError, ref newTrNumber);

                bool isCorrection = false;
                if (_archiveModel.PeriodType == VariablePeriodType.Hour)
                {
                    // The device's end time is moved back one period before clamping. For example,
                    // an hourly end of 10:00 makes 09:00 the latest record asked for.
                    archRange.EndArchiveTime = archRange.EndArchiveTime.AddHours(-1.0);
                    if (_archiveModel.DateStart < archRange.StartArchiveHour)
                    {
                        _archiveModel.DateStart = archRange.StartArchiveHour;
                        isCorrection = true;
                    }
                }
                else
                {
                    archRange.EndArchiveTime = archRange.EndArchiveTime.AddDays(-1.0);
                    if (_archiveModel.DateStart < archRange.StartArchiveMonthly)
                    {
                        _archiveModel.DateStart = archRange.StartArchiveMonthly;
                        isCorrection = true;
                    }
                }

                if (_archiveModel.DateEnd > archRange.EndArchiveTime)
                {
                    _archiveModel.DateEnd = archRange.EndArchiveTime;
                    isCorrection = true;
                }

                if (isCorrection)
                {
                    // Clamping can leave an empty range, for example a request lying wholly before
                    // the archive's start; this is reported as a protocol exception and nothing is
                    // read.
                    if (_archiveModel.DateStart > _archiveModel.DateEnd)
                        return Return(TransactionResult.ProtocolException, ref newTrNumber);

                    // Listeners hear about the narrowed range only when a bound was actually
                    // changed.
                    _archiveModel.OnCorrectionRangeEvent(this, _archiveModel.DateStart, _archiveModel.DateEnd);
                }

                // Records are read newest first.
                _offset = _archiveModel.DateEnd;
            }
            else if (newTrNumber == 1)
            {
                // A reply to the period-type write must be at least 5 bytes and at least the
                // service-data length before its function byte and CRC are checked.
                if (receivedBytes < 5 || receivedBytes < ModbusRTUProtocol.LENGTH_SERVICE_DATA)
                    return Return(TransactionResult.ProtocolException, ref newTrNumber);

                if (rcvBuf[1] != sndBuf[1])
                    return Return(TransactionResult.ProtocolError, ref newTrNumber);

                if (CRCHash.GetCRCModbus(rcvBuf, 0, receivedBytes) != 0)
                    return Return(TransactionResult.BadAnswer, ref newTrNumber);
            }

            else if (newTrNumber == 2)
            {
                resultOperation = ProtocolData.ParsePacket(_variableButes, ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);
                // Without a loaded variable list the record layout is unknown, so the task cannot
                // go on.
                if (resultOperation != TransactionResult.Done || !_variableButes.IsLoaded)
                    return Return(TransactionResult.ProtocolException, ref newTrNumber);

                byte[] data = _variableButes.GetDataBuffer();
                // Only masks known to the device's current variable group are kept, and records
                // are later matched against that same group.
                _variables = BKT7ProtocolUtilites.ParsePacetVariableGroup(DeviceSource, data);
            }
            else if (newTrNumber == 3)
            {
                if (rcvBuf[1] != sndBuf[1])
                    return Return(TransactionResult.ProtocolError, ref newTrNumber);

                if (CRCHash.GetCRCModbus(rcvBuf, 0, receivedBytes) != 0)
                    return Return(TransactionResult.BadAnswer, ref newTrNumber);
            }
            else if (newTrNumber % 2 == 0)
            {
                // 0x90 is the 0x10 function byte with the Modbus exception bit set; this step maps
                // it to ArchiveRecordNotPresented.
                if (rcvBuf[1] == 0x90)
                    return Return(TransactionResult.ArchiveRecordNotPresented, ref newTrNumber);

                if (rcvBuf[1] != sndBuf[1])
                    return Return(TransactionResult.ProtocolError, ref newTrNumber);
            }

            else
            {

                if (rcvBuf[1] != sndBuf[1])
                    return Return(TransactionResult.ProtocolError, ref newTrNumber);

                if (CRCHash.GetCRCModbus(rcvBuf, 0, receivedBytes) != 0)
                    return Return(TransactionResult.BadAnswer, ref newTrNumber);

                if (receivedBytes < ModbusRTUProtocol.LENGTH_HEDER || rcvBuf[2] > receivedBytes - ModbusRTUProtocol.LENGTH_HEDER)
                    return Return(TransactionResult.ProtocolException, ref newTrNumber);

                byte[] buff = new byte[rcvBuf[2]];
                Buffer.BlockCopy(rcvBuf, ModbusRTUProtocol.LENGTH_HEDER, buff, 0, rcvBuf[2]);

                // Each record is stamped with the time written in the previous step, not with a
                // time taken from the reply.
                ArchiveDataModel archiveData = new ArchiveDataModel();
                archiveData.DateTime = _offset;

                int n = 0;
                // Items are walked in the order read at step 2, and that order must match the
                // order of values in the record.
                foreach (var item in _variables)
                {
                    ASlaveVariable asv = DeviceSource.G_AllCurrentVariableGroup.FirstOrDefault(r => r.Mask == item.Mask);
                    if (asv != null)
                    {
                        if (n + item.DataSize + 2 > buff.Length)
                            return Return(TransactionResult.ProtocolException, ref newTrNumber);

                        // Each value takes DataSize bytes followed by a quality byte and one more
                        // byte, hence the +2. For example, a 4-byte value uses 6 bytes of the
                        // record.
                        byte[] copyBuff = new byte[item.DataSize + 2];
                        Buffer.BlockCopy(buff, n, copyBuff, 0, copyBuff.Length);

                        ASlaveVariable ar = asv.Clone() as ASlaveVariable;
                        // The quality byte sits right after the value bytes.
                        byte vQuality = copyBuff[item.DataSize];

                        // Good and uncertain quality load the real bytes. Any other quality than
                        // BAD or CONFIG_ERROR still adds the variable, but with zeroed data. BAD and
                        // CONFIG_ERROR values are dropped, though their bytes are still skipped.
                        if (vQuality == BKT7ProtocolUtilites.OPC_QUALITY_GOOD || vQuality == BKT7ProtocolUtilites.OPC_QUALITY_UNCERTAIN
                            || vQuality == BKT7ProtocolUtilites.OPC_QUALITY_SENSOR_CAL)
                        {
                            if (!ar.LoadDataFromBuffer(copyBuff, 0, ar.DataSize))
                                return Return(TransactionResult.ProtocolException, ref newTrNumber);

                            archiveData.Variables.Add(ar);
                        }
                        else if (vQuality != BKT7ProtocolUtilites.OPC_QUALITY_CONFIG_ERROR
                            && vQuality != BKT7ProtocolUtilites.OPC_QUALITY_BAD)
                        {
                            copyBuff = new byte[ar.DataSize];

                            if (!ar.LoadDataFromBuffer(copyBuff, 0, ar.DataSize))
                                return Return(TransactionResult.ProtocolException, ref newTrNumber);

                            archiveData.Variables.Add(ar);
                        }

                        // The read position advances only for variables found in the group, and it
                        // advances for dropped values too.
                        n += item.DataSize + 2;
                    }
                }

                _archiveModel.ArchiveDataBlock.Add(archiveData);

                // Every 16th record triggers an intermediate event carrying the last 16 records,
                // for example at counts 16 and 32. A final block of fewer than 16 is not sent
                // here.
                if (_archiveModel.ArchiveDataBlock.Count % 16 == 0)
                    _archiveModel.OnIntermediateResultEvent(this, _archiveModel.ArchiveDataBlock.GetRange(_archiveModel.ArchiveDataBlock.Count - 16, 16));

                if (_archiveModel.PeriodType == VariablePeriodType.Hour)
                    _offset = _offset.AddHours(-1.0);
                else if (_archiveModel.PeriodType == VariablePeriodType.Day)
                    _offset = _offset.AddDays(-1.0);
                else if (_archiveModel.PeriodType == VariablePeriodType.Monthly)
                    _offset = _offset.AddMonths(-1);

                // The start date is inclusive. With an hourly DateStart of 08:00, the 08:00 record
                // is read, the offset drops to 07:00, and the task finishes.
                if (_offset < _archiveModel.DateStart)
                    return Return(TransactionResult.Done, ref newTrNumber);
            }

            // Any step that passes its checks without returning moves on to the next step number.
            newTrNumber++;
            return TransactionResult.Done;
        }
    }
}

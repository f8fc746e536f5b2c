/*
 * Reads a Zendadex archive by splitting the range into periods and sending one request per pair of
 * period and variable. The transaction number counts these pairs: trNumber divided by the variable
 * count gives the period, while _groupIndex picks the variable. The values from each reply are
 * merged into the period's rows in ArchiveDataBlock, one value per row. After a period's last
 * variable, its rows are published as an intermediate result.
 */
using System;
using System.Collections.Generic;
using UniversalDeviceManager.TransactionReport;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.Protocol;

namespace UniversalDeviceManager.Transactions
{
    public class ZendadexReadArchiveTask : HighPriorityTask  
    {
        private readonly ArchiveArgForTask _archiveArg;

        private  IList<DateTimePeriodModel> _dateTimePeriods;

    

        /// <summary>
        /// Variable requested next; set back to 0 after a period's last variable.
        /// </summary>
        private  int _groupIndex;

        /// <summary>
        /// Index in ArchiveDataBlock of the current period's first row; each variable of the period
        /// writes from here.
        /// </summary>
        private int _indexSet;
        internal ZendadexReadArchiveTask(SlaveDevice taskSource, ArchiveArgForTask archiveModel, TaskProgress taskProgress = null) : base(taskSource, taskProgress)
        {
            _archiveArg = archiveModel;        
            // The periods are computed once, so later changes to the range in _archiveArg do not
            // change them.
            _dateTimePeriods = _archiveArg.ArchiveSplitPeriods();
        }

        protected internal override int  WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswerMS, out int firstAnswerBlockSize)
        {
            firstAnswerBlockSize = ProtocolData.GetPositionPackageSize();
            int totalBytes = 0;
            // With 3 periods and 2 variables there are 6 transactions, 0 to 5; trNumber 3 is
            // period 1 with _groupIndex 1. Past the end, 0 bytes are returned.
            if (trNumber < _dateTimePeriods.Count * _archiveArg.Variables.Count)
            {
                ASlaveVariable cv =  _archiveArg.Variables[_groupIndex];
          
                DateTimePeriodModel period = _dateTimePeriods[trNumber / _archiveArg.Variables.Count]; 
                var arg = new MakeReadArchiveCmdArg()
                {
                    Device = DeviceSource,
                    FunctionCode = _archiveArg.GroupFunctionCode,
                    Mask = cv.Mask.GetValueOrDefault(),
                    ArchiveType = _archiveArg.PeriodType,
                    StartTime = period.DateStart,
                    EndTime = period.DateEnd
                };
                totalBytes = ZendadexNEOProtocolUtilites.MakePacketArchive(arg, sndBuf);   
            }

            return totalBytes;
        }

        protected internal override   TransactionResult ProcessAnswer(ref int newTrNumber, byte[] sndBuf, int sendedBytes, byte[] rcvBuf, int receivedBytes)
        {
            TransactionResult checkResult = TransactionResult.Undefined;

            // An empty reply returns before _groupIndex or newTrNumber change.
            if (receivedBytes <= 0)
                return TransactionResult.NoAnswer;

            if (newTrNumber < _dateTimePeriods.Count * _archiveArg.Variables.Count)
            {
                ASlaveVariable cv;
                List<ASlaveVariable> items = new List<ASlaveVariable>();
                cv = _archiveArg.Variables[_groupIndex];
          
                checkResult = ZendadexNEOProtocolUtilites.ParsePacketArchive(items,cv, ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);

                if (checkResult == TransactionResult.Done)
                {
                    DateTimePeriodModel period = _dateTimePeriods[newTrNumber / _archiveArg.Variables.Count];
                    // Item i goes to row _indexSet + i; the first variable of a period creates the
                    // rows, and later variables add to those rows.
                    for (int i = 0, j = _indexSet; i < items.Count; i++, j++)
                    {
                        ArchiveDataModel adm;

                        if (_archiveArg.ArchiveDataBlock.Count <= j)
                        {
                            adm = new ArchiveDataModel();
                            _archiveArg.ArchiveDataBlock.Add(adm);
                        }
                        else
                        {
                            adm = _archiveArg.ArchiveDataBlock[j];
                        }


                        // A row's time is the period start plus i steps: for Day, item 2 of a
                        // period starting on the 1st is dated the 3rd.
                        if (_archiveArg.PeriodType == VariablePeriodType.Hour)
                        {  
                            adm.DateTime = period.DateStart.AddHours(i);
                        }
                        if (_archiveArg.PeriodType == VariablePeriodType.Day)
                        {  
                            adm.DateTime = period.DateStart.AddDays(i);
                        }

                        if (_archiveArg.PeriodType == VariablePeriodType.Monthly)
                        {  
                            adm.DateTime = period.DateStart.AddMonths(i);
                        }

                        adm.Variables.Add(items[i]);

                    }
                }

                // This advances even when parsing failed, so that variable gets no value for this
                // period and the failure result is returned.
                _groupIndex++;
            }

            if (_groupIndex >= _archiveArg.Variables.Count)
            {
               // Publishes only the rows of the period just finished.
               List<ArchiveDataModel> adb =  _archiveArg.ArchiveDataBlock.GetRange(_indexSet, _archiveArg.ArchiveDataBlock.Count - _indexSet);
               _archiveArg.OnIntermediateResultEvent(this, adb);
                _indexSet = _archiveArg.ArchiveDataBlock.Count;
                _groupIndex = 0;
            }

            newTrNumber++;
            // After the last pair the number wraps to 0.
            if (newTrNumber == _dateTimePeriods.Count * _archiveArg.Variables.Count)
                newTrNumber = 0;

            return checkResult;
        }

       
        internal override void TaskOnCompleted()
        {
            _archiveArg.OnCompletedEvent(this);
        }
    }
}

/*
 * Reads a KM5 archive in two phases that share one ArchiveArgForTask. The first exchange runs
 * while _archiveInfo is still null: it sends a header request with function code 51 and the
 * archive table type. Its answer gives the last row number and the dates of the first and last
 * records, which are used to clamp DateStart and DateEnd, choose the starting row and size the
 * progress indicator. Each later exchange requests the row at _positionIndex, appends the parsed
 * record to ArchiveDataBlock and steps one row back, so records arrive newest first. Reading stops
 * at the first record dated at or before DateStart.
 */
using System;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Transactions
{
    /// <summary>
    /// Чтение архива КМ5
    /// </summary>
    public class KM5ReadArchiveTask : HighPriorityTask
    {
        /// <summary>
        /// Shared with the caller: DateStart and DateEnd are corrected in place, and every parsed
        /// record is added to its ArchiveDataBlock.
        /// </summary>
        private readonly ArchiveArgForTask _archiveModel;
        /// <summary>
        /// Kept in this class instead of being passed to the base constructor, which receives
        /// default; null means no progress is reported.
        /// </summary>
        private readonly TaskProgress _taskProgress;
        private readonly SlaveVarCommand _commandHeaderInfo;
        /// <summary>
        /// Null until the header answer is parsed. Once it is set, both WriteCommandToSndBuf and
        /// ProcessAnswer switch from the header phase to the row phase.
        /// </summary>
        private KM5ProtocolArchiveInfo _archiveInfo;
        /// <summary>
        /// Row number of the next archive record to request. It starts at the last row, is moved
        /// back to DateEnd, and is then decremented after each record.
        /// </summary>
        private short _positionIndex;
        /// <summary>
        /// Count of rows read so far, passed to the progress indicator after each record.
        /// </summary>
        private int _progreessValue;

        /// <summary>
        /// Инициализация задачи для чтения архива КМ5
        /// </summary>
        /// <param name="taskSource">Устройство, осуществляющее выполнение задачи</param>
        /// <param name="archiveModel">Описание архива для опроса</param>
        /// <param name="taskProgress">Процесс выполнения задачи для канала обратного вызова</param>
        public KM5ReadArchiveTask(SlaveDevice taskSource, ArchiveArgForTask archiveModel,
            TaskProgress taskProgress = null)
            : base(taskSource, default, default)
        {
            _archiveModel = archiveModel;
            _taskProgress = taskProgress;
            _commandHeaderInfo = new SlaveVarCommand("Запрос информации об архиве в устройстве");
            _commandHeaderInfo.FunctionCodeCommand = 51;
        }

        /// <summary>
        /// Сформировать исходящий пакет
        /// </summary>
        /// <param name="trNumber">Номер обращения</param>
        /// <param name="sndBuf">Буфер исходящих данных</param>
        /// <param name="maxWaitAnswerMS">Таймаут на получение пакета в буфер</param>
        /// <param name="firstAnswerBlockSize">Размер блока для получения</param>
        /// <returns>Размер ответа</returns>
        protected internal override int WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswerMS,
            out int firstAnswerBlockSize)
        {
            firstAnswerBlockSize = ProtocolData.GetPositionPackageSize();
            trNumber = 1;
            // In the header phase the request carries only the archive table type that matches
            // PeriodType.
            if (_archiveInfo == null)
            {
                var typeTable = KM5ProtocolUtilites.GetArchiveType(_archiveModel.PeriodType);
                return ProtocolData.MakePacketCommand(DeviceSource, _commandHeaderInfo, new[] {typeTable}, sndBuf);
            }

            // In the row phase the meter is addressed by its serial number, which uint.Parse
            // requires to be a decimal number (it throws otherwise). The request asks for row
            // _positionIndex of the archive for PeriodType.
            return KM5ProtocolUtilites.MakePacetArchive(uint.Parse(DeviceSource.SerialNumber), _archiveModel.PeriodType,
                _positionIndex, sndBuf);
        }

        /// <summary>
        /// Обработка полученного пакета
        /// </summary>
        /// <param name="newTrNumber">Новый номер транзакции</param>
        /// <param name="sndBuf">Отправленные данные</param>
        /// <param name="sendedBytes">Количество переданных данных</param>
        /// <param name="rcvBuf">Полученные данные</param>
        /// <param name="receivedBytes">Количество полученых данных</param>
        /// <returns>Результат транзакции</returns>
        protected internal override TransactionResult ProcessAnswer(ref int newTrNumber, byte[] sndBuf,
            int sendedBytes, byte[] rcvBuf, int receivedBytes)
        {
            IsTaskCancel();
            if (_archiveInfo == null)
            {
                if (receivedBytes == 0)
                    return TransactionResult.NoAnswer;

                //  pres_type
                if (sndBuf[4] != rcvBuf[4])
                    // Ошибка ответа
                    return KM5ProtocolUtilites.GetErrorStatus(rcvBuf[4]);

                // Only the bytes actually received are copied, so the parser sees this answer
                // alone and not leftover bytes in rcvBuf.
                var buff = new byte[receivedBytes];
                Buffer.BlockCopy(rcvBuf, 0, buff, 0, buff.Length);
                _archiveInfo = KM5ProtocolUtilites.GetArchiveInfo(buff);

                // A header that cannot be parsed ends this exchange with a protocol error.
                if (_archiveInfo == null)
                    return TransactionResult.ProtocolError;

                // Reading starts at the newest row. The block below moves it back when DateEnd is
                // earlier than the newest record.
                _positionIndex = (short)_archiveInfo.RowNumberLast;

                // Установка даты предела чтения
                if (_archiveInfo.DateTimeLast < _archiveModel.DateEnd)
                    _archiveModel.DateEnd = _archiveInfo.DateTimeLast;

                // Only reached when the newest record is later than DateEnd. The position steps
                // back one row per whole hour, day or month between them. Example for Hour: the
                // last row is 500 at 12:00 and DateEnd is 09:00, so 3 hours give start row 497.
                if (_archiveInfo.DateTimeLast > _archiveModel.DateEnd)
                {
                    if (_archiveModel.PeriodType == VariablePeriodType.Hour)
                    {
                        // Установка позиции для обработки
                        _positionIndex = (short)(_positionIndex -
                                                 (short)(_archiveInfo.DateTimeLast - _archiveModel.DateEnd).TotalHours);
                    }
                    else if (_archiveModel.PeriodType == VariablePeriodType.Day)
                    {
                        _positionIndex = (short)(_positionIndex -
                                                 (short)(_archiveInfo.DateTimeLast - _archiveModel.DateEnd).TotalDays);
                    }
                    else if (_archiveModel.PeriodType == VariablePeriodType.Monthly)
                    {
                        // Only calendar months are counted, not days. Example: the newest record
                        // is in month 3 and DateEnd is in month 11 of the previous year, so 3 - 11
                        // + 12 * 1 = 4 rows back.
                        var currentMonth = _archiveInfo.DateTimeLast.Month - _archiveModel.DateEnd.Month
                                                                           + 12 * (_archiveInfo.DateTimeLast.Year -
                                                                                   _archiveModel.DateEnd.Year);
                        _positionIndex -= (short)Math.Abs(currentMonth);
                    }
                }

                var isNeedReccorectionRange = false;
                // DateStart may not precede the oldest stored record.
                if (_archiveInfo.DateTimeFirst > _archiveModel.DateStart)
                {
                    _archiveModel.DateStart = _archiveInfo.DateTimeFirst;
                    isNeedReccorectionRange = true;
                }

                // If clamping would reverse the range, it collapses to the single date DateEnd.
                if (_archiveModel.DateStart > _archiveModel.DateEnd)
                {
                    _archiveModel.DateStart = _archiveModel.DateEnd;
                    isNeedReccorectionRange = true;
                }

                // Subscribers are told about the corrected range once, even when both clamps
                // applied.
                if (isNeedReccorectionRange)
                    _archiveModel.OnCorrectionRangeEvent(this, _archiveModel.DateStart, _archiveModel.DateEnd);

                // Корректировка индикации процесса и отображении информации о периоде
                if (_taskProgress != null)
                {
                    // The step count is the range length in whole hours, days or calendar months;
                    // any other PeriodType leaves it at 0. Example for Day: 00:00 on day 1 to
                    // 12:00 on day 4 is 3.5 days, which gives 3 steps.
                    var countSteps = 0;
                    if (_archiveModel.PeriodType == VariablePeriodType.Hour)
                    {
                        countSteps = (int) (_archiveModel.DateEnd - _archiveModel.DateStart).TotalHours;
                    }
                    else if (_archiveModel.PeriodType == VariablePeriodType.Day)
                    {
                        countSteps = (int) (_archiveModel.DateEnd - _archiveModel.DateStart).TotalDays;
                    }
                    else if (_archiveModel.PeriodType == VariablePeriodType.Monthly)
                    {
                        var currentMonth = _archiveModel.DateEnd.Month - _archiveModel.DateStart.Month
                                                                       + 12 * (_archiveModel.DateEnd.Year -
                                                                               _archiveModel.DateStart.Year);
                        countSteps = Math.Abs(currentMonth);
                    }

                    _taskProgress.Inizialization(countSteps);
                }

                // The header exchange counts as done but stores no record.
                return TransactionResult.Done;
            }

            if (receivedBytes == 0)
                return TransactionResult.NoAnswer;

            var answBuf = new byte[receivedBytes];
            Buffer.BlockCopy(rcvBuf, 0, answBuf, 0, answBuf.Length);
            var modelData = KM5ProtocolUtilites.GetArchiveVariables(answBuf, _archiveModel.Variables);
            // A row answer that does not parse ends the exchange with ProtocolException, and no
            // record is added.
            if (modelData == null)
                return TransactionResult.ProtocolException;

            if (_taskProgress != null)
            {
                _progreessValue++;
                // Обновление состояния и сообщения процесса
                _taskProgress.Progress(_progreessValue);
            }

            _archiveModel.ArchiveDataBlock.Add(modelData);
            // At every 16th stored record, the last 16 records go to intermediate-result
            // subscribers. A tail of fewer than 16 is not sent by this event.
            if (_archiveModel.ArchiveDataBlock.Count % 16 == 0)
                _archiveModel.OnIntermediateResultEvent(this,
                    _archiveModel.ArchiveDataBlock.GetRange(_archiveModel.ArchiveDataBlock.Count - 16, 16));
            // Rows are read newest first, so the first record dated at or before DateStart
            // completes the range. newTrNumber is set to -1 and the row position is left
            // unchanged.
            if (modelData.DateTime <= _archiveModel.DateStart)
            {
                newTrNumber = -1;
                return TransactionResult.Done;
            }

            // The next request fetches the previous, older row.
            _positionIndex--;

            return TransactionResult.Done;
        }

        internal override void TaskOnCompleted()
        {
            // Raises the completed event on the shared archive model, with this task as the
            // sender.
            _archiveModel.OnCompletedEvent(this);
        }
    }
}

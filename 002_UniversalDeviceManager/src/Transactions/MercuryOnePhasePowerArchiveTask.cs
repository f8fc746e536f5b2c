/*
 * Reads averaged half-hour power values from a single-phase Mercury meter, moving forward from
 * DateStart to DateEnd. A day is handled as six four-hour blocks, requested as block numbers 0x10
 * to 0x15, each holding eight half-hour slots. The constructor picks the first block from
 * DateStart and counts the slots to read. Each answer is parsed starting from the slot where the
 * request date falls, and its records are appended to ArchiveDataBlock. The next request starts 30
 * minutes after the last record and uses the next block, until the slot count reaches zero.
 */
using System;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Protocol;
using System.Collections.Generic;
using System.Linq;

namespace UniversalDeviceManager.Transactions
{
    /// <summary>
    /// Задача на считывание получинных (усредненных) часовых показаний
    /// </summary>
    public class MercuryOnePhasePowerArchiveTask : HighPriorityTask
    {
        private ArchiveArgForTask _archiveModel;
        /// <summary>
        /// Number of half-hour slots in one four-hour block.
        /// </summary>
        const byte BLOCK_FRAME_VARIABLES_COUNT = 8;
        /// <summary>
        /// 0x10 is the block for 00:00–04:00. The constructor adds the block index of DateStart, so
        /// requests use 0x10 to 0x15.
        /// </summary>
        byte _blockNumberN48 = 0x10;
        /// <summary>
        /// Half-hour slots still to read; each answer reduces it by the number of records it
        /// yields.
        /// </summary>
        private int allCountBlock;
        /// <summary>
        /// Date sent with the next request; also used to find the slot offset within its block.
        /// </summary>
        private DateTime _dateTimeOffset;


        /// <summary>
        /// Инициализация задачи
        /// </summary>
        /// <param name="taskSource">Устройстов, осуществляющее выполнение задачи</param>
        /// <param name="archiveModel">Аргументы для выполнения задачи</param>
        /// <param name="taskProgress">Процесс выполнения задачи для канала обратного вызова</param>
        public MercuryOnePhasePowerArchiveTask(MercuryOnePhaseDevice taskSource, ArchiveArgForTask archiveModel, TaskProgress taskProgress = null)
                : base(taskSource, taskProgress, default)
        {
            _archiveModel = archiveModel;
            // Example: DateStart at 05:45 is 345 minutes after midnight, which is block 1, so the
            // first request uses 0x11.
            _blockNumberN48 += GetPositionOfBlockHalfAnHour(archiveModel.DateStart);
            // По умолчанию протокол меркурий возвращает следующий блок от текущей даты и времяни
            // Этот параметр нужен для фомирования следующего запроса (позиционирования)
            _dateTimeOffset = _archiveModel.DateStart;
            // Считывание блоками по 8 группы
            allCountBlock = GetAllBlock(_dateTimeOffset, _archiveModel.DateEnd);
        }

        protected internal override int WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswerMS,
            out int firstAnswerBlockSize)
        {
            trNumber = 1;
            firstAnswerBlockSize = ProtocolData.GetPositionPackageSize();
            var packetArchive = ProtocolMercuryOnePhaseUtilits.MakePacetArchive(uint.Parse(DeviceSource.SerialNumber),
                (byte) _archiveModel.Mask, _blockNumberN48, _dateTimeOffset);
            Buffer.BlockCopy(packetArchive, 0, sndBuf, 0, packetArchive.Length);

            return packetArchive.Length;
        }

        protected internal override TransactionResult ProcessAnswer(ref int newTrNumber, byte[] sndBuf,
            int sendedBytes, byte[] rcvBuf, int receivedBytes)
        {
            if (receivedBytes == 0)
                return TransactionResult.NoAnswer;
            if (receivedBytes < 7)
                return TransactionResult.ProtocolException;

            // The 5-byte header and the 2-byte trailer are stripped, which is why answers shorter
            // than 7 bytes were rejected above.
            var ansPacet = new byte[receivedBytes - 7];
            Buffer.BlockCopy(rcvBuf, 5, ansPacet, 0, ansPacet.Length);

            // Парсинг ответа
            var paramsParsePacet = new PacetActivePowerArg()
            {
                Variables = _archiveModel.Variables,
                Pacet = ansPacet,
                DateTime = _dateTimeOffset,
                ArchiveType = _archiveModel.PeriodType,
                BlockOffsetPosition = GetPositionOffsetBlockHalfAnHour(_dateTimeOffset)
            };

            // When fewer slots remain than a block holds, only the remaining slots are read, but
            // never past slot 8 of this block. Example: 5 slots left at offset 6 gives 11 > 8, so
            // 2 slots are read now and the rest come from the next block.
            if (allCountBlock < BLOCK_FRAME_VARIABLES_COUNT)
            {
                paramsParsePacet.BlockCount = allCountBlock;
                // Сотых долей шага не бывает :) - половина выходит очень редко ...
                // По этому в данном случае в одном блоке число усредненных блоков оказывается больше
                if ((paramsParsePacet.BlockCount + paramsParsePacet.BlockOffsetPosition) > BLOCK_FRAME_VARIABLES_COUNT)
                {
                    paramsParsePacet.BlockCount = BLOCK_FRAME_VARIABLES_COUNT - paramsParsePacet.BlockOffsetPosition;
                }
            }
            else
            {
                // Otherwise the block is read from the offset to its end: offset 3 gives 5 slots.
                paramsParsePacet.BlockCount = BLOCK_FRAME_VARIABLES_COUNT - paramsParsePacet.BlockOffsetPosition;
            }

            var modelDatas = ProtocolMercuryOnePhaseUtilits.ParsePacetActivePower(paramsParsePacet);

            // An answer that yields no records ends with ProtocolException, and the slot count is
            // left unchanged.
            if (!modelDatas.Any())
                return TransactionResult.ProtocolException;

            // Отнимаем колиество считанных блоков
            allCountBlock -= modelDatas.Count;
            _archiveModel.ArchiveDataBlock.AddRange(modelDatas);
            if (_archiveModel.ArchiveDataBlock.Count % 16 == 0)
                _archiveModel.OnIntermediateResultEvent(this, _archiveModel.ArchiveDataBlock.GetRange(_archiveModel.ArchiveDataBlock.Count - 16,16));
            // The next request starts half an hour after the last parsed record, which is its
            // following slot.
            _dateTimeOffset = modelDatas.LastOrDefault().DateTime.AddMinutes(30);
            // Проверка остались ли еще блоки для считывания
            //  -  здесь мы таким образом проверяем последние блоки (т.к. 0.5 час. по протоколу должна быть в одном пакете, а значит будет разрыв последнего)
            if (allCountBlock == 0)
            {
                newTrNumber = 0;
                return TransactionResult.Done;
            }
            // After block 0x15 (20:00–24:00) the number wraps to 0x10 for the next day; the day
            // itself is carried by _dateTimeOffset.
            if (_blockNumberN48 == 0x15)
            {
                _blockNumberN48 = 0x10;
            }
            else
            {
                _blockNumberN48++;
            }

            return TransactionResult.Done;
        }

        /// <summary>
        /// Returns the slot index, 0 to 7, of dateTime within its four-hour block. Example: 05:45
        /// is 345 minutes after midnight, in block 1; 345 - 240 = 105 minutes, which is slot 3.
        /// </summary>
        public short GetPositionOffsetBlockHalfAnHour(DateTime dateTime)
        {
            byte positionBlock = GetPositionOfBlockHalfAnHour(dateTime);
            int minutesFromBlockBegin = (int)((dateTime - new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, 0)).TotalMinutes - positionBlock * 4 * 60);
            return GetPositionOffsetBlockHalfAnHour(minutesFromBlockBegin);
        }

        public short GetPositionOffsetBlockHalfAnHour(int min)
        {
            // Upper bounds are inclusive: minute 30 is slot 0 and minute 31 is slot 1. Anything
            // beyond 240 minutes gives -1.
            if (min <= 30)
                return 0;
            else if (min <= 60)
                return 1;
            else if (min <= 90)
                return 2;
            else if (min <= 120)
                return 3;
            else if (min <= 150)
                return 4;
            else if (min <= 180)
                return 5;
            else if (min <= 210)
                return 6;
            else if (min <= 240)
                return 7;
            return -1;
        }

        /// <summary>
        /// Получить позицию четырехчасового блока показаний: с 00:00 до 04:00 - 0, до 24:00 - 5
        /// </summary>
        /// <param name="dateTime"></param>
        public byte GetPositionOfBlockHalfAnHour(DateTime dateTime)
        {
            // Counts minutes since midnight of the same day. Bounds are inclusive, so exactly
            // 04:00 is block 0 and 04:01 is block 1.
            int minutes = (int)(dateTime - new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, 0)).TotalMinutes;
            if (minutes <= 240)
                return 0;
            else if (minutes <= 480)
                return 1;
            else if (minutes <= 720)
                return 2;
            else if (minutes <= 960)
                return 3;
            else if (minutes <= 1200)
                return 4;
            else if (minutes <= 1440)
                return 5;
            return 0;
        }

        public int GetAllBlock(DateTime start, DateTime end)
        {
            // Counts half-hour slots from start to end inclusive, which is 1 plus the minutes
            // divided by 30 and rounded up. Examples: 120 minutes give 5, 45 minutes give 3, and
            // an end not after the start gives 1. Seconds are dropped by the int cast.
            int allCountBlock = 1;
            int minutes = (int)(end - start).TotalMinutes;
            while (minutes > 0)
            {
                minutes -= 30;
                allCountBlock++;
            }
            return allCountBlock;
        }

        internal override void TaskOnCompleted()
        {
            // Raises the completed event on the shared archive model, with this task as the
            // sender.
            _archiveModel.OnCompletedEvent(this);
        }

        public static bool IsTaskSupported(SlaveDevice taskSource, ArchiveArgForTask archiveModel)
        {
            // Accepts every device and archive model.
            return true;
        }
    }
}

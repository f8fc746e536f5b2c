/*
 * Describes a KM5 meter for the device manager. The parameterless LoadMap builds every readable
 * variable, tags each with the function code used to read it, and registers twelve of them as the
 * current-value group. LoadMap(version) later fills the arrays whose layout depends on firmware.
 * All float and integer variables share one little-endian InitOptions instance. The device
 * defaults to a serial link and a new KM5Protocol, and only archive number 1 can be read, through
 * KM5ReadArchiveTask. The base constructor calls the parameterless LoadMap, so this class relies
 * on its field initializer having run before that call.
 */
using System;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Devices
{
    [Serializable]
    public class KM5Device : SlaveDevice
    {
        /// <summary>
        /// Field initializers of a derived class run before the base constructor, so this value is
        /// already set when the SlaveDevice constructor calls LoadMap. If it were assigned in a
        /// KM5Device constructor body instead, it would still be null while every variable below is
        /// built.
        /// </summary>
        public readonly VariableInitOptions InitOptions = VariableInitOptions.Create(ByteOrderType.LE_12345678);

        #region Варибаелы
        public SlaveVarString R_DisplayContents;
        public SlaveVarByte R_CountCalibrationPairs;
        public SlaveVarString R_VeraionOS;

        /// <summary>
        /// Выдача даты и времени внутренних часов
        /// </summary>
        public SlaveVarDateTime R_DateTime;

        /// <summary>
        /// These three floats and R_WorkingTimeTr are single values read with code 44, each with
        /// its own leading number.
        /// </summary>
        public SlaveVarFloat R_Q1;
        public SlaveVarFloat R_M1;
        public SlaveVarFloat R_M2;

        public SlaveVarFloat R_WorkingTimeTr;

        /// <summary>
        /// The four current-value group arrays, like R_G1 between them, are read with code 44 and
        /// hold their elements in the order they are added in LoadMap.
        /// </summary>
        public SlaveVarArray R_CurrentValueGroup1;

        public SlaveVarFloat R_G1;

        public SlaveVarArray R_CurrentValueGroup2;

        public SlaveVarArray R_CurrentValueGroup3;

        public SlaveVarArray R_CurrentValueGroup4;

        /// <summary>
        /// R_CurrentValues and R_CurrentValuesForAllThreads have no elements after the
        /// parameterless LoadMap; they get their elements only from LoadMap(version).
        /// </summary>
        public SlaveVarArray R_CurrentValues;

        public SlaveVarArray R_CurrentValuesForAllThreads;

        public SlaveVarArray R_CumulativeValues;


        /// <summary>
        /// R_CumulativeValues and R_InfoArchiveRecords are built in LoadMap but are not placed in
        /// any group, so they are reached through these fields.
        /// </summary>
        public SlaveVarArray R_InfoArchiveRecords;


        /// <summary>
        /// Layout of one archive record, built in LoadMap without a function code and not
        /// registered in GroupOfVariables.
        /// </summary>
        public GroupOfVariables G_ArchiveVariable;
        #endregion
        /// <summary>
        /// Runs from the SlaveDevice constructor, before any KM5Device constructor code and after
        /// the base has created the GroupOfVariables dictionary that the last statement writes
        /// into.
        /// </summary>
        protected override void LoadMap()
        {
            // FirmwareVersion-independent part of the map: each variable's FunctionCodeRead
            // selects the request used to read it. Variables that share code 44 each receive a
            // distinct leading number, from 0 for R_DateTime up to 9 for R_CurrentValueGroup4.
            R_DisplayContents = new SlaveVarString(SlaveVarString.ValueTypes.UTF8, "Содержимое дисплея");
            R_DisplayContents.FunctionCodeRead = 4;
            
            // Built here but left out of the current-value group registered at the end, so it
            // cannot be found through GroupOfVariables.
            R_CountCalibrationPairs = new SlaveVarByte("Количества анализируемых градуировочных пар");
            R_CountCalibrationPairs.FunctionCodeRead = 7;
            
            R_VeraionOS = new SlaveVarString(SlaveVarString.ValueTypes.ASCII, "Версия ПО");
            R_VeraionOS.FunctionCodeRead = 9;

            R_DateTime = new SlaveVarDateTime(0, "Дата и время");
            R_DateTime.FunctionCodeRead = 44;

            R_Q1 = new SlaveVarFloat(1, InitOptions, "Текущего значения счетчика тепла ", "Гкал");
            R_Q1.FunctionCodeRead = 44;

            R_M1 = new SlaveVarFloat(2, InitOptions, "Текущего значения счетчика M1", "");
            R_M1.FunctionCodeRead = 44;
            
            R_M2 = new SlaveVarFloat(3, InitOptions, "Текущего значения счетчика M2", "");
            R_M2.FunctionCodeRead = 44;

            R_WorkingTimeTr = new SlaveVarFloat(4, InitOptions, "Времени работы Тр", "час");
            R_WorkingTimeTr.FunctionCodeRead = 44;

            // Six floats are added in sequence, and their order must stay in step with the layout
            // of the reply. G1 appears twice, once per unit.
            R_CurrentValueGroup1 = new SlaveVarArray(5);
            R_CurrentValueGroup1.FunctionCodeRead = 44;
            R_CurrentValueGroup1.Add(new SlaveVarFloat(InitOptions, "Текущего значения расхода G1", "м3/ч"));
            R_CurrentValueGroup1.Add(new SlaveVarFloat(InitOptions, "Текущего значения расхода G1", "т/ч"));
            R_CurrentValueGroup1.Add(new SlaveVarFloat(InitOptions, "Текущего значения давления P1", "атм."));
            R_CurrentValueGroup1.Add(new SlaveVarFloat(InitOptions, "Текущего значения давления P2", "атм."));
            R_CurrentValueGroup1.Add(new SlaveVarFloat(InitOptions, "Текущего значения t1 град.", "C"));
            R_CurrentValueGroup1.Add(new SlaveVarFloat(InitOptions, "Текущего значения t2 град.", "C"));


            // Same quantity and unit as the second element of R_CurrentValueGroup1, but read on
            // its own with leading number 6.
            R_G1 = new SlaveVarFloat(6, InitOptions, "Текущего значения расхода G1", "т/ч");
            R_G1.FunctionCodeRead = 44;

            R_CurrentValueGroup2 = new SlaveVarArray(7);
            R_CurrentValueGroup2.FunctionCodeRead = 44;
            R_CurrentValueGroup2.Add(new SlaveVarFloat(InitOptions, "Текущего значения расхода G2", "м3/ч"));
            R_CurrentValueGroup2.Add(new SlaveVarFloat(InitOptions, "Текущего значения расхода G2", "т/ч"));
            R_CurrentValueGroup2.Add(new SlaveVarFloat(InitOptions, "Текущего значения расхода G3", "м3/ч"));
            R_CurrentValueGroup2.Add(new SlaveVarFloat(InitOptions, "Текущего значения расхода G3", "т/ч"));
            R_CurrentValueGroup2.Add(new SlaveVarFloat(InitOptions, "Текущего значения t3 ппс", "C"));
            R_CurrentValueGroup2.Add(new SlaveVarFloat(InitOptions, "Текущего значения t2 ппс", "C"));


            R_CurrentValueGroup3 = new SlaveVarArray(8);
            R_CurrentValueGroup3.FunctionCodeRead = 44;
            // Unlike the other current-value groups, these three floats are created without a unit
            // argument.
            R_CurrentValueGroup3.Add(new SlaveVarFloat(InitOptions, "Текущего значения условного расхода Gi КМ-5"));
            R_CurrentValueGroup3.Add(new SlaveVarFloat(InitOptions, "Текущего значения условного расхода Gi ППС"));
            R_CurrentValueGroup3.Add(new SlaveVarFloat(InitOptions, "Текущего значения скорости потока v в погружных расходомерах"));


            R_CurrentValueGroup4 = new SlaveVarArray(9);
            R_CurrentValueGroup4.FunctionCodeRead = 44;
            R_CurrentValueGroup4.Add(new SlaveVarFloat(InitOptions, "Текущего значения расхода G4", "м3/ч"));
            R_CurrentValueGroup4.Add(new SlaveVarFloat(InitOptions, "Текущего значения расхода G4", "т/ч"));


            // Both arrays start empty; their elements depend on the firmware and are appended by
            // LoadMap(version).
            R_CurrentValues = new SlaveVarArray(0, "Выдача мгновенных значений");
            R_CurrentValues.FunctionCodeRead = 94;

            R_CurrentValuesForAllThreads = new SlaveVarArray(0, "Выдача мгновенных значений по всем потокам");
            R_CurrentValuesForAllThreads.FunctionCodeRead = 123;
            
            // Sixteen elements in reply order: twelve float sums, two SlaveVarReserve(4)
            // placeholders that keep the later fields at their positions, the summing time as a
            // float and a 16-bit counter.
            R_CumulativeValues = new SlaveVarArray(0, "Накопленые значения при градуировке и поверке");
            R_CumulativeValues.FunctionCodeRead = 126;
            R_CumulativeValues.Add(new SlaveVarFloat(InitOptions, "Сумма кода расхода Gi основного потока"));
            R_CumulativeValues.Add(new SlaveVarFloat(InitOptions, "Сумма значений теплового потока W"));
            R_CumulativeValues.Add(new SlaveVarFloat(InitOptions, "Сумма значений объемного расхода GV1"));
            R_CumulativeValues.Add(new SlaveVarFloat(InitOptions, "Сумма значений массового расхода GM1"));
            R_CumulativeValues.Add(new SlaveVarFloat(InitOptions, "Сумма значений объемного расхода GV2"));
            R_CumulativeValues.Add(new SlaveVarFloat(InitOptions, "Сумма значений массового расхода GM2"));
            R_CumulativeValues.Add(new SlaveVarFloat(InitOptions, "Сумма температуры t1"));
            R_CumulativeValues.Add(new SlaveVarFloat(InitOptions, "Сумма температуры t2"));
            R_CumulativeValues.Add(new SlaveVarFloat(InitOptions, "Сумма температуры t3 (холодной воды)"));
            R_CumulativeValues.Add(new SlaveVarFloat(InitOptions, "Сумма температуры t3 ППС (холодной воды ППС)"));
            R_CumulativeValues.Add(new SlaveVarFloat(InitOptions, "Сумма температуры t2 ППС"));
            R_CumulativeValues.Add(new SlaveVarFloat(InitOptions, "Сумма кода расхода Gi в ППС"));
            R_CumulativeValues.Add(new SlaveVarReserve(4, ""));
            R_CumulativeValues.Add(new SlaveVarReserve(4, ""));
            R_CumulativeValues.Add(new SlaveVarFloat(InitOptions, "Реальное время суммирования (секунд) измеренное в приборе (время удержания сигнала SS)"));
            R_CumulativeValues.Add(new SlaveVarInt16(InitOptions, "Счетчик просуммированных величин"));

            // Six elements: a special-flags byte, then the earliest row number and its timestamp,
            // the latest row number and its timestamp, and the row count minus one.
            R_InfoArchiveRecords = new SlaveVarArray(0, "Запрос информации об архиве устройства");
            R_InfoArchiveRecords.FunctionCodeRead = 51;
            R_InfoArchiveRecords.Add(new SlaveVarBytes("Байт специальных признаков"));
            R_InfoArchiveRecords.Add(new SlaveVarUInt16(InitOptions, "Номер строки БД с самой ранней записью."));
            R_InfoArchiveRecords.Add(new SlaveVarDateTime("Дата и время самой ранней записи в БД"));
            R_InfoArchiveRecords.Add(new SlaveVarUInt16(InitOptions, "Номер строки БД с самой последней записью."));
            R_InfoArchiveRecords.Add(new SlaveVarDateTime("Дата и время самой последней записи в БД."));
            R_InfoArchiveRecords.Add(new SlaveVarUInt16(InitOptions, "Количество строк данных в БД без единицы (Nmax-1)."));


            // Fifteen entries, a timestamp followed by fourteen floats. The trailing comments give
            // each entry's index, so inserting an entry shifts every later index.
            G_ArchiveVariable = new GroupOfVariables("Архивные значения");
            G_ArchiveVariable.Add(new SlaveVarDateTime("Дата и время"));//0
            G_ArchiveVariable.Add(new SlaveVarFloat(InitOptions, "(ta) Средняя температура атмосферы", "C"));//1
            G_ArchiveVariable.Add(new SlaveVarFloat(InitOptions, "(P1) Cреднее давление в прямом трубопроводе", "атм."));//2
            G_ArchiveVariable.Add(new SlaveVarFloat(InitOptions, "(P2) Cреднее давление в обратном трубопроводе", "атм."));//3
            G_ArchiveVariable.Add(new SlaveVarFloat(InitOptions, "(P3) Cреднее давление в подпитывающем трубопроводе", "атм."));//4
            G_ArchiveVariable.Add(new SlaveVarFloat(InitOptions, "(T1) Cредняя температура в прямом трубопроводе", "C"));//5
            G_ArchiveVariable.Add(new SlaveVarFloat(InitOptions, "(T2) Cредняя температура в обратном трубопроводе", "C"));//6
            G_ArchiveVariable.Add(new SlaveVarFloat(InitOptions, "(T3) Cредняя температура в подпитывающем трубопроводе", "C"));//7
            G_ArchiveVariable.Add(new SlaveVarFloat(InitOptions, "(М1) Масса в прямом трубопроводе нарастающим итогом", "C"));//8
            G_ArchiveVariable.Add(new SlaveVarFloat(InitOptions, "(М2) Масса в обратном трубопроводе нарастающим итогом", "C"));//9
            G_ArchiveVariable.Add(new SlaveVarFloat(InitOptions, "Vи(Qгвс) Объем по импульсному входу на растающим итогом", "м3"));//10
            G_ArchiveVariable.Add(new SlaveVarFloat(InitOptions, "V1(M3) – Объем в прямом трубопроводе", "м3"));//11
            G_ArchiveVariable.Add(new SlaveVarFloat(InitOptions, "V2(M4) – Объем в обратном трубопроводе", "м3"));//12
            G_ArchiveVariable.Add(new SlaveVarFloat(InitOptions, "Q – тепловая энергия нарастающим итогом", "Гкал"));//13
            G_ArchiveVariable.Add(new SlaveVarFloat(InitOptions, "Tр – cуммарное время нормальной работы прибора", "час"));//14

            // Only these twelve variables form the current-value group. AddGroupOfVariable keeps
            // an existing group of the same name and returns false, and that result is ignored
            // here.
            SlaveDeviceUtilites.AddGroupOfVariable(new GroupOfVariables(MainGroupsOfVariables.CurrentValue)
            {
                R_DisplayContents, R_VeraionOS, R_DateTime, R_Q1, R_M1, R_M2, R_WorkingTimeTr,
                R_CurrentValueGroup1, R_G1, R_CurrentValueGroup2, R_CurrentValueGroup3, R_CurrentValueGroup4
            }, this);
        }

        /// <summary>
        /// Appends elements to the two arrays that the parameterless LoadMap left empty, so it
        /// expects to run once per instance. Version 2.0 gets fifteen floats plus the cycle-counter
        /// byte in R_CurrentValuesForAllThreads and leaves R_CurrentValues empty. Version 2.1 or
        /// later gets the fifteen floats plus a one-element reserve, and eight floats in
        /// R_CurrentValues. Below 1.59, both arrays stay empty.
        /// </summary>
        public override void LoadMap(FirmwareVersion version)
        {
            if (version >= FirmwareVersion.Version(1.59))
            {
                R_CurrentValuesForAllThreads.Add(new SlaveVarFloat(InitOptions, "Расход G1", "т/ч"));
                R_CurrentValuesForAllThreads.Add(new SlaveVarFloat(InitOptions, "Расход G2", "т/ч"));
                R_CurrentValuesForAllThreads.Add(new SlaveVarFloat(InitOptions, "Расход G3", "т/ч"));
                R_CurrentValuesForAllThreads.Add(new SlaveVarFloat(InitOptions, "Температура T1", "C"));
                R_CurrentValuesForAllThreads.Add(new SlaveVarFloat(InitOptions, "Температура T2", "C"));
                R_CurrentValuesForAllThreads.Add(new SlaveVarFloat(InitOptions, "Температура TX", "C"));
                R_CurrentValuesForAllThreads.Add(new SlaveVarFloat(InitOptions, "Температура TA", "C"));
                R_CurrentValuesForAllThreads.Add(new SlaveVarFloat(InitOptions, "Давление P1", "атм."));
                R_CurrentValuesForAllThreads.Add(new SlaveVarFloat(InitOptions, "Давление P2", "атм."));
                R_CurrentValuesForAllThreads.Add(new SlaveVarFloat(InitOptions, "Давление P3", "атм."));
                R_CurrentValuesForAllThreads.Add(new SlaveVarFloat(InitOptions, "Тепловая мощность W", "гкал/ч"));
                R_CurrentValuesForAllThreads.Add(new SlaveVarFloat(InitOptions, "Температура T2 ппс", "С"));
                R_CurrentValuesForAllThreads.Add(new SlaveVarFloat(InitOptions, "Температура TX ппс", "С"));
                R_CurrentValuesForAllThreads.Add(new SlaveVarFloat(InitOptions, "Температура внутри прибора", "С"));
                R_CurrentValuesForAllThreads.Add(new SlaveVarFloat(InitOptions, "Температура в дополнительном канале (ГВС)", "С"));

                // Either branch adds one trailing element, so the array always ends with sixteen
                // elements. From 2.1 that last position is only a placeholder.
                if (version >= FirmwareVersion.Version(2.1))
                {
                    //Если этого не сделать - поля не будут соответствовать байтам в массиве
                    R_CurrentValuesForAllThreads.Add(new SlaveVarReserve(1, ""));
                }
                else
                {
                    R_CurrentValuesForAllThreads.Add(new SlaveVarByte("Внутренний счетчик секундных циклов"));
                }
            }

            //Изменен формат ответа
            if (version >= FirmwareVersion.Version(2.1))
            {
                // From 2.1 on, the code 94 reply is read as these eight floats in this order;
                // earlier versions leave R_CurrentValues without elements.
                R_CurrentValues.Add(new SlaveVarFloat(InitOptions, "Текущего значения расхода G1", "м3/ч"));
                R_CurrentValues.Add(new SlaveVarFloat(InitOptions, "Текущего значения расхода G2", "м3/ч"));
                R_CurrentValues.Add(new SlaveVarFloat(InitOptions, "Текущего значения расхода G3", "м3/ч"));
                R_CurrentValues.Add(new SlaveVarFloat(InitOptions, "Текущего значения давления P3", "атм."));
                R_CurrentValues.Add(new SlaveVarFloat(InitOptions, "Текущего значения t2п", "С"));
                R_CurrentValues.Add(new SlaveVarFloat(InitOptions, "Текущего значения t3п", "С"));
                R_CurrentValues.Add(new SlaveVarFloat(InitOptions, "Текущего значения скорости потока V", "м/с"));
                R_CurrentValues.Add(new SlaveVarFloat(InitOptions, "Текущего значения P4", "атм"));
            }
        }


        public override LinkChannelSettingsA GetDefaultChannelSettings()
        {
            // Serial port at 9600 baud, no parity, one stop bit and 8 data bits, used when no
            // other channel settings are supplied.
            return new LinkChannelSettingsSerialPort(9600, System.IO.Ports.Parity.None, System.IO.Ports.StopBits.One, 8);
        }

        public override AProtocol GetDefaultProtocol()
        {
            // GetProtocol falls back to this only when ConnectionInfo is null; a new KM5Protocol
            // is created on each call.
            return new KM5Protocol();
        }

        internal override HighPriorityTask GetReadArchive(ArchiveArgForTask archiveModel, TaskProgress taskProgress = null)
        {
            // Archive 1 is the only one this device reads. Any other number yields null, unlike
            // the base method, which throws NotSupportedException.
            if (archiveModel.ArchiveNumber == NumberOfArchiveTasks.NUMBER_ARCHIVE_1)
            {
                return new KM5ReadArchiveTask(this, archiveModel, taskProgress);
            }

            return null;
        }
    }
}

/*
 * Describes a ТВ7 heat computer as a Modbus slave device. LoadMap builds the register map: a few
 * identity variables at fixed addresses, and four groups whose members sit back to back, each
 * placed at a running address advanced by the previous member's cell count. The groups hold the
 * archive start and end dates at 2676, a writable archive block request at 99, one archive record
 * at 2740 and the current measurements at 3543, and every group reads with function code 3.
 * SetValueCurrentVariableGroup fills the block request's date, archive type and record number, and
 * that group also carries write code 16. GetReadArchive hands only the first archive number to a
 * TB7DeviceArchiveTask, while the default channel and protocol describe a 9600-baud serial link
 * using Modbus RTU.
 */
using System;
using System.IO.Ports;
using System.Linq;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Extensions.Variable;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.IO;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.VariableIdentification;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Devices
{
    /// <summary>
    /// Тепловычислитель ТВ7
    /// </summary>
    [Serializable]
    public class TB7Device : SlaveDevice
    {
        #region [Public Field]
        
        /// <summary>
        /// Режим на чтения текущих значений
        /// </summary>
        public GroupOfVariables G_CurrentVariableGroup;
        /// <summary>
        /// Режим передачи данных дат начала/конца архивов
        /// </summary>
        public GroupOfVariables G_InfoStartEndDatesOfArchives;
        /// <summary>
        /// Режим чтения переменных архивов
        /// </summary>
        public GroupOfVariables G_VariableArchive;
        /// <summary>
        /// Режим блока запроса архива
        /// </summary>
        public GroupOfVariables G_CurrentArchiveBlock;
        /// <summary>
        /// Тип устройства
        /// </summary>
        public SlaveVarUInt16 R_DeviceType;
        /// <summary>
        /// Версия ПО
        /// </summary>
        public SlaveVarExpMan R_SoftwareVersion;
        /// <summary>
        /// Версия аппаратная
        /// </summary>
        public SlaveVarExpMan R_HardwareVersion;
        /// <summary>
        /// Модель
        /// </summary>
        public SlaveVarUInt16 R_DeviceModel;
        /// <summary>
        /// Серийный номер
        /// </summary>
        public SlaveVarUInt32 R_SerialNumber;
        
        //Чтение информации о датах начала/конца архивов
        /// <summary>
        /// Время начала архивных данных (Час)
        /// </summary>
        public SlaveVarDateTime R_TimeStartArchiveHour;
        /// <summary>
        /// Время начала архивных данных (День)
        /// </summary>
        public SlaveVarDateTime R_TimeStartArchiveDay;
        /// <summary>
        /// Время начала архивных данных (Месяц)
        /// </summary>
        public SlaveVarDateTime R_TimeStartArchiveMonthly;
        /// <summary>
        /// Время начала архивных данных (итоговый)
        /// </summary>
        public SlaveVarDateTime R_TimeStartArchiveFinal;
        /// <summary>
        /// Время окончания архивных данных (Час)
        /// </summary>
        public SlaveVarDateTime R_TimeEndArchiveHour;
        /// <summary>
        /// Время окончания архивных данных (День)
        /// </summary>
        public SlaveVarDateTime R_TimeEndArchiveDay;
        /// <summary>
        /// Время окончания архивных данных (Месяц)
        /// </summary>
        public SlaveVarDateTime R_TimeEndArchiveMonthly;
        /// <summary>
        /// Время окончания архивных данных (Итоговый)
        /// </summary>
        public SlaveVarDateTime R_TimeEndArchiveFinal;
        /// <summary>
        /// Время сброса архива
        /// </summary>
        public SlaveVarDateTime R_TimeResetArchive;
        
        /// <summary>
        /// Date and time field of the archive block request, placed at register 99 by LoadMap with
        /// read code 3, write code 16 and NameKey DATE_TIME; SetValueCurrentVariableGroup loads it
        /// from the DateTime it is given.
        /// </summary>
        public SlaveVarDateTime R_CurrentBlockArchiveTime;
        /// <summary>
        /// Номер текущего типа архива
        /// </summary>
        public SlaveVarUInt16 R_CurrentBlockArchiveType;
        /// <summary>
        /// Номер текущей записи архива
        /// </summary>
        public SlaveVarUInt16 R_CurrentBlockArchiveNumber;
        /// <summary>
        /// Дата и время (время ВУ)
        /// </summary>
        public SlaveVarDateTime R_DateTime;
        /// <summary>
        /// Температура 1
        /// </summary>
        public SlaveVarFloat R_Temperature1;
        /// <summary>
        /// Температура 2
        /// </summary>
        public SlaveVarFloat R_Temperature2;
        /// <summary>
        /// Температура 3
        /// </summary>
        public SlaveVarFloat R_Temperature3;
        /// <summary>
        /// Температура 4
        /// </summary>
        public SlaveVarFloat R_Temperature4;
        /// <summary>
        /// Температура 5
        /// </summary>
        public SlaveVarFloat R_Temperature5;
        /// <summary>
        /// Температура 6
        /// </summary>
        public SlaveVarFloat R_Temperature6;
        /// <summary>
        /// Давление 1
        /// </summary>
        public SlaveVarFloat R_Pressure1;
        /// <summary>
        /// Давление 2
        /// </summary>
        public SlaveVarFloat R_Pressure2;
        /// <summary>
        /// Давление 3
        /// </summary>
        public SlaveVarFloat R_Pressure3;
        /// <summary>
        /// Давление 4
        /// </summary>
        public SlaveVarFloat R_Pressure4;
        /// <summary>
        /// Давление 5
        /// </summary>
        public SlaveVarFloat R_Pressure5;
        /// <summary>
        /// Давление 6
        /// </summary>
        public SlaveVarFloat R_Pressure6;
        /// <summary>
        /// Объемный расход 1
        /// </summary>
        public SlaveVarFloat R_VolumetricFlow1;
        /// <summary>
        /// Объемный расход 2
        /// </summary>
        public SlaveVarFloat R_VolumetricFlow2;
        /// <summary>
        /// Объемный расход 3
        /// </summary>
        public SlaveVarFloat R_VolumetricFlow3;
        /// <summary>
        /// Объемный расход 4
        /// </summary>
        public SlaveVarFloat R_VolumetricFlow4;
        /// <summary>
        /// Объемный расход 5
        /// </summary>
        public SlaveVarFloat R_VolumetricFlow5;
        /// <summary>
        /// Объемный расход 6
        /// </summary>
        public SlaveVarFloat R_VolumetricFlow6;
        /// <summary>
        /// Массовый расход 1
        /// </summary>
        public SlaveVarFloat R_MassSpending1;
        /// <summary>
        /// Массовый расход 2
        /// </summary>
        public SlaveVarFloat R_MassSpending2;
        /// <summary>
        /// Массовый расход 3
        /// </summary>
        public SlaveVarFloat R_MassSpending3;
        /// <summary>
        /// Массовый расход 4
        /// </summary>
        public SlaveVarFloat R_MassSpending4;
        /// <summary>
        /// Массовый расход 5
        /// </summary>
        public SlaveVarFloat R_MassSpending5;
        /// <summary>
        /// Массовый расход 6
        /// </summary>
        public SlaveVarFloat R_MassSpending6;
        /// <summary>
        /// Тепловой поток 1
        /// </summary>
        public SlaveVarFloat R_HeatFlow1;
        /// <summary>
        /// Тепловой поток 2
        /// </summary>
        public SlaveVarFloat R_HeatFlow2;
        /// <summary>
        /// Тепловой поток 3
        /// </summary>
        public SlaveVarFloat R_HeatFlow3;
        /// <summary>
        /// Тепловой поток 4
        /// </summary>
        public SlaveVarFloat R_HeatFlow4;
        /// <summary>
        /// Тепловой поток 5
        /// </summary>
        public SlaveVarFloat R_HeatFlow5;
        /// <summary>
        /// Тепловой поток 6
        /// </summary>
        public SlaveVarFloat R_HeatFlow6;
        /// <summary>
        /// Энтальпия 1
        /// </summary>
        public SlaveVarFloat R_Enthalpy1;
        /// <summary>
        /// Энтальпия 2
        /// </summary>
        public SlaveVarFloat R_Enthalpy2;
        /// <summary>
        /// Энтальпия 3
        /// </summary>
        public SlaveVarFloat R_Enthalpy3;
        /// <summary>
        /// Энтальпия 4
        /// </summary>
        public SlaveVarFloat R_Enthalpy4;
        /// <summary>
        /// Энтальпия 5
        /// </summary>
        public SlaveVarFloat R_Enthalpy5;
        /// <summary>
        /// Энтальпия 6
        /// </summary>
        public SlaveVarFloat R_Enthalpy6;
        /// <summary>
        /// Значения теплового потока ввода 1
        /// </summary>
        public SlaveVarFloat R_HeatFlowInputs1;
        /// <summary>
        /// Значения теплового потока ввода 2
        /// </summary>
        public SlaveVarFloat R_HeatFlowInputs2;
        /// <summary>
        /// Энтальпии холодной воды ввода 1
        /// </summary>
        public SlaveVarFloat R_EnthalpyOfColdWaterInputs1;
        /// <summary>
        /// Энтальпии холодной воды ввода 2
        /// </summary>
        public SlaveVarFloat R_EnthalpyOfColdWaterInputs2;
        /// <summary>
        /// Значение «расхода» по параметру, измеренному на дополнительном импульсном входе в режиме счета импульсов
        /// </summary>
        public SlaveVarFloat R_PulseFlowRate;
        /// <summary>
        /// НС по трубам 1 - 6
        /// </summary>
        public SlaveVarArray R_NS_Tube;
        /// <summary>
        /// НС ТВ1
        /// </summary>
        public SlaveVarInt16 R_NS_Input1;
        /// <summary>
        /// НС ТВ2
        /// </summary>
        public SlaveVarInt16 R_NS_Input2;
        /// <summary>
        /// НС по ДП
        /// </summary>
        public SlaveVarUInt16 R_NS_PulseFlowRate;

        public SlaveVarBytes R_Test;
        #endregion
        #region [Private Field]

        /// <summary>
        /// Options shared by almost every variable in the map: word-sized cells read with byte
        /// order LE_21436587. R_DeviceModel is the one variable built with separate options, which
        /// use LE_12345678, and the SlaveVarByte elements inside the arrays are built without
        /// options.
        /// </summary>
        public readonly VariableInitOptions InitOptionsWord =
            new ModBusSlaveVariableInitOptions(SegmentCellType.Word, ByteOrderType.LE_21436587);
        #endregion
        #region [Private Props]
        #endregion
        #region [Public Method]

        /// <summary>
        /// Загрузка карты регистров
        /// </summary>
        protected override void LoadMap()
        {
            //Чтение даты и время 
            R_DateTime = new SlaveVarDateTime(3540, "Дата и время", "MM-dd-hh-yy-ss-mm")
            {
                NameKey = VariableName.DATE_TIME,
                InitOptions = InitOptionsWord,
                FunctionCodeRead = 3
            };

            //Чтение типа устройства  
            R_DeviceType = new SlaveVarUInt16(0, InitOptionsWord, "Тип устройства")
            {
                FunctionCodeRead = 3
            };
            
            //Чтение версии ПО  
            R_SoftwareVersion = new SlaveVarExpMan(1, InitOptionsWord, "Программная версия")
            {
                FunctionCodeRead = 3
            };

            //Чтение аппаратной версии 
            R_HardwareVersion = new SlaveVarExpMan(2, InitOptionsWord, "Аппаратная версия")
            {
                FunctionCodeRead = 3
            };
            
            //Чтение модели  (LE_12345678) 
            R_DeviceModel = new SlaveVarUInt16(4, new ModBusSlaveVariableInitOptions(SegmentCellType.Word, ByteOrderType.LE_12345678), "Модель")
            {
                FunctionCodeRead = 3
            };

            //Чтение серийного номера  
            R_SerialNumber = new SlaveVarUInt32(5, InitOptionsWord, "Серийный номер")
            {
                FunctionCodeRead = 3
            };

            //Группа чтения архива настроек сохранения архивов 
            uint registerAddress = 0;
            
            // The date block starts at fixed register 2676. The nine dates below must stay in this
            // order, because each one's address is the previous address plus the previous date's
            // cell count; moving or removing one shifts every later date.
            registerAddress = 2676;//2676
            // The group takes the same start address as its first member, so a single read with
            // function code 3 (read holding registers) starting here can cover all nine dates.
            G_InfoStartEndDatesOfArchives = new GroupOfVariables(registerAddress, "Информация о датах начала/конца архивов")
            {
                FunctionCodeRead = 3
            };

            // First member, placed exactly at 2676. All dates in this block use the six-field
            // format "MM-dd-hh-yy-ss-mm", so they all report the same cell count.
            R_TimeStartArchiveHour = new SlaveVarDateTime(registerAddress, "Время начала архивных данных (Час)",
                "MM-dd-hh-yy-ss-mm")
            {
                InitOptions = InitOptionsWord,
                FunctionCodeRead = 3
            };
            // Each date is added to the group before the running address moves. The group
            // therefore lists its members in address order, and the address used at creation
            // always matches where the variable sits.
            G_InfoStartEndDatesOfArchives.Add(R_TimeStartArchiveHour);
            // Moves the running address past the hourly start date. If a date spans k cells, the
            // daily start lands at 2676 + k, the monthly start at 2676 + 2k, and so on.
            registerAddress += R_TimeStartArchiveHour.GetQuantityOfCells();
            
            R_TimeStartArchiveDay = new SlaveVarDateTime(registerAddress, "Время начала архивных данных (День)",
                "MM-dd-hh-yy-ss-mm")
            {
                InitOptions = InitOptionsWord,
                FunctionCodeRead = 3
            };
            G_InfoStartEndDatesOfArchives.Add(R_TimeStartArchiveDay);
            registerAddress += R_TimeStartArchiveDay.GetQuantityOfCells();
            
            // The third start date, at 2676 + 2k when each date spans k cells.
            R_TimeStartArchiveMonthly = new SlaveVarDateTime(registerAddress, "Время начала архивных данных (Месяц)",
                "MM-dd-hh-yy-ss-mm")
            {
                InitOptions = InitOptionsWord,
                FunctionCodeRead = 3
            };
            G_InfoStartEndDatesOfArchives.Add(R_TimeStartArchiveMonthly);
            registerAddress += R_TimeStartArchiveMonthly.GetQuantityOfCells();
            
            // The last of the four start dates (hour, day, month, final). The four end dates
            // follow in the same order right after it.
            R_TimeStartArchiveFinal = new SlaveVarDateTime(registerAddress, "Время начала архивных данных (Итоговый)",
                "MM-dd-hh-yy-ss-mm")
            {
                InitOptions = InitOptionsWord,
                FunctionCodeRead = 3
            };
            G_InfoStartEndDatesOfArchives.Add(R_TimeStartArchiveFinal);
            // After this step the running address points just past the four start dates, at 2676 +
            // 4k for a date size of k cells, where the end dates begin.
            registerAddress += R_TimeStartArchiveFinal.GetQuantityOfCells();

            // The first end date, at 2676 + 4k when each date spans k cells.
            R_TimeEndArchiveHour = new SlaveVarDateTime(registerAddress, "Время окончания архивных данных (Час)",
                "MM-dd-hh-yy-ss-mm")
            {
                InitOptions = InitOptionsWord,
                FunctionCodeRead = 3
            };
            G_InfoStartEndDatesOfArchives.Add(R_TimeEndArchiveHour);
            registerAddress += R_TimeEndArchiveHour.GetQuantityOfCells();
            
            R_TimeEndArchiveDay = new SlaveVarDateTime(registerAddress, "Время окончания архивных данных (День)",
                "MM-dd-hh-yy-ss-mm")
            {
                InitOptions = InitOptionsWord,
                FunctionCodeRead = 3
            };
            G_InfoStartEndDatesOfArchives.Add(R_TimeEndArchiveDay);
            registerAddress += R_TimeEndArchiveDay.GetQuantityOfCells();
            
            R_TimeEndArchiveMonthly = new SlaveVarDateTime(registerAddress, "Время окончания архивных данных (Месяц)",
                "MM-dd-hh-yy-ss-mm")
            {
                InitOptions = InitOptionsWord,
                FunctionCodeRead = 3
            };
            G_InfoStartEndDatesOfArchives.Add(R_TimeEndArchiveMonthly);
            registerAddress += R_TimeEndArchiveMonthly.GetQuantityOfCells();
            
            // The last end date, at 2676 + 7k when each date spans k cells.
            R_TimeEndArchiveFinal = new SlaveVarDateTime(registerAddress, "Время окончания архивных данных (Итоговый)",
                "MM-dd-hh-yy-ss-mm")
            {
                InitOptions = InitOptionsWord,
                FunctionCodeRead = 3
            };
            G_InfoStartEndDatesOfArchives.Add(R_TimeEndArchiveFinal);
            // Leaves the running address at 2676 + 8k for a date size of k cells, which is where
            // the reset date goes.
            registerAddress += R_TimeEndArchiveFinal.GetQuantityOfCells();
            
            // The ninth and last member of the date block. No advance follows it, because the
            // running address is set to 99 for the next group.
            R_TimeResetArchive = new SlaveVarDateTime(registerAddress, "Время сброса архива", "MM-dd-hh-yy-ss-mm")
            {
                InitOptions = InitOptionsWord,
                FunctionCodeRead = 3
            };
            // The date block ends here. Its total length is the sum of the nine cell counts.
            G_InfoStartEndDatesOfArchives.Add(R_TimeResetArchive);

            //Группа текущих архивировок
            registerAddress = 99;
            // The archive block request group at 99. Unlike the other groups it has write code 16
            // (write multiple registers) as well as read code 3, so the values loaded by
            // SetValueCurrentVariableGroup can be sent to the device.
            G_CurrentArchiveBlock = new GroupOfVariables(registerAddress, "Тип читаемых архивных данных")
            {
                FunctionCodeRead = 3,
                FunctionCodeWrite = 16
            };
            
            // Block time at 99. It carries the same NameKey DATE_TIME as R_DateTime and the
            // archive record's timestamp, but it sits in a different register range.
            R_CurrentBlockArchiveTime = new SlaveVarDateTime(registerAddress, "Дата и время архивного блока", "MM-dd-hh-yy-ss-mm")
            {
                NameKey = VariableName.DATE_TIME,
                InitOptions = InitOptionsWord,
                FunctionCodeRead = 3,
                FunctionCodeWrite = 16
            };
            // Added first so the group's member order starts at its base address 99.
            G_CurrentArchiveBlock.Add(R_CurrentBlockArchiveTime);
            // The archive type goes right after the time, at 99 plus the time's cell count.
            registerAddress += R_CurrentBlockArchiveTime.GetQuantityOfCells();
            
            //Группа текущих архивировок
            R_CurrentBlockArchiveType = new SlaveVarUInt16(registerAddress, InitOptionsWord, "Тип архива")
            {
                FunctionCodeRead = 3,
                FunctionCodeWrite = 16
            };
            // The archive type is the second member. SetValueCurrentVariableGroup stores the
            // period type minus one in it.
            G_CurrentArchiveBlock.Add(R_CurrentBlockArchiveType);
            // The record number goes right after the type.
            registerAddress += R_CurrentBlockArchiveType.GetQuantityOfCells();

            // Record number, at 99 + time cells + type cells. SetValueCurrentVariableGroup fills
            // it with a single byte taken from its index argument.
            R_CurrentBlockArchiveNumber = new SlaveVarUInt16(registerAddress, InitOptionsWord, "Номер записи ")
            {
                FunctionCodeRead = 3,
                FunctionCodeWrite = 16
            };
            // This advance has no effect, because registerAddress is reset to 2740 on the next step.
            registerAddress += R_CurrentBlockArchiveNumber.GetQuantityOfCells();

            //Группа замера переменных в архиве
            registerAddress = 2740;//2740
            // The archive record group starts at fixed register 2740 and has only a read code. Its
            // members set no function codes of their own, unlike the current-values variables.
            G_VariableArchive = new GroupOfVariables(registerAddress, "Архивные данные")
            {
                FunctionCodeRead = 3,
            };
            
            // The record timestamp uses the four-field format "MM-dd-hh-yy", unlike the six-field
            // format of the other dates, so its cell count may differ from theirs. It carries
            // NameKey DATE_TIME.
            G_VariableArchive.Add(new SlaveVarDateTime(registerAddress, "Дата и время", "MM-dd-hh-yy")
            {
                NameKey = VariableName.DATE_TIME,
                InitOptions = InitOptionsWord,
            });
            // Last() from System.Linq returns the member just added, so the address moves by that
            // member's own size. The group is never empty at this point because an Add always
            // precedes the call.
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            
            // i only counts three iterations, while j gives the label number, 1 to 3 for input
            // Тв1. Each pass adds four floats for one pipe, so the record is interleaved: t1, P1,
            // Gо1, Gм1, then t2, P2, and so on. The current-values group below groups by quantity
            // instead, so the two layouts do not line up.
            for (int i = 0, j = 1; i < 3; i++, j++) //Тв1
            {
                // The temperature of pipe j. The name is interpolated, so with j = 2 it reads "(t2
                // Тв1) Температура 2".
                G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(t{j} Тв1) Температура {j}", "ºС")
                {
                    UnitKey  = VariableUnit.DEGREE_CELSIUS
                });
                // Each of the four values in a pass advances the address by its own size, so the
                // pipe that follows starts right after the previous pipe's mass flow.
                registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
                
                // The pressure of pipe j, tagged with the unit key for kgf/cm².
                G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(P{j} Тв1) Давление {j}", "кгс/см2")
                {
                    UnitKey = VariableUnit.KILOGRAM_PER_SQUARE_CENTIMETRE
                });
                registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
                
                // The volumetric flow of pipe j, tagged with the unit key for m³/h.
                G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(Gо{j} Тв1) Объемный расход {j}", "м3/ч")
                {
                    UnitKey = VariableUnit.CUBIC_METER_HOUR
                });
                registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
                
                // The mass value has the unit text "т" but no UnitKey, unlike the three values
                // before it in the same pass.
                G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(Gм{j} Тв1) Массовый расход {j}", "т"));
                // After the third pass this advance leaves the address past twelve floats, where
                // the Тв2 pipes begin.
                registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            }

            // Same layout for input Тв2, with j running 4 to 6. Because both loops read the same
            // running address, the Тв2 pipes follow directly after the Тв1 pipes.
            for (int i = 0, j = 4; i < 3; i++, j++) //Тв2
            {
                // The temperature of pipe j for Тв2; with j = 4 the name reads "(t4 Тв2)
                // Температура 4".
                G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(t{j} Тв2) Температура {j}", "ºС")
                {
                    UnitKey  = VariableUnit.DEGREE_CELSIUS
                });
                // Keeps the Тв2 pipes contiguous, with each value directly after the one before
                // it.
                registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
                
                G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(P{j} Тв2) Давление {j}", "кгс/см2")
                {
                    UnitKey = VariableUnit.KILOGRAM_PER_SQUARE_CENTIMETRE
                });
                registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
                
                G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(Gо{j} Тв2) Объемный расход {j}", "м3/ч")
                {
                    UnitKey = VariableUnit.CUBIC_METER_HOUR
                });
                registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
                
                G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(Gм{j} Тв2) Массовый расход {j}", "т"));
                // After the last Тв2 pass the address is past 24 pipe floats, and the per-input
                // totals for ТВ1 begin.
                registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            }
            
            // The ТВ1 totals come next: eight floats (outdoor and cold water temperatures, cold
            // water pressure, temperature and mass differences, three heat values) followed by two
            // UInt16 hour counters.
            G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(ТВ1 tнв) Температура наружного воздуха", "ºС"));
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();

            // The cold water temperature for ТВ1, with unit text only and no UnitKey.
            G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(ТВ1 tx) Температура холодной воды", "ºС"));
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            
            // The cold water pressure for ТВ1, labelled in kgf/cm² but without a UnitKey.
            G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(ТВ1 Pх) Давление холодной воды", "кгс/см2"));
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            // In the ТВ1 totals, dt is the only float given a NameKey
            // (TEMPERATURE_DIFFERENCE_CHANNEL_1). Code that looks values up by key finds this one
            // and the two hour counters, but not the other totals.
            G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(ТВ1 dt) Разность температур", "ºС")
            {
                UnitKey  = VariableUnit.DEGREE_CELSIUS,
                NameKey = VariableName.TEMPERATURE_DIFFERENCE_CHANNEL_1
            });
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            
            // The mass difference for ТВ1, in tonnes by its unit text.
            G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(ТВ1 dM) Разность масс", "т"));
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            
            // The first of three heat totals for ТВ1 (by input, by the pipes 1–2 circuit, and hot
            // water). All three carry the unit text "Втт" only.
            G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(ТВ1 Qтв) Тепло по тепловому вводу", "Втт"));
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            
            // The heat of the pipes 1–2 circuit for ТВ1, placed right after the heat by input.
            G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(ТВ1 Q12) Тепло контура труб 1,2", "Втт"));
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            
            // The hot water heat for ТВ1, the last float before the hour counters.
            G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(ТВ1 Qг) Тепло горячего водоснабжения", "Втт"));
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            
            // The hour counters are UInt16 rather than float, so they take their own cell count
            // when the address advances. This one is keyed WORK_TIME_WITHOUT_ERRORS_CHANNEL_1.
            G_VariableArchive.Add(new SlaveVarUInt16(registerAddress, InitOptionsWord, $"(ТВ1 ВНР) Время нормальной работы", "час.")
            {
                UnitKey = VariableUnit.HOUR,
                NameKey = VariableName.WORK_TIME_WITHOUT_ERRORS_CHANNEL_1
            });
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            // The hours without counting, keyed WORK_TIME_WITH_ERRORS_CHANNEL_1. It closes the ТВ1
            // totals.
            G_VariableArchive.Add(new SlaveVarUInt16(registerAddress, InitOptionsWord, $"(ТВ1 ВОС)  Время отсутствия счета", "час.")
            {
                UnitKey = VariableUnit.HOUR,
                NameKey = VariableName.WORK_TIME_WITH_ERRORS_CHANNEL_1
            });
            // Moves past the ТВ1 totals to the start of the ТВ2 totals.
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();


            // The ТВ2 totals repeat the ТВ1 layout item for item: eight floats, then two hour
            // counters.
            G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(ТВ2 tнв) Температура наружного воздуха", "ºС"));
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();

            G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(ТВ2 tx) Температура холодной воды", "ºС"));
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            
            G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(ТВ2 Pх) Давление холодной воды", "кгс/см2"));
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            // In the ТВ2 totals, the temperature difference is keyed
            // TEMPERATURE_DIFFERENCE_CHANNEL_2, the channel-2 counterpart of the ТВ1 key.
            G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(ТВ2 dt) Разность температур", "ºС")
            {
                UnitKey  = VariableUnit.DEGREE_CELSIUS,
                NameKey = VariableName.TEMPERATURE_DIFFERENCE_CHANNEL_2
            });
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            
            G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(ТВ2 dM) Разность масс", "т"));
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            
            // The heat by input for ТВ2, the first of its three heat totals.
            G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(ТВ2 Qтв) Тепло по тепловому вводу", "Втт"));
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            
            G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(ТВ2 Q12) Тепло контура труб 1,2", "Втт"));
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            
            G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(ТВ2 Qг) Тепло горячего водоснабжения", "Втт"));
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            
            // The hours of normal work for ТВ2, keyed WORK_TIME_WITHOUT_ERRORS_CHANNEL_2.
            G_VariableArchive.Add(new SlaveVarUInt16(registerAddress, InitOptionsWord, $"(ТВ2 ВНР) Время нормальной работы", "час.")
            {
                UnitKey = VariableUnit.HOUR,
                NameKey = VariableName.WORK_TIME_WITHOUT_ERRORS_CHANNEL_2
            });
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            // The hours without counting for ТВ2, keyed WORK_TIME_WITH_ERRORS_CHANNEL_2. It closes
            // the ТВ2 totals.
            G_VariableArchive.Add(new SlaveVarUInt16(registerAddress, InitOptionsWord, $"(ТВ2 ВОС)  Время отсутствия счета", "час.")
            {
                UnitKey = VariableUnit.HOUR,
                NameKey = VariableName.WORK_TIME_WITH_ERRORS_CHANNEL_2
            });
            // Moves past the ТВ2 totals to the pulse-input value.
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();

            // The value from the extra pulse input in pulse-counting mode. No unit text or key is
            // given.
            G_VariableArchive.Add(new SlaveVarFloat(registerAddress, InitOptionsWord, $"(ДП) Значение «расхода» по параметру, измеренному на дополнительном импульсном входе в режиме счета импульсов"));
            // Moves past the pulse value to the diagnostic fields.
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();

            //Диагностика
            G_VariableArchive.Add(new SlaveVarArray(registerAddress, InitOptionsWord, "НС по трубам 1-6")
            {
                new SlaveVarByte("(Тв1) НС труба 1"),
                new SlaveVarByte("(Тв1) НС труба 2"),
                new SlaveVarByte("(Тв1) НС труба 3"),
                new SlaveVarByte("(Тв1) НС труба 4"),
                new SlaveVarByte("(Тв1) НС труба 5"),
                new SlaveVarByte("(Тв1) НС труба 6")
            });
            // The array is built with a collection initializer of six SlaveVarByte items, and the
            // address advances by the cell count the array reports for them, not by six separate
            // values.
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            
            // The ТВ1 status word is a signed Int16 right after the per-pipe status bytes.
            G_VariableArchive.Add(new SlaveVarInt16(registerAddress, InitOptionsWord, "НС ТВ1"));
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            
            // The ТВ2 status word, also a signed Int16, directly after the ТВ1 word.
            G_VariableArchive.Add(new SlaveVarInt16(registerAddress, InitOptionsWord, $"НС ТВ2"));
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            
            // The status of the pulse input is the last field of the archive record, and unlike
            // the two words before it, it is unsigned.
            G_VariableArchive.Add(new SlaveVarUInt16(registerAddress, InitOptionsWord, $"НС по ДП"));
            // This is the end of the archive record. The running address is not used again,
            // because registerAddress is reset to 3543.
            registerAddress += G_VariableArchive.Last().GetQuantityOfCells();
            
            
            //Группа замера переменных реального времени
            registerAddress = 3543;//3543
            // The current values start at fixed register 3543, three registers past R_DateTime at
            // 3540. This layout groups by quantity: six temperatures, six pressures, six
            // volumetric flows, six mass flows, six heat flows, six enthalpies, then input totals
            // and status fields.
            G_CurrentVariableGroup = new GroupOfVariables(registerAddress, "Группа текущие значения")
            {
                FunctionCodeRead = 3
            };
            
            //Температура 1
            R_Temperature1 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(t1 Тв1) Температура 1", "ºС")
            {
                FunctionCodeRead = 3
            };
            // Temperature 1 sits at 3543. The rest follow in the order they are added, so the
            // statement order here is also the register order.
            G_CurrentVariableGroup.Add(R_Temperature1);
            // The same add-then-advance pattern as in the other groups. Inserting a variable
            // anywhere below shifts every later address.
            registerAddress += R_Temperature1.GetQuantityOfCells();
            
            //Температура 2
            R_Temperature2 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(t2 Тв1)Температура 2", "ºС")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_Temperature2);
            registerAddress += R_Temperature2.GetQuantityOfCells();
            
            //Температура 3
            R_Temperature3 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(t3 Тв1)Температура 3", "ºС")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_Temperature3);
            registerAddress += R_Temperature3.GetQuantityOfCells();
            
            //Температура 4
            R_Temperature4 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(t4 Тв2)Температура 4", "ºС")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_Temperature4);
            registerAddress += R_Temperature4.GetQuantityOfCells();
            
            //Температура 5
            R_Temperature5 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(t5 Тв2) Температура 5", "ºС")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_Temperature5);
            registerAddress += R_Temperature5.GetQuantityOfCells();
            
            //Температура 6
            R_Temperature6 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(t6 Тв2) Температура 6", "ºС")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_Temperature6);
            // After six temperatures the address points to pressure 1.
            registerAddress += R_Temperature6.GetQuantityOfCells();
            
            //Давление 1
            R_Pressure1 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(P1 Тв1) Давление 1", "кгс/см2")
            {
                FunctionCodeRead = 3,
                InitOptions = InitOptionsWord
            };
            // Besides the constructor argument, the initializer assigns InitOptions again with the
            // same InitOptionsWord object.
            G_CurrentVariableGroup.Add(R_Pressure1);
            registerAddress += R_Pressure1.GetQuantityOfCells();
            
            //Давление 2
            R_Pressure2 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(P2 Тв1) Давление 2", "кгс/см2")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_Pressure2);
            registerAddress += R_Pressure2.GetQuantityOfCells();
            
            //Давление 3
            R_Pressure3 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(P3 Тв1) Давление 3", "кгс/см2")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_Pressure3);
            registerAddress += R_Pressure3.GetQuantityOfCells();
            
            //Давление 4
            R_Pressure4 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(P4 Тв2) Давление 4", "кгс/см2")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_Pressure4);
            registerAddress += R_Pressure4.GetQuantityOfCells();
            
            //Давление 5
            R_Pressure5 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(P5 Тв2) Давление 5", "кгс/см2")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_Pressure5);
            registerAddress += R_Pressure5.GetQuantityOfCells();
            
            //Давление 6
            R_Pressure6 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(P6 Тв2) Давление 6", "кгс/см2")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_Pressure6);
            // After six pressures the address points to volumetric flow 1.
            registerAddress += R_Pressure6.GetQuantityOfCells();
            
            //Объемный расход 1
            R_VolumetricFlow1 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Gо1 Тв1) Объемный расход 1", "м3/ч")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_VolumetricFlow1);
            registerAddress += R_VolumetricFlow1.GetQuantityOfCells();
            
            //Объемный расход 2
            R_VolumetricFlow2 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Gо2 Тв1) Объемный расход 2", "м3/ч")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_VolumetricFlow2);
            registerAddress += R_VolumetricFlow2.GetQuantityOfCells();
            
            //Объемный расход 3
            R_VolumetricFlow3 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Gо3 Тв1) Объемный расход 3", "м3/ч")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_VolumetricFlow3);
            registerAddress += R_VolumetricFlow3.GetQuantityOfCells();

            //Объемный расход 4
            R_VolumetricFlow4 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Gо4 Тв2) Объемный расход 4", "м3/ч")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_VolumetricFlow4);
            registerAddress += R_VolumetricFlow4.GetQuantityOfCells();
            
            //Объемный расход 5
            R_VolumetricFlow5 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Gо5 Тв2) Объемный расход 5", "м3/ч")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_VolumetricFlow5);
            registerAddress += R_VolumetricFlow5.GetQuantityOfCells();
            
            //Объемный расход 6
            R_VolumetricFlow6 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Gо6 Тв2) Объемный расход 6", "м3/ч")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_VolumetricFlow6);
            // After the volumetric flows the mass flows start, again numbered 1 to 6, with 1–3
            // labelled Тв1 and 4–6 labelled Тв2.
            registerAddress += R_VolumetricFlow6.GetQuantityOfCells();
            
            //Массовый расход 1
            R_MassSpending1 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Gм1 Тв1) Массовый расход 1", "т")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_MassSpending1);
            registerAddress += R_MassSpending1.GetQuantityOfCells();
            
            //Массовый расход 2
            R_MassSpending2 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Gм2 Тв1) Массовый расход 2", "т")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_MassSpending2);
            registerAddress += R_MassSpending2.GetQuantityOfCells();
            
            //Массовый расход 3
            R_MassSpending3 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Gм3 Тв1) Массовый расход 3", "т")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_MassSpending3);
            registerAddress += R_MassSpending3.GetQuantityOfCells();
            
            //Массовый расход 4
            R_MassSpending4 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Gм4 Тв2) Массовый расход 4", "т")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_MassSpending4);
            registerAddress += R_MassSpending4.GetQuantityOfCells();
            
            //Массовый расход 5
            R_MassSpending5 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Gм5 Тв2) Массовый расход 5", "т")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_MassSpending5);
            registerAddress += R_MassSpending5.GetQuantityOfCells();
            
            //Массовый расход 6
            R_MassSpending6 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Gм6 Тв2) Массовый расход 6", "т")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_MassSpending6);
            // Moves to the six heat flows, labelled Ф1 to Ф6.
            registerAddress += R_MassSpending6.GetQuantityOfCells();
            
            //Тепловой поток 1
            R_HeatFlow1 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Ф1 Тв1) Тепловой поток 1", "Втт")
            {
                FunctionCodeRead = 3
            };
            // The heat flows use unit text "Втт", as the heat totals in the archive record do.
            G_CurrentVariableGroup.Add(R_HeatFlow1);
            registerAddress += R_HeatFlow1.GetQuantityOfCells();
            
            //Тепловой поток 2
            R_HeatFlow2 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Ф2 Тв1) Тепловой поток 2", "Втт")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_HeatFlow2);
            registerAddress += R_HeatFlow2.GetQuantityOfCells();
            
            //Тепловой поток 3
            R_HeatFlow3 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Ф3 Тв1) Тепловой поток 3", "Втт")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_HeatFlow3);
            registerAddress += R_HeatFlow3.GetQuantityOfCells();
           
            //Тепловой поток 4
            R_HeatFlow4 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Ф4 Тв2) Тепловой поток 4", "Втт")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_HeatFlow4);
            registerAddress += R_HeatFlow4.GetQuantityOfCells();
            
            //Тепловой поток 5
            R_HeatFlow5 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Ф5 Тв2) Тепловой поток 5", "Втт")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_HeatFlow5);
            registerAddress += R_HeatFlow5.GetQuantityOfCells();
            
            //Тепловой поток 6
            R_HeatFlow6 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Ф6 Тв2) Тепловой поток 6", "Втт")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_HeatFlow6);
            // Moves to the six enthalpies, labelled h1 to h6 with unit text "Дж".
            registerAddress += R_HeatFlow6.GetQuantityOfCells();
            
            //Энтальпия 1
            R_Enthalpy1 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(h1 Тв1) Энтальпия 1", "Дж")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_Enthalpy1);
            registerAddress += R_Enthalpy1.GetQuantityOfCells();
            
            //Энтальпия 2
            R_Enthalpy2 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(h2 Тв1) Энтальпия 2", "Дж")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_Enthalpy2);
            registerAddress += R_Enthalpy2.GetQuantityOfCells();
            
            //Энтальпия 3
            R_Enthalpy3 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(h3 Тв1) Энтальпия 3", "Дж")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_Enthalpy3);
            registerAddress += R_Enthalpy3.GetQuantityOfCells();
            
            //Энтальпия 4
            R_Enthalpy4 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(h4 Тв2) Энтальпия 4", "Дж")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_Enthalpy4);
            registerAddress += R_Enthalpy4.GetQuantityOfCells();
            
            //Энтальпия 5
            R_Enthalpy5 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(h5 Тв2) Энтальпия 5", "Дж")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_Enthalpy5);
            registerAddress += R_Enthalpy5.GetQuantityOfCells();
            
            //Энтальпия 6
            R_Enthalpy6 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(h6 Тв2) Энтальпия 6", "Дж")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_Enthalpy6);
            // The six-of-each quantities end here. Next come the two input heat flows and the two
            // cold water enthalpies.
            registerAddress += R_Enthalpy6.GetQuantityOfCells();
            
            //Значения теплового потока ввода 1
            R_HeatFlowInputs1 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Фтв1) Значения теплового потока ввода 1", "Втт")
            {
                FunctionCodeRead = 3
            };
            // The heat flow of input 1 follows directly after enthalpy 6.
            G_CurrentVariableGroup.Add(R_HeatFlowInputs1);
            registerAddress += R_HeatFlowInputs1.GetQuantityOfCells();
            
            //Значения теплового потока ввода 2
            R_HeatFlowInputs2 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(Фтв2) Значения теплового потока ввода 2", "Втт")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_HeatFlowInputs2);
            registerAddress += R_HeatFlowInputs2.GetQuantityOfCells();
            
            //Энтальпии холодной воды ввода 1
            R_EnthalpyOfColdWaterInputs1 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(hx1) Энтальпии холодной воды ввода 1",
                "Дж")
            {
                FunctionCodeRead = 3
            };
            // The cold water enthalpy of input 1, placed after both input heat flows.
            G_CurrentVariableGroup.Add(R_EnthalpyOfColdWaterInputs1);
            registerAddress += R_EnthalpyOfColdWaterInputs1.GetQuantityOfCells();
            
            //Энтальпии холодной воды ввода 2
            R_EnthalpyOfColdWaterInputs2 = new SlaveVarFloat(registerAddress, InitOptionsWord, "(hx2) Энтальпии холодной воды ввода 2",
                "Дж")
            {
                FunctionCodeRead = 3
            };
            G_CurrentVariableGroup.Add(R_EnthalpyOfColdWaterInputs2);
            registerAddress += R_EnthalpyOfColdWaterInputs2.GetQuantityOfCells();
            
            //Значение «расхода» по параметру, измеренному на дополнительном импульсном входе в режиме счета импульсов
            R_PulseFlowRate = new SlaveVarFloat(registerAddress, InitOptionsWord,
                "(ДП) Значение «расхода» по параметру, измеренному на дополнительном импульсном входе в режиме счета импульсов")
            {
                FunctionCodeRead = 3
            };
            // The pulse-input value comes last among the floats, just as in the archive record.
            G_CurrentVariableGroup.Add(R_PulseFlowRate);
            registerAddress += R_PulseFlowRate.GetQuantityOfCells();

            //НС по трубам 1-6
            R_NS_Tube = new SlaveVarArray(registerAddress, "НС по трубам 1-6");
            // This constructor overload takes no options, so InitOptions and the read code are
            // assigned afterwards. They are set before the address advance that uses
            // GetQuantityOfCells.
            R_NS_Tube.InitOptions = InitOptionsWord;
            R_NS_Tube.FunctionCodeRead = 3;
            
            // The array's six byte elements are added one by one, the same six labels used in the
            // archive record.
            R_NS_Tube.Add(new SlaveVarByte("(Тв1) НС труба 1"));
            R_NS_Tube.Add(new SlaveVarByte("(Тв1) НС труба 2"));
            R_NS_Tube.Add(new SlaveVarByte("(Тв1) НС труба 3"));
            R_NS_Tube.Add(new SlaveVarByte("(Тв1) НС труба 4"));
            R_NS_Tube.Add(new SlaveVarByte("(Тв1) НС труба 5"));
            R_NS_Tube.Add(new SlaveVarByte("(Тв1) НС труба 6")); 
            // Moves past the array, so NS ТВ1 follows it just as in the archive record.
            registerAddress += R_NS_Tube.GetQuantityOfCells();
            
            // The ТВ1 status word. Its properties are assigned after construction instead of in an
            // initializer, which gives the same result.
            R_NS_Input1 = new SlaveVarInt16(registerAddress, InitOptionsWord, "НС ТВ1");
            R_NS_Input1.FunctionCodeRead = 3;
            G_CurrentVariableGroup.Add(R_NS_Input1);
            // Moves past the ТВ1 status word so the ТВ2 word follows it.
            registerAddress += R_NS_Input1.GetQuantityOfCells();
            
            R_NS_Input2 = new SlaveVarInt16(registerAddress, InitOptionsWord, $"НС ТВ2");
            R_NS_Input2.FunctionCodeRead = 3;
            G_CurrentVariableGroup.Add(R_NS_Input2);
            // Moves past the ТВ2 status word to the last field.
            registerAddress += R_NS_Input2.GetQuantityOfCells();
            
            // The status of the pulse input, unsigned, as in the archive record.
            R_NS_PulseFlowRate = new SlaveVarUInt16(registerAddress, InitOptionsWord, $"НС по ДП");
            R_NS_PulseFlowRate.FunctionCodeRead = 3;
            // The last member of the map. No advance follows, so the group ends at the end of this
            // variable.
            G_CurrentVariableGroup.Add(R_NS_PulseFlowRate);
        }

        /// <summary>
        /// Установка даты/времени, типа архива и номера записи блока запроса архива
        /// </summary>
        public void SetValueCurrentVariableGroup(DateTime dateTime, VariablePeriodType periodType, int index = 0)
        {
            // The chained assignment clears the loaded flag on all three block variables before
            // new values are set. The fields are assigned only in LoadMap, so calling this before
            // LoadMap throws a NullReferenceException.
            R_CurrentBlockArchiveTime.IsLoaded = 
                R_CurrentBlockArchiveType.IsLoaded =
                R_CurrentBlockArchiveNumber.IsLoaded =false;
            // The date is loaded through LoadValue, while the type and number below are loaded as
            // raw bytes.
            R_CurrentBlockArchiveTime.LoadValue(dateTime);

            // The enum is cut to its low byte and then widened to short, so only values 0–255
            // survive unchanged.
            short val = (byte) periodType;
            // The subtraction happens in int and is cast back to byte. A period type of 3 gives 2,
            // while 0 gives −1, which wraps to 255 instead of going negative.
            val = (byte) (val - 1);
            
            // BitConverter.GetBytes(short) returns two bytes in the machine's byte order. On a
            // little-endian machine a value of 2 gives {2, 0}.
            R_CurrentBlockArchiveType.LoadBytesFromBuffer(BitConverter.GetBytes(val));
            // Only the low byte of index is passed: 5 gives {5}, 300 gives {44}, and −1 gives
            // {255}. The default index 0 gives {0}.
            R_CurrentBlockArchiveNumber.LoadBytesFromBuffer(new []{(byte) index});
        }

        /// <summary>
        /// Получение дефолтных настроек канала 
        /// </summary>
        /// <returns></returns>
        public override LinkChannelSettingsA GetDefaultChannelSettings()
            => new LinkChannelSettingsSerialPort(9600, Parity.None, StopBits.Two)
            {
                ChannelType = IOChannelType.SerialPortRS232,
                DtrEnable = true,
                RtsEnable = true
            };

        /// <summary>
        /// Получение дефолтных настроек протокола
        /// </summary>
        public override AProtocol GetDefaultProtocol()
            => new ModbusRTUProtocol()
            {
            };
        

        /// <summary>
        /// Операция получения данных для архива
        /// </summary>
        /// <param name="param"></param>
        internal override HighPriorityTask GetReadArchive(ArchiveArgForTask param, TaskProgress taskProgress = null)
        {
            // Only the first archive number gets a task. Every other value falls through.
            if (param.ArchiveNumber == NumberOfArchiveTasks.NUMBER_ARCHIVE_1)
            {
                // The archive task receives this device together with the caller's arguments and
                // the optional progress object, which may be null.
                return new TB7DeviceArchiveTask(this, param, taskProgress);
            }
            // For any archive number other than NUMBER_ARCHIVE_1 the result is null, so callers
            // must handle a missing task.
            return null;
        }
        #endregion
    }
}

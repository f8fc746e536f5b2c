/*
 * Defines a single-phase meter as a SlaveDevice and describes every value it can read. The
 * constructor sets the serial I/O timings. LoadMap builds the read variables with their byte
 * order, BCD flag, scaling, name keys and value labels. It then passes the half-hour archive group
 * and a current-value group, each with this device, to SlaveDeviceUtilites.AddGroupOfVariable. The
 * remaining overrides supply a default protocol, default serial-port settings and, for a requested
 * archive number, the archive-reading task. The three VariableInitOptions fields hold the byte
 * orders the variables share, and the variable fields stay null until LoadMap has run.
 */
using System;
using static UniversalDeviceManager.Variables.SlaveVarDateTime;

using UniversalDeviceManager.ByteConvert;
using System.IO.Ports;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Groups;

namespace UniversalDeviceManager.Devices
{
    /// <summary>
    /// Marked Serializable, so a formatter that honours this attribute includes the instance
    /// fields, among them the variable objects LoadMap creates.
    /// </summary>
    [Serializable]
    public class MercuryOnePhaseDevice : SlaveDevice
    {
        #region Переменные инициализации
        /// <summary>
        /// Byte order used only by the power element of R_InstantReadings, which differs from the
        /// order of the other multi-byte values.
        /// </summary>
        public readonly VariableInitOptions NewInitOptions = VariableInitOptions.Create(ByteOrderType.BE_78563412);
        /// <summary>
        /// Byte order shared by most multi-byte variables, both in the R_ fields and in the private
        /// tariff archive fields.
        /// </summary>
        public readonly VariableInitOptions InitOptions = VariableInitOptions.Create(ByteOrderType.BE_87654321);

        /// <summary>
        /// Little-endian order used only by the half-hour archive variable.
        /// </summary>
        public readonly VariableInitOptions InitOptionsArchive = VariableInitOptions.Create(ByteOrderType.LE_12345678);

        #endregion

        #region  Переменные основных групп чтения в слэйв устройствах

        /// <summary>
        /// Main read variables, assigned in LoadMap; any code that reads them must run after
        /// LoadMap, or it will find null.
        /// </summary>
        public SlaveVarDateTime R_DateTime;
        public SlaveVarUInt16 R_PowerLimit;
        public SlaveVarUInt16 R_MonthlyEnergyLimit;
        public SlaveVarBool R_ReadingFlagSeasonalTime;
        public SlaveVarByte R_ValuesTimeCorrection;
        public SlaveVarUInt16 R_CurrentPowerLoad;
        public SlaveVarFloat R_VoltageOnLithiumBattery;
        public SlaveVarByte R_ModeIndication;
        public SlaveVarArray R_ContentsTariffBatteriesEnergy;
        public SlaveVarArray R_DeviceIdentificationData;
        public SlaveVarDateTime R_TimeLastOffVoltage;
        public SlaveVarDateTime R_TimeLastOnVoltage;
        public SlaveVarByte R_FunctionsOutputOptocoupler;
        public SlaveVarByte R_NumberOfCurrentTariffs;
        public SlaveVarUInt32 R_SerialNumberDevice;
        public SlaveVarArray R_TablesHolidays;
        public SlaveVarArray R_TariffZoneSwitchingTable;
        public SlaveVarArray R_MonthlyReadingSlicing;
        public SlaveVarArray R_ReadingHighs;
        public SlaveVarArray R_ArchivePowerorDaily;
        public SlaveVarArray R_InstantReadings;
        /// <summary>
        /// Groups built in LoadMap; the half-hour group is passed to AddGroupOfVariable, while
        /// G_GroupOfArchiveValue is kept in this public field.
        /// </summary>
        public GroupOfVariables G_GroupOfArchiveHalfAnHourValue;
        public GroupOfVariables G_GroupOfArchiveValue;
        #endregion

        #region  Архивные переменные чтения в слэйв устройствах

        /// <summary>
        /// Private archive variables, reachable from outside only through the two archive groups
        /// they are added to in LoadMap.
        /// </summary>
        SlaveVarInt16 _activeDirectPowerArchiveAllTariffs;

        SlaveVarUInt32 _activArchiveDirectTariff_1;
        SlaveVarUInt32 _activArchiveDirectTariff_2;
        SlaveVarUInt32 _activArchiveDirectTariff_3;
        SlaveVarUInt32 _activArchiveDirectTariff_4;
        #endregion

        /// <summary>
        /// Timings: wait up to 1500 ms for an answer, allow 100 ms for the device to process a
        /// request and keep 100 ms between packets.
        /// </summary>
        public MercuryOnePhaseDevice()
        {
            IOTimings = new SlaveIOTimings
            {
                MaxWaitAnswerMS = 1500,
                MinimumTimeToProcessRequestMS = 100,
                PacketToPacketIntervalMS = 100
            };
        }

        /// <summary>
        /// Each variable gets the number passed first to its constructor, or sits inside an array
        /// or group that has one. Its options fix the byte order, BCD reading and, where set, a
        /// scaling factor and name key; elements of an array or group follow the order of the Add
        /// calls.
        /// </summary>
        protected override void LoadMap()
        {
            //Текущее время
            R_DateTime = new SlaveVarDateTime(33, "Дата и время", "NN-hh-mm-ss-dd-MM-yy")
            {
                NameKey = VariableIdentification.VariableName.DATE_TIME,
                IsBCD = true
            };

            //Лимит мощности
            R_PowerLimit = new SlaveVarUInt16(34, InitOptions, "Лимит мощности", "кВт")
            {
                IsBCD = true
            };

            //Лимит энергии за месяц
            R_MonthlyEnergyLimit = new SlaveVarUInt16(35, InitOptions, "Лимит энергии за месяц", "кВт")
            {
                IsBCD = true
            };

            //флаг сезонного времени
            R_ReadingFlagSeasonalTime = new SlaveVarBool(36, null, "флаг сезонного времени", "");

            //Величина коррекции времени
            R_ValuesTimeCorrection = new SlaveVarByte(37, "Величина коррекции времени", "");

            //Текущая мощности в нагрузке
            R_CurrentPowerLoad = new SlaveVarUInt16(38, InitOptions, "Текущая мощности в нагрузке", "кВт")
            {
                IsBCD = true
            };

            //Идентификационные данные устройства
            R_DeviceIdentificationData = new SlaveVarArray(40, "Идентификационные данные устройства");
            // Two elements: the version number, tagged FIRMWARE_VERSION, then a UInt32 for the
            // firmware date, both in the InitOptions order.
            R_DeviceIdentificationData.Add(new SlaveVarExpMan(InitOptions, "Номер версии устройства")
            {
                NameKey = VariableIdentification.VariableName.FIRMWARE_VERSION
            });
            R_DeviceIdentificationData.Add(new SlaveVarUInt32(InitOptions, "Дата прошивки"));

            //Напряжение на литиевой батарее
            R_VoltageOnLithiumBattery = new SlaveVarFloat(41, InitOptions, "Напряжение на литиевой батарее", "В");

            //Индикация режима
            R_ModeIndication = new SlaveVarByte(42, "Индикация режима");
            // Under the BitMask accompaniment type the labels are keyed by bit index 0 to 7, one
            // per bit of the mode byte.
            VariableAccompaniment accompanimentModeIndication = R_ModeIndication.GetAccompaniment();
            accompanimentModeIndication.AccompanimentType = AccompanimentType.BitMask;
            accompanimentModeIndication.AddAccompaniment(0, "Разрешает индикацию 1 тарифа");
            accompanimentModeIndication.AddAccompaniment(1, "Разрешает индикацию 2 тарифа");
            accompanimentModeIndication.AddAccompaniment(2, "Разрешает индикацию 3 тарифа");
            accompanimentModeIndication.AddAccompaniment(3, "Разрешает индикацию 4 тарифа");
            accompanimentModeIndication.AddAccompaniment(4, "Разрешает индикацию суммы");
            accompanimentModeIndication.AddAccompaniment(5, "Разрешает индикацию мощности");
            accompanimentModeIndication.AddAccompaniment(6, "Разрешает индикацию времени");
            accompanimentModeIndication.AddAccompaniment(7, "Разрешает индикацию даты");

            //Время последнего отключения напряжения;
            R_TimeLastOffVoltage = new SlaveVarDateTime(43, "Время последнего отключения напряжения", "NN-hh-mm-ss-dd-MM-yy")
            {
                IsBCD = true
            };

            //Время последнего включения напряжения;
            R_TimeLastOnVoltage = new SlaveVarDateTime(44, "Время последнего включения напряжения", "NN-hh-mm-ss-dd-MM-yy")
            {
                IsBCD = true
            };

            //Функция выходного оптрона
            R_FunctionsOutputOptocoupler = new SlaveVarByte(45, "Функция выходного оптрона");
            // Under AbsoluteValue the labels are keyed by whole values 0 to 3, unlike the
            // bit-indexed mode labels; any other byte value has no label here.
            VariableAccompaniment accompanimentOutputOptocoupler = R_FunctionsOutputOptocoupler.GetAccompaniment();
            accompanimentOutputOptocoupler.AccompanimentType = AccompanimentType.AbsoluteValue;
            accompanimentOutputOptocoupler.AddAccompaniment(0, "Телеметрический выход 5000 имп/кВт.ч");
            accompanimentOutputOptocoupler.AddAccompaniment(1, "Телеметрический выход 10000 имп/кВт.ч");
            accompanimentOutputOptocoupler.AddAccompaniment(2, "Выход частоты встроенного кварца поделенной на 8");
            accompanimentOutputOptocoupler.AddAccompaniment(3, "Управление нагрузкой");

            //Количество действующих тарифов
            R_NumberOfCurrentTariffs = new SlaveVarByte(46, "Количество действующих тарифов");

            //Серийный номер устройства
            R_SerialNumberDevice = new SlaveVarUInt32(47, InitOptions, "Серийный номер устройства");

            //Таблицы праздничных дней
            R_TablesHolidays = new SlaveVarArray(48, "Таблицы праздничных дней");
            // Eight passes add a day byte then a month byte, giving 16 byte elements ordered day
            // 1, month 1, day 2, month 2 and so on up to month 8.
            for (int i = 0; i < 8; i++)
            {
                R_TablesHolidays.Add(new SlaveVarByte(string.Format("День {0}", i + 1)));
                R_TablesHolidays.Add(new SlaveVarByte(string.Format("Месяц {0}", i + 1)));
            }

            //Таблица переключений тарифных зон
            R_TariffZoneSwitchingTable = new SlaveVarArray(49, "Таблица переключений тарифных зон");
            // Sixteen passes add two byte elements each, giving 32 elements; every first element
            // carries the same hour label, and every second is labelled with the pass number plus
            // one.
            for (int i = 0; i < 16; i++)
            {
                R_TariffZoneSwitchingTable.Add(new SlaveVarByte("Часы временной точки смены тарифа"));
                R_TariffZoneSwitchingTable.Add(new SlaveVarByte(string.Format("Месяц {0}", i + 1)));
            }

            //Чтение месячных срезов 
            R_MonthlyReadingSlicing = new SlaveVarArray(50, "Чтение месячных срезов ");
            // Four BCD UInt32 elements, one for each active energy 1 to 4, all in the InitOptions
            // byte order and without scaling.
            R_MonthlyReadingSlicing.Add(new SlaveVarUInt32(InitOptions, "Активная энергия 1")
            {
                IsBCD = true
            });
            R_MonthlyReadingSlicing.Add(new SlaveVarUInt32(InitOptions, "Активная энергия 2")
            {
                IsBCD = true
            });
            R_MonthlyReadingSlicing.Add(new SlaveVarUInt32(InitOptions, "Активная энергия 3")
            {
                IsBCD = true
            });
            R_MonthlyReadingSlicing.Add(new SlaveVarUInt32(InitOptions, "Активная энергия 4")
            {
                IsBCD = true
            });

            //Получасовые мощности или суточные архивы
            R_ArchivePowerorDaily = new SlaveVarArray(55, "Получасовых мощностей или суточных архивов");
            // Four BCD UInt32 power elements carry identical labels and are told apart only by
            // position.
            R_ArchivePowerorDaily.Add(new SlaveVarUInt32(InitOptions, "Мощность")
            {
                IsBCD = true
            });
            R_ArchivePowerorDaily.Add(new SlaveVarUInt32(InitOptions, "Мощность")
            {
                IsBCD = true
            });
            R_ArchivePowerorDaily.Add(new SlaveVarUInt32(InitOptions, "Мощность")
            {
                IsBCD = true
            });
            R_ArchivePowerorDaily.Add(new SlaveVarUInt32(InitOptions, "Мощность")
            {
                IsBCD = true
            });
            // The closing date element uses the dd-MM-yy format and has neither init options nor
            // the BCD flag set here.
            R_ArchivePowerorDaily.Add(new SlaveVarDateTime("Дата", "dd-MM-yy"));

            //Архивные идентификатор данных получабовых архивов мощности    
            _activeDirectPowerArchiveAllTariffs = new SlaveVarInt16(InitOptionsArchive, "Активная прямая энергия", "кВт");
            // 0.2 is the coff value the handler below receives; NameKey and UnitKey tag the result
            // as active positive energy for a period, in kilowatts.
            _activeDirectPowerArchiveAllTariffs.MathСoefficient = 0.2;
            _activeDirectPowerArchiveAllTariffs.NameKey = VariableIdentification.VariableName.ACTIVE_POSITIVE_ENERGY_FOR_PERIOD;
            _activeDirectPowerArchiveAllTariffs.UnitKey = VariableIdentification.VariableUnit.KILOWATT;
            // Attached with +=, so it is combined with any delegate already set rather than
            // replacing it, whereas the tariff variables assign MathDiv directly.
            _activeDirectPowerArchiveAllTariffs.MathActionWithVariable += (value, coff) =>
            {
                // A null value gives 0 instead of an exception.
                if (value == null)
                {
                    return 0;
                }

                // The value goes through its string form so any boxed numeric type can be parsed
                // to double; double.TryParse with no culture argument uses the current culture.
                string strValue = value.ToString();

                // Text that does not parse also gives 0, so a real zero and a failed conversion
                // return the same result.
                if (!double.TryParse(strValue, out double doubleValue))
                {
                    return 0;
                }

                // The raw value is scaled by coff and doubled, so a raw 15 gives 0.2 * 15 / 0.5 = 6.
                return (coff * doubleValue) / 0.5;

            };
            // 0x37 equals the 55 given to R_ArchivePowerorDaily; the group holds only the
            // half-hour variable and is then registered with this device.
            G_GroupOfArchiveHalfAnHourValue = new GroupOfVariables(0x37, "");
            G_GroupOfArchiveHalfAnHourValue.Add(_activeDirectPowerArchiveAllTariffs);
            SlaveDeviceUtilites.AddGroupOfVariable(G_GroupOfArchiveHalfAnHourValue, this);

            //Cодержимое тарифных аккумуляторов активной энергии
            VariableInitOptions bc = VariableInitOptions.Create(ByteOrderType.BE_87654321);
            // Tariff 1 uses the local bc options, which name the same byte order as InitOptions,
            // while tariffs 2 to 4 use InitOptions itself; all four are BCD, use coefficient 100
            // with MathDiv and carry per-tariff name keys.
            R_ContentsTariffBatteriesEnergy = new SlaveVarArray(39, "Cодержимое тарифных аккумуляторов активной энергии");
            R_ContentsTariffBatteriesEnergy.Add(new SlaveVarUInt32(bc, "Активная прямая мощность Тариф: 1", "кВт*ч")
            {
                NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_1,
                UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR,
                MathСoefficient = 100,
                MathActionWithVariable = VariableMathAction.MathDiv,
                IsBCD = true
            });
            // Same settings as tariff 1 except for the init options instance and the tariff 2 name
            // key.
            R_ContentsTariffBatteriesEnergy.Add(new SlaveVarUInt32(InitOptions, "Активная прямая мощность Тариф: 2", "кВт*ч")
            {
                NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_2,
                UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR,
                MathСoefficient = 100,
                MathActionWithVariable = VariableMathAction.MathDiv,
                IsBCD = true
            });
            R_ContentsTariffBatteriesEnergy.Add(new SlaveVarUInt32(InitOptions, "Активная прямая мощность Тариф: 3", "кВт*ч")
            {
                NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_3,
                UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR,
                MathСoefficient = 100,
                MathActionWithVariable = VariableMathAction.MathDiv,
                IsBCD = true
            });
            R_ContentsTariffBatteriesEnergy.Add(new SlaveVarUInt32(InitOptions, "Активная прямая мощность Тариф: 4", "кВт*ч")
            {
                NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_4,
                UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR,
                MathСoefficient = 100,
                MathActionWithVariable = VariableMathAction.MathDiv,
                IsBCD = true
            });              

            //Инстантные показания
            R_InstantReadings = new SlaveVarArray(0x63, "Чтение значений U, I, P");

            // Voltage is a BCD UInt16 with coefficient 10 and MathDiv, tagged VOLTAGE_PHASE_1; the
            // current below differs only in coefficient 100 and its ampere keys.
            R_InstantReadings.Add(new SlaveVarUInt16(InitOptions, "Значение напряжения", "В")
            {
                NameKey = VariableIdentification.VariableName.VOLTAGE_PHASE_1,
                UnitKey = VariableIdentification.VariableUnit.VOLTAGE,
                MathСoefficient = 10,
                MathActionWithVariable = VariableMathAction.MathDiv,
                IsBCD = true
            });

            R_InstantReadings.Add(new SlaveVarUInt16(InitOptions, "Значение тока", "A")
            {
                NameKey = VariableIdentification.VariableName.AMPERE_PHASE_1,
                UnitKey = VariableIdentification.VariableUnit.AMPERE,
                MathСoefficient = 100,
                MathActionWithVariable = VariableMathAction.MathDiv,
                IsBCD = true
            });

            // A three-byte BCD value in the NewInitOptions order, with no name key, unit key or
            // scaling, so it is reported as read.
            R_InstantReadings.Add(new SlaveVarUInt24(NewInitOptions, "Значение мощности")
            {
                IsBCD = true
            });

            // The instant readings and tariff accumulators go into one
            // MainGroupsOfVariables.CurrentValue group, which is passed with this device to
            // AddGroupOfVariable.
            SlaveDeviceUtilites.AddGroupOfVariable(new GroupOfVariables(MainGroupsOfVariables.CurrentValue)
            {
                R_InstantReadings,
                R_ContentsTariffBatteriesEnergy
            }, this);

            // The four archive tariff variables repeat the accumulator settings: same name keys,
            // kilowatt-hour unit, coefficient 100 with MathDiv and BCD, all in the InitOptions
            // order.
            _activArchiveDirectTariff_1 = new SlaveVarUInt32(InitOptions, "Активная прямая энергия Тариф: 1", "кВт*ч");
            _activArchiveDirectTariff_1.NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_1;
            _activArchiveDirectTariff_1.UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR;
            _activArchiveDirectTariff_1.MathСoefficient = 100;
            _activArchiveDirectTariff_1.MathActionWithVariable = VariableMathAction.MathDiv;
            _activArchiveDirectTariff_1.IsBCD = true;
            _activArchiveDirectTariff_2 = new SlaveVarUInt32(InitOptions, "Активная прямая энергия Тариф: 2", "кВт*ч");
            _activArchiveDirectTariff_2.NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_2;
            _activArchiveDirectTariff_2.UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR;
            _activArchiveDirectTariff_2.MathСoefficient = 100;
            _activArchiveDirectTariff_2.MathActionWithVariable = VariableMathAction.MathDiv;
            _activArchiveDirectTariff_2.IsBCD = true;
            _activArchiveDirectTariff_3 = new SlaveVarUInt32(InitOptions, "Активная прямая энергия Тариф: 3", "кВт*ч");
            _activArchiveDirectTariff_3.NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_3;
            _activArchiveDirectTariff_3.UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR;
            _activArchiveDirectTariff_3.MathСoefficient = 100;
            _activArchiveDirectTariff_3.MathActionWithVariable = VariableMathAction.MathDiv;
            _activArchiveDirectTariff_3.IsBCD = true;
            _activArchiveDirectTariff_4 = new SlaveVarUInt32(InitOptions, "Активная прямая энергия Тариф: 4", "кВт*ч");
            _activArchiveDirectTariff_4.NameKey = VariableIdentification.VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_4;
            _activArchiveDirectTariff_4.UnitKey = VariableIdentification.VariableUnit.KILOWATT_HOUR;
            _activArchiveDirectTariff_4.MathСoefficient = 100;
            _activArchiveDirectTariff_4.MathActionWithVariable = VariableMathAction.MathDiv;
            _activArchiveDirectTariff_4.IsBCD = true;
            // Uses 0x37 like the half-hour group; the tariffs are added in order 1 to 4, which
            // fixes their order inside the group.
            G_GroupOfArchiveValue = new GroupOfVariables(0x37, "Архивные данные активной энергии по тарифам");
            G_GroupOfArchiveValue.Add(_activArchiveDirectTariff_1);
            G_GroupOfArchiveValue.Add(_activArchiveDirectTariff_2);
            G_GroupOfArchiveValue.Add(_activArchiveDirectTariff_3);
            G_GroupOfArchiveValue.Add(_activArchiveDirectTariff_4);
      
        }

        /// <summary>
        /// Returns a new protocol instance on each call, so callers never share one.
        /// </summary>
        public override AProtocol GetDefaultProtocol()
        {
            return new MercuryOnePhaseProtocol();
        }

        /// <summary>
        /// Each call builds new serial-port settings: 9600, Parity.None, StopBits.One and a last
        /// argument of 8.
        /// </summary>
        public override LinkChannelSettingsA GetDefaultChannelSettings()
        {
            return new LinkChannelSettingsSerialPort(9600, Parity.None, StopBits.One, 8);
        }

        /// <summary>
        /// NUMBER_ARCHIVE_1 gives the power archive task and NUMBER_ARCHIVE_2 the energy archive
        /// task. Each branch runs only when the power archive task's IsTaskSupported accepts this
        /// device and the model; the optional taskProgress is passed on unchanged.
        /// </summary>
        internal override HighPriorityTask GetReadArchive(ArchiveArgForTask archiveModel, TaskProgress taskProgress = null)
        {
            if (archiveModel.ArchiveNumber == NumberOfArchiveTasks.NUMBER_ARCHIVE_1 && MercuryOnePhasePowerArchiveTask.IsTaskSupported(this, archiveModel))
            {
                return new MercuryOnePhasePowerArchiveTask(this, archiveModel, taskProgress);
            }
            else if (archiveModel.ArchiveNumber == NumberOfArchiveTasks.NUMBER_ARCHIVE_2 && MercuryOnePhasePowerArchiveTask.IsTaskSupported(this, archiveModel))
            {
                return new MercuryOnePhaseEnergyArchiveTask(this, archiveModel, taskProgress);
            }
            // Reached for any other archive number or when IsTaskSupported rejects the model, so
            // callers must handle a null task.
            return null;
        }
    }
}

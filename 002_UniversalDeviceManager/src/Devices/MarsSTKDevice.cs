/*
 * Defines the MARS NEO flowmeter: its serial connection defaults, its register map and how that
 * map changes with firmware version. The constructor taking a port sets up a serial link with the
 * NEO protocol and default IO timings. LoadMap creates identification, clock and error variables,
 * archive variables read with code 6 and grouped into an archive group, run-time counters in a
 * current-values group, and a separate temperature group read with code 1. LoadMap(version) then
 * removes or adds archive variables depending on whether the firmware is below 2.14, and
 * GetReadArchive supplies the task for archive 1.
 */
using System;
using System.IO.Ports;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Devices
{
    /// <summary>
    /// МАРС-NEO устройство расходомер 
    /// </summary>
    [Serializable]
    public class MarsSTKDevice : SlaveDevice
    {
        /// <inheritdoc />
        public MarsSTKDevice()
        {

        }

        /// <inheritdoc />
        public MarsSTKDevice(string comPort, int supportedBaudrates)
        {
            // The serial number starts as an empty string rather than null.
            SerialNumber = string.Empty;
            // The link uses the caller's port and baud rate with no parity, one stop bit and 8
            // data bits, the same framing that GetDefaultChannelSettings returns with a fixed 9600
            // baud.
            ConnectionInfo = new SlaveDeviceConnectionInfo
            {
                LinkChannelSettings = new LinkChannelSettingsSerialPort(comPort, supportedBaudrates, Parity.None, StopBits.One, 8),
                ProtocolData = new ZendadexNEOProtocol()
            };
            // Default timings are used; nothing in this class tunes them for the device.
            IOTimings = new SlaveIOTimings();
        }

        /// <summary>
        /// Температура устройства [FLOAT]
        /// </summary>
        public SlaveVarFloat R_Temperature;

        /// <summary>
        /// Набор переменных для автообновления текущих значений
        /// </summary>
        public AutoUpdatingGroup AutoUpdatingCurrentValues;

        /// <summary>
        /// Версия ПО [UINT]
        /// </summary>
        public SlaveVarUInt32 R_VersionOS;

        /// <summary>
        /// Дата и время устройства [DATETIME]
        /// </summary>
        public SlaveVarDateTime R_DateTime;

        /// <summary>
        /// Регистр текущих ошибок [UINT]
        /// </summary>
        public SlaveVarUInt32 R_ErrorsFlag;

        /// <summary>
        /// NP количество сбросов [UINT]
        /// </summary>
        public SlaveVarUInt32 R_NumberOfFaults;

        /// <summary>
        /// T1 наработка без ошибок [UINT]
        /// </summary>
        public SlaveVarUInt32 R_TimeWithoutErrors;

        /// <summary>
        /// T2 наработка с ошибками [UINT]
        /// </summary>
        public SlaveVarUInt32 R_ErrorHandlingTime;

        /// <summary>
        /// Объем теплоносителя [FLOAT]
        /// </summary>
        public SlaveVarFloat R_VolumeOfFluid;

        /// <summary>
        /// Энергия [FLOAT]
        /// </summary>
        public SlaveVarFloat R_Energy;

        /// <summary>
        /// Температура подачи [FLOAT]
        /// </summary>
        public SlaveVarFloat R_FlowTemperature;

        /// <summary>
        /// Температура обратки [FLOAT]
        /// </summary>
        public SlaveVarFloat R_ReturnTemperature;

        /// <summary>
        /// Импульсный вход 1 [FLOAT]
        /// </summary>
        public SlaveVarFloat R_PulseInput1;

        /// <summary>
        /// Импульсный вход 2 [FLOAT]
        /// </summary>
        public SlaveVarFloat R_PulseInput2;

        /// <summary>
        /// Температура устройства [FLOAT]
        /// </summary>
        public SlaveVarFloat R_DeviceTemperature;

        /// <summary>
        /// Сбросы/ ошибки [UINT]
        /// </summary>
        public SlaveVarUInt32 R_FaultsErrors;

        /// <summary>
        /// Объем воды ниже T Порог [FLOAT]
        /// </summary>
        public SlaveVarFloat R_WaterVolumeBelow_T_Hreshold;

        /// <summary>
        /// Объем воды ниже или равно T Порог [FLOAT]
        /// </summary>
        public SlaveVarFloat R_WaterVolumeBelowEqualTo_T_Hreshold;

        /// <summary>
        /// Объем воды больше V Qmax [FLOAT]
        /// </summary>
        public SlaveVarFloat VolumeWaterMoreV_Qmax;

        /// <summary>
        /// Настройки инициализации переменных устройства
        /// </summary>
        public readonly VariableInitOptions InitOptions = VariableInitOptions.Create(ByteOrderType.LE_12345678);

        protected override void LoadMap()
        {
            // Every numeric variable below uses InitOptions with little-endian order; as a field
            // initializer it is assigned before any base constructor runs, so it is already set
            // whenever LoadMap is called.
            R_VersionOS = new SlaveVarUInt32(5, InitOptions, "Версия ПО") { NameKey = VariableIdentification.VariableName.FIRMWARE_VERSION, FunctionCodeRead = 10 };

            // This device temperature is read with code 1 and is not placed in any group here,
            // unlike the archive device temperature at 0x00000800.
            R_Temperature = new SlaveVarFloat(0x00000080, InitOptions, "Температура устройства", "ºC") { NameKey = VariableIdentification.VariableName.TEMPERATURE_DEVICE, UnitKey = VariableIdentification.VariableUnit.DEGREE_CELSIUS, FunctionCodeRead = 1 };
            // The date and time uses its own LE_543210 layout instead of InitOptions, with read
            // code 4 and write code 5, the only pair here other than 10 and 11.
            R_DateTime = new SlaveVarDateTime(44, "Дата время", null, SlaveVarDateTime.ValueTypes.LE_543210) { NameKey = VariableIdentification.VariableName.DATE_TIME, FunctionCodeRead = 4, FunctionCodeWrite = 5};
            R_ErrorsFlag = new SlaveVarUInt32(6, InitOptions, "Слово текущих ошибок") { NameKey = VariableIdentification.VariableName.WORD_OF_CURRENT_ERRORS, FunctionCodeRead = 10};
            // The reset count at register 7 can also be written with code 11, while the error word
            // at register 6 is read-only.
            R_NumberOfFaults = new SlaveVarUInt32(7, InitOptions, "Количество сбросов") { NameKey = VariableIdentification.VariableName.NUMBER_OF_RESETS, FunctionCodeRead = 10, FunctionCodeWrite = 11 };


            // Each archive address is a distinct power of two (0x04, 0x08, 0x40, 0x80 and on up to
            // 0x8000), so no two code 6 variables share an address.
            R_VolumeOfFluid = new SlaveVarFloat(0x00000080, InitOptions, "Объем теплоносителя", "м3") { NameKey = VariableIdentification.VariableName.COOLANT_VALUE, UnitKey = VariableIdentification.VariableUnit.CUBIC_METER, FunctionCodeRead = 6 };
            R_Energy = new SlaveVarFloat(0x00000040, InitOptions, "Энергия", "Гкал") { NameKey = VariableIdentification.VariableName.ENERGY, UnitKey = VariableIdentification.VariableUnit.GCAL, FunctionCodeRead = 6 };
            R_FlowTemperature = new SlaveVarFloat(0x00000004, InitOptions, "Температура подачи", "ºС") { NameKey = VariableIdentification.VariableName.FLOW_TEMPERATURE, UnitKey = VariableIdentification.VariableUnit.DEGREE_CELSIUS, FunctionCodeRead = 6 };
            R_ReturnTemperature = new SlaveVarFloat(0x00000008, InitOptions, "Температура обратки", "ºС") { NameKey = VariableIdentification.VariableName.REVERSE_TEMPERATURE, UnitKey = VariableIdentification.VariableUnit.DEGREE_CELSIUS, FunctionCodeRead = 6 };


            // The archive device temperature is a separate variable from R_Temperature: address
            // 0x00000800 with code 6 versus 0x00000080 with code 1.
            R_DeviceTemperature = new SlaveVarFloat(0x00000800, InitOptions, "Температура устройства", "ºС") { NameKey = VariableIdentification.VariableName.TEMPERATURE_DEVICE, UnitKey = VariableIdentification.VariableUnit.DEGREE_CELSIUS, FunctionCodeRead = 6 };
            // This is the variable that LoadMap(version) removes for firmware below 2.14.
            R_FaultsErrors = new SlaveVarUInt32(0x00001000, InitOptions, "Сбросы / ошибки") { NameKey = VariableIdentification.VariableName.RESETS_ERRORS, FunctionCodeRead = 6 };

            R_WaterVolumeBelow_T_Hreshold = new SlaveVarFloat(0x00002000, InitOptions, "Объем воды ниже T порог", "м3") { NameKey = VariableIdentification.VariableName.WATER_VOLUME_BELOW_T_THRESHOLD, UnitKey = VariableIdentification.VariableUnit.CUBIC_METER, FunctionCodeRead = 6 };
            R_WaterVolumeBelowEqualTo_T_Hreshold = new SlaveVarFloat(0x00004000, InitOptions, "Объем воды ниже или равно T порог", "м3") { NameKey = VariableIdentification.VariableName.NONE, UnitKey = VariableIdentification.VariableUnit.CUBIC_METER, FunctionCodeRead = 6 };
            VolumeWaterMoreV_Qmax = new SlaveVarFloat(0x00008000, InitOptions, "Обьем воды больше > V Qmax", "м3") { NameKey = VariableIdentification.VariableName.WATER_VOLUME_QMAX, UnitKey = VariableIdentification.VariableUnit.CUBIC_METER, FunctionCodeRead = 6 };

            // Only six archive variables go into this group; the three water-volume variables
            // above are created but stay outside any group here, and the pulse inputs are added
            // later by LoadMap(version).
            var groupArchive = new GroupOfVariables(MainGroupsOfVariables.ArchiveValue) { FunctionCodeRead = 0x06 };
            groupArchive.Add(R_VolumeOfFluid);
            groupArchive.Add(R_Energy);
            groupArchive.Add(R_FlowTemperature);
            groupArchive.Add(R_ReturnTemperature);
            groupArchive.Add(R_DeviceTemperature);
            groupArchive.Add(R_FaultsErrors);
            // The group is created with the same MainGroupsOfVariables.ArchiveValue identifier
            // that AddVariableOfGroup later receives for the pulse inputs.
            SlaveDeviceUtilites.AddGroupOfVariable(groupArchive, this);

            // This group sets no FunctionCodeRead of its own; its two counters each carry read
            // code 10.
            var groupCurrentValues = new GroupOfVariables(MainGroupsOfVariables.CurrentValue);
            R_TimeWithoutErrors = new SlaveVarUInt32(24, InitOptions, "Время работы без ошибок", "Час.") { NameKey = VariableIdentification.VariableName.WORK_TIME_WITHOUT_ERRORS, UnitKey = VariableIdentification.VariableUnit.HOUR, FunctionCodeRead = 10 };
            groupCurrentValues.Add(R_TimeWithoutErrors);
            // The counters at registers 24 and 25 are both hour counts, one for time without
            // errors and one for time with errors.
            R_ErrorHandlingTime = new SlaveVarUInt32(25, InitOptions, "Время работы с ошибками", "Час.") { NameKey = VariableIdentification.VariableName.WORK_TIME_WITH_ERRORS, UnitKey = VariableIdentification.VariableUnit.HOUR, FunctionCodeRead = 10};
            groupCurrentValues.Add(R_ErrorHandlingTime);
            SlaveDeviceUtilites.AddGroupOfVariable(groupCurrentValues, this);

            // These two temperatures reuse the archive addresses 0x04 and 0x08 but with read code
            // 1, and because they are not stored in fields they are reachable only through this
            // group.
            var groupTemp = new GroupOfVariables("Группа температур устройства")
            {
                new SlaveVarFloat(0x00000004, InitOptions, "Температура подачи", "ºC") {NameKey = VariableIdentification.VariableName.FLOW_TEMPERATURE, UnitKey = VariableIdentification.VariableUnit.DEGREE_CELSIUS, FunctionCodeRead = 1},
                new SlaveVarFloat(0x00000008, InitOptions, "Температура обратки", "ºC") {NameKey = VariableIdentification.VariableName.REVERSE_TEMPERATURE, UnitKey = VariableIdentification.VariableUnit.DEGREE_CELSIUS, FunctionCodeRead = 1}
            };
            SlaveDeviceUtilites.AddGroupOfVariable(groupTemp, this);
        }

        /// <summary>
        /// Устанавливает в зависимости от версии наборы переменных для корректного обмена 
        /// </summary>
        /// <param name="version">Версия ПО устройства</param>
        public override void LoadMap(FirmwareVersion version)
        {
            // Example: version 2.13 removes the resets/errors variable and both pulse inputs,
            // while 2.14 or later creates each missing pulse input.
            if (version < FirmwareVersion.Version(2.14))
            {
                //Группа текущих ошибок 
                if (!Equals(R_FaultsErrors, null))
                {
                    if (SlaveDeviceUtilites.RemoveVariableFromGroup(R_FaultsErrors, this))
                    {
                        // Clearing the field only after a successful removal lets a second call
                        // skip this step, and leaves the field set if removal fails.
                        R_FaultsErrors = null;
                    }
                }

                   //Дополнительные входы 1
                   if (!Equals(R_PulseInput1, null))
                {
                    // LoadMap does not create the pulse inputs, so unless an earlier call with
                    // 2.14 or later did, these checks find null and skip removal.
                    if (SlaveDeviceUtilites.RemoveVariableFromGroup(R_PulseInput1, this))
                    {
                        R_PulseInput1 = null;
                    }
                }
                //Дополнительные входы 2
                if (!Equals(R_PulseInput2, null))
                {
                    if (SlaveDeviceUtilites.RemoveVariableFromGroup(R_PulseInput2, this))
                    {
                        R_PulseInput2 = null;
                    }
                }
            }
            // The pulse inputs are created only when missing, so a repeated call with a newer
            // version does not add duplicates.
            if (version >= FirmwareVersion.Version(2.14))
            {
                //Дополнительные входы 1
                if (Equals(R_PulseInput1, null))
                {
                    // Pulse input 1 takes archive address 0x00000200 with read code 6 and the
                    // channel 1 consumption volume name key.
                    R_PulseInput1 = new SlaveVarFloat(0x00000200, InitOptions, "Импульсный вход 1", "м3")
                    {
                        NameKey = VariableIdentification.VariableName.VOLUME_OF_CONSUMPTION_CHANNEL_1,
                        UnitKey = VariableIdentification.VariableUnit.CUBIC_METER,
                        FunctionCodeRead = 6
                    };
                    SlaveDeviceUtilites.AddVariableOfGroup(R_PulseInput1, MainGroupsOfVariables.ArchiveValue, this);
                }

                //Дополнительные входы 2
                if (Equals(R_PulseInput2, null))
                {
                    // Pulse input 2 takes 0x00000400, the next power of two after input 1.
                    R_PulseInput2 = new SlaveVarFloat(0x00000400, InitOptions, "Импульсный вход 2", "м3")
                    {
                        NameKey = VariableIdentification.VariableName.VOLUME_OF_CONSUMPTION_CHANNEL_2,
                        UnitKey = VariableIdentification.VariableUnit.CUBIC_METER,
                        FunctionCodeRead = 6
                    };
                    SlaveDeviceUtilites.AddVariableOfGroup(R_PulseInput2, MainGroupsOfVariables.ArchiveValue, this);
                }
            }
        }

        /// <inheritdoc />
        public override AProtocol GetDefaultProtocol()
        {
            // This is the same protocol that the port constructor puts into the connection info.
            return new ZendadexNEOProtocol();
        }

        /// <inheritdoc />
        public override LinkChannelSettingsA GetDefaultChannelSettings()
        {
            // No port is given here, only 9600 baud with 8 data bits, no parity and one stop bit.
            return new LinkChannelSettingsSerialPort(9600, Parity.None, StopBits.One, 8);
        }

        /// <inheritdoc />
        internal override HighPriorityTask GetReadArchive(ArchiveArgForTask archiveModel, TaskProgress taskProgress = null)
        {
            // Only NUMBER_ARCHIVE_1 maps to a ZendadexReadArchiveTask; every other archive number
            // yields null.
            switch (archiveModel.ArchiveNumber)
            {
                case NumberOfArchiveTasks.NUMBER_ARCHIVE_1:
                    return new ZendadexReadArchiveTask(this, archiveModel, taskProgress);
                default:
                    return null;
            }
        }
    }
}

/*
 * Describes a meter as a map of slave variables and supplies the default protocol, serial link and
 * archive task used to talk to it. LoadMap runs the base map first, then creates an object for
 * each public field it assigns. Each object carries a number, a display name, an optional unit,
 * identification keys and the function codes used to read it and, where one is set, to write it.
 * Three read codes appear. Codes 1 and 6 use power-of-two numbers and never set a write code. Code
 * 10 covers the consecutive configuration, journal and radio registers, and code 11 is their write
 * code. The fields keep their default values until LoadMap assigns them, so any code that touches
 * them needs the map loaded first.
 */
using System;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.IO;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Devices
{
    /// <summary>
    /// Each public field holds one value of the meter, and its SlaveVar type sets the C# type of
    /// that value: float, signed or unsigned 32-bit, unsigned 64-bit, bool, date-time or string.
    /// The field names are what the rest of the program uses to reach a specific value, so renaming
    /// one affects every caller that reads or writes it.
    /// </summary>
    [Serializable]
    public class MarsSTKNeoBaseDevice : BasicDevice
    {
        #region Поля

        /// <summary>
        /// Суммарный объем
        /// </summary>
        public SlaveVarFloat R_TotalVolume;

        /// <summary>
        /// Имп. вход 1
        /// </summary>
        public SlaveVarFloat R_PulseOutput1;

        /// <summary>
        /// Имп. вход 2
        /// </summary>
        public SlaveVarFloat R_PulseOutput2;

        /// <summary>
        /// Объем воды > V qmax
        /// </summary>
        public SlaveVarFloat R_WaterVolume;

        /// <summary>
        /// Слово текущих ошибок
        /// </summary>
        public SlaveVarUInt32 R_WordCurrentMistakes;

        /// <summary>
        /// Количество сбросов
        /// </summary>
        public SlaveVarUInt32 R_NumberOfDischarges;

        /// <summary>
        /// Место установки
        /// </summary>
        public SlaveVarBool R_InstallationLocation;

        /// <summary>
        /// Коэффициент проточки
        /// </summary>
        public SlaveVarFloat R_GrooveRatio;

        /// <summary>
        /// Общее время работы в часах
        /// </summary>
        public SlaveVarUInt32 R_TotalHours;

        /// <summary>
        /// Время работы с ошибками в часах
        /// </summary>
        public SlaveVarUInt32 R_ClockErrors;

        /// <summary>
        /// Скорость оптического интерфейса
        /// </summary>
        public SlaveVarUInt32 R_OpticalInterfaceSpeed;

        /// <summary>
        /// Режим автоопределения трубопровода
        /// </summary>
        public SlaveVarBool R_PipelineAutoDetectionMode;

        /// <summary>
        /// Серийный номер МК
        /// </summary>
        public SlaveVarUInt64 R_MKSerialNumber;

        /// <summary>
        /// Тип интерфейсной платы
        /// </summary>
        public SlaveVarUInt32 R_TypeInterfaceBoard;

        /// <summary>
        /// NFC
        /// </summary>
        public SlaveVarUInt32 R_NFC;

        /// <summary>
        /// Временная зона
        /// </summary>
        public SlaveVarInt32 R_TimeZone;

        /// <summary>
        /// Единицы измерения энергии
        /// </summary>
        public SlaveVarUInt32 R_EnergyUnits;

        /// <summary>
        /// Тип экрана
        /// </summary>
        public SlaveVarUInt32 R_ScreenType;

        /// <summary>
        /// Минимальная ΔT
        /// </summary>
        public SlaveVarUInt32 R_MinimumΔT;

        /// <summary>
        /// T мин горячей воды
        /// </summary>
        public SlaveVarUInt32 R_CarawayHotWater;

        /// <summary>
        /// Dy
        /// </summary>
        public SlaveVarUInt32 R_Du;

        /// <summary>
        /// Qn
        /// </summary>
        public SlaveVarUInt32 R_Qn;

        /// <summary>
        /// Year of issue is register 74, read with code 10 and written with code 11. It is kept as
        /// a plain unsigned 32-bit number, not as a date.
        /// </summary>
        public SlaveVarUInt32 R_YearOfIssue;

        /// <summary>
        /// Verification date is register 75. It is the only field here built from a format string
        /// and a value type instead of InitOptions and a unit.
        /// </summary>
        public SlaveVarDateTime R_VerificationDate;

        /// <summary>
        /// Тип датчика оборотов крыльчатки
        /// </summary>
        public SlaveVarUInt32 R_ImpellerSpeedSensorType;

        /// <summary>
        /// Гистерезис крыльчатки
        /// </summary>
        public SlaveVarUInt32 R_ImpellerHysteresis;

        /// <summary>
        /// Коррекция времени
        /// </summary>
        public SlaveVarInt32 R_TimeCorrection;

        /// <summary>
        /// Размер метрологического журнала
        /// </summary>
        public SlaveVarUInt32 R_SizeMetrologicalJournal;

        /// <summary>
        /// Размер системного журнала
        /// </summary>
        public SlaveVarUInt32 R_SyslogSize;

        /// <summary>
        /// Размер общего журнала
        /// </summary>
        public SlaveVarUInt32 R_GeneralJournalSize;

        /// <summary>
        /// Индекс последней записи метрологического журнала
        /// </summary>
        public SlaveVarUInt32 R_IndexLastRecordMetrologicalJournal;

        /// <summary>
        /// Индекс последней записи системного журнала
        /// </summary>
        public SlaveVarUInt32 R_IndexLastSyslogEntry;

        /// <summary>
        /// Индекс последней записи общего журнала
        /// </summary>
        public SlaveVarUInt32 R_IndexLastGeneralJournalEntry;

        /// <summary>
        /// Q переходный
        /// </summary>
        public SlaveVarFloat R_QTransition;

        /// <summary>
        /// К линеаризации [0]
        /// </summary>
        public SlaveVarFloat R_ToLinearization0;

        /// <summary>
        /// К линеаризации [1]
        /// </summary>
        public SlaveVarFloat R_ToLinearization1;

        /// <summary>
        /// К линеаризации [2]
        /// </summary>
        public SlaveVarFloat R_ToLinearization2;

        /// <summary>
        /// К линеаризации [3]
        /// </summary>
        public SlaveVarFloat R_ToLinearization3;

        /// <summary>
        /// К линеаризации [4]
        /// </summary>
        public SlaveVarFloat R_ToLinearization4;

        /// <summary>
        /// К линеаризации [5]
        /// </summary>
        public SlaveVarFloat R_ToLinearization5;

        /// <summary>
        /// К линеаризации [6]
        /// </summary>
        public SlaveVarFloat R_ToLinearization6;

        /// <summary>
        /// Командный регистр
        /// </summary>
        public SlaveVarUInt32 R_TeamRegister;

        /// <summary>
        /// Версия ПО радиомодуля
        /// </summary>
        public SlaveVarUInt32 R_RadioSoftVersion;

        /// <summary>
        /// Режим
        /// </summary>
        public SlaveVarUInt32 R_RadioMode;

        /// <summary>
        /// Сила сигнала
        /// </summary>
        public SlaveVarUInt32 R_SignalStrength;

        public SlaveVarString R_PasswordUpdatingModuleSoft;

        /// <summary>
        /// Тест модуля
        /// </summary>
        public SlaveVarUInt32 R_RadioModuleTest;

        /// <summary>
        /// ADR (автоскорость)
        /// </summary>
        public SlaveVarUInt32 R_ADRAutoSpeed;

        /// <summary>
        /// Подтверждение пакетов
        /// </summary>
        public SlaveVarUInt32 R_PacketConfirmation;

        /// <summary>
        /// RX1 Delay
        /// </summary>
        public SlaveVarUInt32 R_RX1Delay;

        /// <summary>
        /// Join Delay
        /// </summary>
        public SlaveVarUInt32 R_JoinDelay;

        /// <summary>
        /// Количество повторов пакета
        /// </summary>
        public SlaveVarUInt32 R_NumberPacketRetries;

        /// <summary>
        /// Тип активации
        /// </summary>
        public SlaveVarUInt32 R_ActivationType;

        /// <summary>
        /// DevAddr
        /// </summary>
        public SlaveVarUInt32 R_DevAddr;

        /// <summary>
        /// devEUI
        /// </summary>
        public SlaveVarUInt32 R_devEUI;

        /// <summary>
        /// AppEUI
        /// </summary>
        public SlaveVarUInt32 R_AppEUI;

        /// <summary>
        /// Частота RX2
        /// </summary>
        public SlaveVarUInt64 R_RadionFrequencyRX2;

        /// <summary>
        /// Частоты
        /// </summary>
        public SlaveVarUInt64[] R_RadionFrequency;

        /// <summary>
        /// Скорость RS485
        /// </summary>
        public SlaveVarUInt32 R_RS485Speed;

        /// <summary>
        /// These are pulse input prices, the pulse output price and duration, the input and output
        /// configuration and the pulse output check. All of them sit among the code 10 and 11
        /// registers, numbered 32 to 77.
        /// </summary>
        public SlaveVarFloat R_PulseIn1;
        public SlaveVarFloat R_PulseIn2;
        public SlaveVarFloat R_PulseOutputPrice;
        public SlaveVarFloat R_OutputPulseDuration;
        public SlaveVarUInt32 R_InputConfiguration;
        public SlaveVarUInt32 R_OutputConfiguration;
        public SlaveVarUInt32 R_PulseOutputCheck;

        /// <summary>
        /// These values are read with function code 6: two temperatures, energy, two pulse input
        /// volumes and three water volumes tied to a threshold. All of them use power-of-two
        /// numbers from 4 to 32768.
        /// </summary>
        public SlaveVarFloat R_FlowTemperature;
        public SlaveVarFloat R_ReturnTemperature;
        public SlaveVarFloat R_Energy;
        public SlaveVarFloat R_PulseInput1;
        public SlaveVarFloat R_PulseInput2;
        public SlaveVarFloat R_WaterVolumeBelow_T_Hreshold;
        public SlaveVarFloat R_WaterVolumeBelowEqualTo_T_Hreshold;
        /// <summary>
        /// This field has no R_ prefix, unlike its neighbours, so look for it by this exact name.
        /// </summary>
        public SlaveVarFloat VolumeWaterMoreV_Qmax;            

        #endregion

        #region Базовый класс

        /// <summary>
        /// Builds the variable map by creating a new object for each field it assigns, so calling
        /// it again replaces the objects those fields held. A variable with only FunctionCodeRead
        /// set has no write code. Three variables set only FunctionCodeWrite: time correction,
        /// radio module test and pulse output check. Most set both codes.
        /// </summary>
        protected override void LoadMap()
        {
            // The base map is loaded before any field here is assigned. Whatever the base part
            // sets up therefore already exists when the objects below are built, and the fields
            // below come after it in the overall map.
            base.LoadMap();

            // Read code 1 uses numbers that are powers of two: 128 here, then 512, 1024 and
            // 262144. This differs from the consecutive register numbers used with code 10.
            R_TotalVolume = new SlaveVarFloat(128, InitOptions, "Суммарный объем", "м3")
            {
                NameKey = VariableIdentification.VariableName.WATER_VALUE,
                UnitKey = VariableIdentification.VariableUnit.CUBIC_METER,
                FunctionCodeRead = 1,
            };

            // R_PulseInput1 reuses number 512 and key VOLUME_OF_CONSUMPTION_CHANNEL_1 under read
            // code 6, and R_PulseInput2 does the same with 1024. Each pair therefore shares a
            // number and a key and differs only in read code and display name.
            R_PulseOutput1 = new SlaveVarFloat(512, InitOptions, "Имп. вход 1", "м3")
            {
                NameKey = VariableIdentification.VariableName.VOLUME_OF_CONSUMPTION_CHANNEL_1,
                UnitKey = VariableIdentification.VariableUnit.CUBIC_METER,
                FunctionCodeRead = 1,
            };

            R_PulseOutput2 = new SlaveVarFloat(1024, InitOptions, "Имп. вход 2", "м3")
            {
                NameKey = VariableIdentification.VariableName.VOLUME_OF_CONSUMPTION_CHANNEL_2,
                UnitKey = VariableIdentification.VariableUnit.CUBIC_METER,
                FunctionCodeRead = 1,
            };

            // 262144 is 2 to the 18th power, the largest number in this map. The similar
            // VolumeWaterMoreV_Qmax uses 32768 under code 6 with NameKey NONE instead of
            // WATER_VOLUME_QMAX.
            R_WaterVolume = new SlaveVarFloat(262144, InitOptions, "Объем воды > V qmax", "м3")
            {
                NameKey = VariableIdentification.VariableName.WATER_VOLUME_QMAX,
                UnitKey = VariableIdentification.VariableUnit.CUBIC_METER,
                FunctionCodeRead = 1,
            };

            // From this variable on, code 10 reads and code 11 writes. This error word, the serial
            // number, the board type, NFC, and the journal sizes and indexes set no write code.
            R_WordCurrentMistakes = new SlaveVarUInt32(6, InitOptions, "Слово текущих ошибок", null)
            {
                NameKey = VariableIdentification.VariableName.WORD_OF_CURRENT_ERRORS,
                FunctionCodeRead = 10,
            };

            R_NumberOfDischarges = new SlaveVarUInt32(7, InitOptions, "Количество сбросов", null)
            {
                NameKey = VariableIdentification.VariableName.NUMBER_OF_RESETS,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            // Boolean variables pass null where the numeric ones pass InitOptions.
            // R_PipelineAutoDetectionMode at register 62 does the same.
            R_InstallationLocation = new SlaveVarBool(17, null, "Место установки", null)
            {
                NameKey = VariableIdentification.VariableName.INSTALLATION_LOCATION,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_GrooveRatio = new SlaveVarFloat(19, InitOptions, "Коэффициент проточки", null)
            {
                NameKey = VariableIdentification.VariableName.FLOWING_COEFFICIENT,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_TotalHours = new SlaveVarUInt32(24, InitOptions, "Общее время работы в часах", "Час.")
            {
                NameKey = VariableIdentification.VariableName.WORK_TOTAL_TIME_HOURS,
                UnitKey = VariableIdentification.VariableUnit.HOUR,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_ClockErrors = new SlaveVarUInt32(25, InitOptions, "Время работы с ошибками в часах", "Час.")
            {
                NameKey = VariableIdentification.VariableName.WORK_TIME_WITH_ERRORS,
                UnitKey = VariableIdentification.VariableUnit.HOUR,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_OpticalInterfaceSpeed = new SlaveVarUInt32(50, InitOptions, "Скорость оптического интерфейса", null)
            {
                NameKey = VariableIdentification.VariableName.SPEED_OF_OPTICAL_INTERFACE,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_PipelineAutoDetectionMode = new SlaveVarBool(62, null, "Режим автоопределения трубопровода", null)
            {
                NameKey = VariableIdentification.VariableName.PIPELINE_AUTO_DETECTION_MODE,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            // This serial number is the only 64-bit value outside the radio frequencies. It has a
            // read code but no write code, and the next variable starts at 65.
            R_MKSerialNumber = new SlaveVarUInt64(63, InitOptions, "Серийный номер МК", null)
            {
                NameKey = VariableIdentification.VariableName.SERIAL_NUMBER_MK,
                FunctionCodeRead = 10,
            };

            R_TypeInterfaceBoard = new SlaveVarUInt32(65, InitOptions, "Тип интерфейсной платы", null)
            {
                NameKey = VariableIdentification.VariableName.TYPE_OF_INTERFACE_BOARD,
                FunctionCodeRead = 10,
            };

            R_NFC = new SlaveVarUInt32(66, InitOptions, "NFC", null)
            {
                NameKey = VariableIdentification.VariableName.NFC,
                FunctionCodeRead = 10,
            };

            // The signed 32-bit type lets this value be negative. R_TimeCorrection at 81 uses the
            // same signed type, while every other code 10 integer here is unsigned.
            R_TimeZone = new SlaveVarInt32(67, InitOptions, "Временная зона", null)
            {
                NameKey = VariableIdentification.VariableName.TIME_ZONE,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_EnergyUnits = new SlaveVarUInt32(68, InitOptions, "Единицы измерения энергии", null)
            {
                NameKey = VariableIdentification.VariableName.ENERGY_UNITS,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_ScreenType = new SlaveVarUInt32(69, InitOptions, "Тип экрана", null)
            {
                NameKey = VariableIdentification.VariableName.SCREEN_TYPE,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_MinimumΔT = new SlaveVarUInt32(70, InitOptions, "Минимальная ΔT", null)
            {
                NameKey = VariableIdentification.VariableName.MINIMUM_ΔT,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_CarawayHotWater = new SlaveVarUInt32(71, InitOptions, "T мин горячей воды", null)
            {
                NameKey = VariableIdentification.VariableName.T_MIN_HOT_WATER,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_Du = new SlaveVarUInt32(72, InitOptions, "Dy", null)
            {
                NameKey = VariableIdentification.VariableName.DY,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_Qn = new SlaveVarUInt32(73, InitOptions, "Qn", null)
            {
                NameKey = VariableIdentification.VariableName.QN,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_YearOfIssue = new SlaveVarUInt32(74, InitOptions, "Год выпуска", null)
            {
                NameKey = VariableIdentification.VariableName.YEAR_OF_ISSUE,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            // The format string and ValueTypes.OnlyDateSeconds are handed to SlaveVarDateTime, and
            // how they shape the stored value is decided inside that type. No unit is passed; the
            // last argument is null.
            R_VerificationDate = new SlaveVarDateTime(75, "Дата поверки", "hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.OnlyDateSeconds, null)
            {
                NameKey = VariableIdentification.VariableName.VERIFICATION_DATE,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_ImpellerSpeedSensorType = new SlaveVarUInt32(78, InitOptions, "Тип датчика оборотов крыльчатки", null)
            {
                NameKey = VariableIdentification.VariableName.TYPE_OF_IMPELLER_SPEED_SENSOR,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_ImpellerHysteresis = new SlaveVarUInt32(79, InitOptions, "Гистерезис крыльчатки", null)
            {
                NameKey = VariableIdentification.VariableName.IMPELLER_HYSTERESIS,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            // Time correction sets only a write code, like R_RadioModuleTest at 261 and
            // R_PulseOutputCheck at 77. None of the three has a read code in this map.
            R_TimeCorrection = new SlaveVarInt32(81, InitOptions, "Коррекция времени", null)
            {
                NameKey = VariableIdentification.VariableName.TIME_CORRECTION,
                FunctionCodeWrite = 11,
            };

            // The journal sizes (82 to 84) and last-record indexes (85 to 87) are read-only here,
            // one register each, always in the order metrological, system, general. For example,
            // the general journal's last index is at 87.
            R_SizeMetrologicalJournal = new SlaveVarUInt32(82, InitOptions, "Размер метрологического журнала", null)
            {
                NameKey = VariableIdentification.VariableName.SIZE_OF_METROLOGICAL_JOURNAL,
                FunctionCodeRead = 10,
            };

            R_SyslogSize = new SlaveVarUInt32(83, InitOptions, "Размер системного журнала", null)
            {
                NameKey = VariableIdentification.VariableName.SIZE_OF_SYSTEM_JOURNAL,
                FunctionCodeRead = 10,
            };

            R_GeneralJournalSize = new SlaveVarUInt32(84, InitOptions, "Размер общего журнала", null)
            {
                NameKey = VariableIdentification.VariableName.SIZE_OF_GENERAL_JOURNAL,
                FunctionCodeRead = 10,
            };

            R_IndexLastRecordMetrologicalJournal = new SlaveVarUInt32(85, InitOptions, "Индекс последней записи метрологического журнала", null)
            {
                NameKey = VariableIdentification.VariableName.INDEX_OF_LAST_METROLOGICAL_JOURNAL,
                FunctionCodeRead = 10,
            };

            R_IndexLastSyslogEntry = new SlaveVarUInt32(86, InitOptions, "Индекс последней записи системного журнала", null)
            {
                NameKey = VariableIdentification.VariableName.INDEX_OF_LAST_SYSTEM_JOURNAL,
                FunctionCodeRead = 10,
            };

            R_IndexLastGeneralJournalEntry = new SlaveVarUInt32(87, InitOptions, "Индекс последней записи общего журнала", null)
            {
                NameKey = VariableIdentification.VariableName.INDEX_OF_LAST_GENERAL_JOURNAL,
                FunctionCodeRead = 10,
            };

            // Transitional Q and the seven linearization coefficients are floats at 96 to 103.
            // Coefficient k sits at 97 + k, so coefficient [0] is at 97 and coefficient [6] is at
            // 103.
            R_QTransition = new SlaveVarFloat(96, InitOptions, "Q переходный", null)
            {
                NameKey = VariableIdentification.VariableName.Q_TRANSITIONAL,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_ToLinearization0 = new SlaveVarFloat(97, InitOptions, "К линеаризации [0]", null)
            {
                NameKey = VariableIdentification.VariableName.TO_LINEARIZATION_0,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_ToLinearization1 = new SlaveVarFloat(98, InitOptions, "К линеаризации [1]", null)
            {
                NameKey = VariableIdentification.VariableName.TO_LINEARIZATION_1,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_ToLinearization2 = new SlaveVarFloat(99, InitOptions, "К линеаризации [2]", null)
            {
                NameKey = VariableIdentification.VariableName.TO_LINEARIZATION_2,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_ToLinearization3 = new SlaveVarFloat(100, InitOptions, "К линеаризации [3]", null)
            {
                NameKey = VariableIdentification.VariableName.TO_LINEARIZATION_3,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_ToLinearization4 = new SlaveVarFloat(101, InitOptions, "К линеаризации [4]", null)
            {
                NameKey = VariableIdentification.VariableName.TO_LINEARIZATION_4,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_ToLinearization5 = new SlaveVarFloat(102, InitOptions, "К линеаризации [5]", null)
            {
                NameKey = VariableIdentification.VariableName.TO_LINEARIZATION_5,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_ToLinearization6 = new SlaveVarFloat(103, InitOptions, "К линеаризации [6]", null)
            {
                NameKey = VariableIdentification.VariableName.TO_LINEARIZATION_6,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            // The radio block starts at 256 with the command register. Its numbers are 256 to 259,
            // then 261, 272 to 276, 288, 289, 293, 294, and 336 onward for frequencies.
            R_TeamRegister = new SlaveVarUInt32(256, InitOptions, "Командный регистр", null)
            {
                NameKey = VariableIdentification.VariableName.COMMAND_REGISTER,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_RadioSoftVersion = new SlaveVarUInt32(257, InitOptions, "Версия ПО радиомодуля", null)
            {
                NameKey = VariableIdentification.VariableName.RADIO_FIRMWARE_VERSION,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_RadioMode = new SlaveVarUInt32(258, InitOptions, "Режим", null)
            {
                NameKey = VariableIdentification.VariableName.RADIO_MODE,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_SignalStrength = new SlaveVarUInt32(259, InitOptions, "Сила сигнала", null)
            {
                NameKey = VariableIdentification.VariableName.RADIO_SIGNAL_STRENGTH,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            // Radio module test at 261 sets only a write code, so in this map it is a value sent
            // to the meter.
            R_RadioModuleTest = new SlaveVarUInt32(261, InitOptions, "Тест модуля", null)
            {
                NameKey = VariableIdentification.VariableName.RADIO_MODULE_TEST,
                FunctionCodeWrite = 11,
            };

            R_ADRAutoSpeed = new SlaveVarUInt32(272, InitOptions, "ADR (автоскорость)", null)
            {
                NameKey = VariableIdentification.VariableName.RADIO_ADR_AUTO_SPEED,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_PacketConfirmation = new SlaveVarUInt32(273, InitOptions, "Подтверждение пакетов", null)
            {
                NameKey = VariableIdentification.VariableName.RADIO_CONFIRMATION_OF_PACKAGES,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_RX1Delay = new SlaveVarUInt32(274, InitOptions, "RX1 Delay", null)
            {
                NameKey = VariableIdentification.VariableName.RADIO_RX1_DELAY,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_JoinDelay = new SlaveVarUInt32(275, InitOptions, "Join Delay", null)
            {
                NameKey = VariableIdentification.VariableName.RADIO_JOIN_DELAY,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_NumberPacketRetries = new SlaveVarUInt32(276, InitOptions, "Количество повторов пакета", null)
            {
                NameKey = VariableIdentification.VariableName.RADIO_NUMBER_OF_PACKET_RETRIES,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_ActivationType = new SlaveVarUInt32(288, InitOptions, "Тип активации", null)
            {
                NameKey = VariableIdentification.VariableName.RADIO_ACTIVATION_TYPE,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_DevAddr = new SlaveVarUInt32(289, InitOptions, "DevAddr", null)
            {
                NameKey = VariableIdentification.VariableName.RADIO_DEV_ADDR,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_devEUI = new SlaveVarUInt32(293, InitOptions, "devEUI", null)
            {
                NameKey = VariableIdentification.VariableName.RADIO_DEV_EUI,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_AppEUI = new SlaveVarUInt32(294, InitOptions, "AppEUI", null)
            {
                NameKey = VariableIdentification.VariableName.RADIO_APP_EUI,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            // The RX2 frequency at 336 sits right before the sixteen numbered frequencies, so
            // numbers 336 to 352 form one unbroken run.
            R_RadionFrequencyRX2 = new SlaveVarUInt64(336, InitOptions, "Частота RX2", null)
            {
                NameKey = VariableIdentification.VariableName.RADIO_FREQUENCY_RX2,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            // Sixteen frequency slots are created. Slot i gets number 337 + i and a display name
            // ending in i, so slot 0 is 337 and slot 15 is 352. Changing the array size moves the
            // end of that range.
            R_RadionFrequency = new SlaveVarUInt64[16];
            for (uint i = 0; i < R_RadionFrequency.Length; i++)
            {
                // Every slot shares NameKey RADIO_FREQUENCY_N, so the slots are told apart only by
                // number and display name, not by key.
                R_RadionFrequency[i] = new SlaveVarUInt64(337 + i, InitOptions, $"Частота {i}", null)
                {
                    NameKey = VariableIdentification.VariableName.RADIO_FREQUENCY_N,
                    FunctionCodeRead = 10,
                    FunctionCodeWrite = 11,
                };
            }

            // RS485 speed is at 8 among the code 10 registers. R_ReturnTemperature uses the same
            // number 8 with read code 6.
            R_RS485Speed = new SlaveVarUInt32(8, InitOptions, "Скорость RS485", null)
            {
                NameKey = VariableIdentification.VariableName.SPEED_RS485,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            // Pulse input prices are at 32 and 35. The output price follows at 38, the duration at
            // 39, and the configuration words at 48 and 49.
            R_PulseIn1 = new SlaveVarFloat(32, InitOptions, "Цена импульсного вх.1", null)
            {
                NameKey = VariableIdentification.VariableName.PULSE_INPUT_1,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_PulseIn2 = new SlaveVarFloat(35, InitOptions, "Цена импульсного вх.2", null)
            {
                NameKey = VariableIdentification.VariableName.PULSE_INPUT_2,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_PulseOutputPrice = new SlaveVarFloat(38, InitOptions, "Цена импульсного выхода", null)
            {
                NameKey = VariableIdentification.VariableName.PRICE_PULSE_INPUT_1,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_OutputPulseDuration = new SlaveVarFloat(39, InitOptions, "Длительность выходного импульса", null)
            {
                NameKey = VariableIdentification.VariableName.OUTPUT_PULSE_DURATION,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_InputConfiguration = new SlaveVarUInt32(48, InitOptions, "Конфигурация входов", null)
            {
                NameKey = VariableIdentification.VariableName.INPUT_CONFIGURATION,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            R_OutputConfiguration = new SlaveVarUInt32(49, InitOptions, "Конфигурация выходов", null)
            {
                NameKey = VariableIdentification.VariableName.OUTPUT_CONFIGURATION,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };

            // Pulse output check at 77 sets only a write code, between the verification date at 75
            // and the impeller sensor type at 78.
            R_PulseOutputCheck = new SlaveVarUInt32(77, InitOptions, "Проверка импульсного выхода", null)
            {
                NameKey = VariableIdentification.VariableName.PULSE_OUTPUT_CHECK,
                FunctionCodeWrite = 11,
            };

            // This places the variable in the CurrentValue group. R_TotalHours and R_ClockErrors
            // are the only variables this method passes to AddVariableOfGroup itself.
            R_TotalHours = new SlaveVarUInt32(24, InitOptions, "Время работы без ошибок", "Час.")
            {
                NameKey = VariableIdentification.VariableName.WORK_TIME_WITHOUT_ERRORS,
                UnitKey = VariableIdentification.VariableUnit.HOUR,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };
            SlaveDeviceUtilites.AddVariableOfGroup(R_TotalHours, MainGroupsOfVariables.CurrentValue, this);

            R_ClockErrors = new SlaveVarUInt32(25, InitOptions, "Время работы с ошибками в часах", "Час.")
            {
                NameKey = VariableIdentification.VariableName.WORK_TIME_WITH_ERRORS,
                UnitKey = VariableIdentification.VariableUnit.HOUR,
                FunctionCodeRead = 10,
                FunctionCodeWrite = 11,
            };
            SlaveDeviceUtilites.AddVariableOfGroup(R_ClockErrors, MainGroupsOfVariables.CurrentValue, this);
        

            // Code 6 values, like those of code 1, use powers of two: 4, 8, 64, 512, 1024, 8192,
            // 16384 and 32768. None of them sets a write code.
            R_FlowTemperature = new SlaveVarFloat(4, InitOptions, "Температура подачи", "ºС")
            {
                NameKey = VariableIdentification.VariableName.FLOW_TEMPERATURE,
                UnitKey = VariableIdentification.VariableUnit.DEGREE_CELSIUS,
                FunctionCodeRead = 6,
            };

            R_ReturnTemperature = new SlaveVarFloat(8, InitOptions, "Температура обратки", "ºС")
            {
                NameKey = VariableIdentification.VariableName.REVERSE_TEMPERATURE,
                UnitKey = VariableIdentification.VariableUnit.DEGREE_CELSIUS,
                FunctionCodeRead = 6,
            };

            R_Energy = new SlaveVarFloat(64, InitOptions, "Энергия", "Гкал")
            {
                NameKey = VariableIdentification.VariableName.ENERGY,
                UnitKey = VariableIdentification.VariableUnit.GCAL,
                FunctionCodeRead = 6,
            };

            R_PulseInput1 = new SlaveVarFloat(512, InitOptions, "Импульсный вход 1", "м3")
            {
                NameKey = VariableIdentification.VariableName.VOLUME_OF_CONSUMPTION_CHANNEL_1,
                UnitKey = VariableIdentification.VariableUnit.CUBIC_METER,
                FunctionCodeRead = 6,
            };

            R_PulseInput2 = new SlaveVarFloat(1024, InitOptions, "Импульсный вход 2", "м3")
            {
                NameKey = VariableIdentification.VariableName.VOLUME_OF_CONSUMPTION_CHANNEL_2,
                UnitKey = VariableIdentification.VariableUnit.CUBIC_METER,
                FunctionCodeRead = 6,
            };

            // The three threshold-related volumes (8192, 16384 and 32768) carry NameKey NONE. They
            // have no identification key beyond their display name, unit and number.
            R_WaterVolumeBelow_T_Hreshold = new SlaveVarFloat(8192, InitOptions, "Объем воды ниже T порог", "м3")
            {
                NameKey = VariableIdentification.VariableName.NONE,
                UnitKey = VariableIdentification.VariableUnit.CUBIC_METER,
                FunctionCodeRead = 6,
            };

            R_WaterVolumeBelowEqualTo_T_Hreshold = new SlaveVarFloat(16384, InitOptions, "Объем воды ниже или равно T порог", "м3")
            {
                NameKey = VariableIdentification.VariableName.NONE,
                UnitKey = VariableIdentification.VariableUnit.CUBIC_METER,
                FunctionCodeRead = 6,
            };

            VolumeWaterMoreV_Qmax = new SlaveVarFloat(32768, InitOptions, "Обьем воды больше > V Qmax", "м3")
            {
                NameKey = VariableIdentification.VariableName.NONE,
                UnitKey = VariableIdentification.VariableUnit.CUBIC_METER,
                FunctionCodeRead = 6,
            };
        }

        #endregion

        #region Расширения




        /// <summary>
        /// Meters of this family use the Zendadex NEO protocol unless the user chooses another.
        /// </summary>
        public override AProtocol GetDefaultProtocol()
        {
            // A new protocol object is returned on every call, so no protocol instance is shared
            // between calls through this method.
            return new ZendadexNEOProtocol();
        }

        public override LinkChannelSettingsA GetDefaultChannelSettings()
        {
            // The default link is a serial port at 9600 baud with Parity.None and StopBits.One
            // from System.IO.Ports, with 8 as the final constructor argument. A new settings
            // object is created on each call.
            return new LinkChannelSettingsSerialPort(9600, System.IO.Ports.Parity.None, System.IO.Ports.StopBits.One, 8);
        }

        /// <summary> Получить задание чтения архива по умолчанию.
        /// </summary>
        internal override HighPriorityTask GetReadArchive(ArchiveArgForTask archiveModel, TaskProgress taskProgress = null)
        {
            // Only archive 1 has a task here. Any other ArchiveNumber returns null, so callers
            // must check for null before using the result. The task receives this device, the
            // archive arguments and the progress object, which defaults to null when the caller
            // omits it.
            return archiveModel.ArchiveNumber == NumberOfArchiveTasks.NUMBER_ARCHIVE_1 ? new ZendadexReadArchiveTask(this, archiveModel, taskProgress) : null;
         }


        #endregion
    }
}

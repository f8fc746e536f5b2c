/*
 * Maps a variable-frequency drive over Modbus RTU, with a default 19200-baud serial link, even
 * parity and one stop bit. LoadMap creates one SlaveVarBool per coil, read with function 1 (Read
 * Coils) and written with 15 (Write Multiple Coils). Control flags sit at coils 0–15 and status
 * flags at 32–47. A 16-bit frequency value starts at coil 16, and a holding register at 50009 is
 * read with 3 and written with 6. One group collects control coils only, and two private option
 * objects fix byte order BE_87654321 while choosing a byte or bit cell layout.
 */
using System;
using System.IO.Ports;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.IO;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Devices
{
    [Serializable]
    public class VLTAquaFC202Device : SlaveDevice
    {
        /// <summary>
        /// LoadMap gives these control fields coil addresses 0 to 15 in declaration order, from
        /// R_PresetJobLSB at 0 through R_Reverse at 15.
        /// </summary>
        public SlaveVarBool R_PresetJobLSB;//Младший бит для заранее установенного значения
        public SlaveVarBool R_PresetJobHighBit;//Старший бит для заранее установенного значения
        public SlaveVarBool R_BrakingDirectCurrent;//Торможение постоянным током
        public SlaveVarBool R_StopCoast;//Останов выбегом
        public SlaveVarBool R_QuickStop;//Быстрый останов
        public SlaveVarBool R_FrequencyFixation;//Фиксация частоты
        public SlaveVarBool R_StopStart;//Останов, Пуск
        public SlaveVarBool R_Reset;//Сброс
        public SlaveVarBool R_FrequencyFixation1;//Фиксация частоты1

        public SlaveVarBool R_ChangeSpeed;//Изминение скорости
        public SlaveVarBool R_Data;//Данные
        public SlaveVarBool R_Relay1;//Реле 1
        public SlaveVarBool R_Relay2;//Реле 2
        public SlaveVarBool R_LowBitSetting;//Установка младшего бита
        public SlaveVarBool R_HighBitSetting;//Установка старшего бита
        public SlaveVarBool R_Reverse;//Реверс
        /// <summary>
        /// The status fields take coils 32 to 47 in declaration order but skip 36–38 and 44, so
        /// R_WarningSignal is at 39 and R_VoltageWarning is at 45.
        /// </summary>
        public SlaveVarBool R_ManagementStatus;//Статус управления
        public SlaveVarBool R_FrequencyConverterStatus;//Статус преобразователя частоты
        public SlaveVarBool R_StopCoastProtectionClosed;//Статус Е24 останов выбегом, защита закрыта

        public SlaveVarBool R_EmergencySignal;//Аварийный сигнал
        public SlaveVarBool R_WarningSignal;//Сигнал предупреждения
        public SlaveVarBool R_JobStatus;//Задание
        public SlaveVarBool R_Mode;//Режим
        public SlaveVarBool R_InFrequencyRange;//В частотном диапазоне
        public SlaveVarBool R_WorkStatus;//Рабочий режим (нормальное функционирование)
        public SlaveVarBool R_VoltageWarning;//Предупреждение напряжения
        public SlaveVarBool R_CurrentLimit;//Предел по току
        public SlaveVarBool R_TemperatureWarning;//Предупреждение температуры

        /// <summary>
        /// These two are reached through different functions: R_InputBusRefRegREF as holding
        /// register 50009, and R_FrequencyValue as coils starting at 16.
        /// </summary>
        public SlaveVarUInt16 R_InputBusRefRegREF;
        public SlaveVarInt16 R_FrequencyValue;


        /// <summary>
        /// Null until LoadMap runs; it holds only control coils.
        /// </summary>
        public GroupOfVariables OfVariables;

        /// <summary>
        /// Byte-cell options with BE_87654321 order, used for every bool and for the 50009
        /// register.
        /// </summary>
        private readonly VariableInitOptions InitOptionsByte = new ModBusSlaveVariableInitOptions(SegmentCellType.Byte, ByteOrderType.BE_87654321);
        /// <summary>
        /// Bit-cell options with the same byte order, used only for R_FrequencyValue.
        /// </summary>
        private readonly VariableInitOptions InitOptionsBit = new ModBusSlaveVariableInitOptions(SegmentCellType.Bit, ByteOrderType.BE_87654321);

        /// <summary>
        /// Every call creates new objects for all fields and for OfVariables, replacing whatever a
        /// previous call assigned.
        /// </summary>
        protected override void LoadMap()
        {
            // Each control coil pairs read code 1 with write code 15, so even a single flag is
            // written through the multi-coil function.
            R_PresetJobLSB = new SlaveVarBool(0, InitOptionsByte, "Предустановленное задание, младший бит");
            R_PresetJobLSB.FunctionCodeRead = 1;
            R_PresetJobLSB.FunctionCodeWrite = 15;

            R_PresetJobHighBit = new SlaveVarBool(1, InitOptionsByte, "Предустановленное задание, старший бит");
            R_PresetJobHighBit.FunctionCodeRead = 1;
            R_PresetJobHighBit.FunctionCodeWrite = 15;

            R_BrakingDirectCurrent = new SlaveVarBool(2, InitOptionsByte, "Торможение постоянным током");
            R_BrakingDirectCurrent.FunctionCodeRead = 1;
            R_BrakingDirectCurrent.FunctionCodeWrite = 15;

            R_StopCoast = new SlaveVarBool(3, InitOptionsByte, "Останов выбегом");
            R_StopCoast.FunctionCodeRead = 1;
            R_StopCoast.FunctionCodeWrite = 15;

            R_QuickStop = new SlaveVarBool(4, InitOptionsByte, "Быстрый останов");
            R_QuickStop.FunctionCodeRead = 1;
            R_QuickStop.FunctionCodeWrite = 15;

            R_FrequencyFixation = new SlaveVarBool(5, InitOptionsByte, "Фиксация частоты");
            R_FrequencyFixation.FunctionCodeRead = 1;
            R_FrequencyFixation.FunctionCodeWrite = 15;

            R_StopStart = new SlaveVarBool(6, InitOptionsByte, "Останов с изменением скорости / Пуск");
            R_StopStart.FunctionCodeRead = 1;
            R_StopStart.FunctionCodeWrite = 15;

            R_Reset = new SlaveVarBool(7, InitOptionsByte, "Сброс");
            R_Reset.FunctionCodeRead = 1;
            R_Reset.FunctionCodeWrite = 15;

            R_FrequencyFixation1 = new SlaveVarBool(8, InitOptionsByte, "Фиксация частоты 1");
            R_FrequencyFixation1.FunctionCodeRead = 1;
            R_FrequencyFixation1.FunctionCodeWrite = 15;

            R_ChangeSpeed = new SlaveVarBool(9, InitOptionsByte, "Изменение скор.");
            R_ChangeSpeed.FunctionCodeRead = 1;
            R_ChangeSpeed.FunctionCodeWrite = 15;

            R_Data = new SlaveVarBool(10, InitOptionsByte, "Данные");
            R_Data.FunctionCodeRead = 1;
            R_Data.FunctionCodeWrite = 15;

            R_Relay1 = new SlaveVarBool(11, InitOptionsByte, "Реле 1");
            R_Relay1.FunctionCodeRead = 1;
            R_Relay1.FunctionCodeWrite = 15;

            R_Relay2 = new SlaveVarBool(12, InitOptionsByte, "Реле 2");
            R_Relay2.FunctionCodeRead = 1;
            R_Relay2.FunctionCodeWrite = 15;

            R_LowBitSetting = new SlaveVarBool(13, InitOptionsByte, "Установка младшего бита");
            R_LowBitSetting.FunctionCodeRead = 1;
            R_LowBitSetting.FunctionCodeWrite = 15;

            R_HighBitSetting = new SlaveVarBool(14, InitOptionsByte, "Установка старшего бита");
            R_HighBitSetting.FunctionCodeRead = 1;
            R_HighBitSetting.FunctionCodeWrite = 15;

            R_Reverse = new SlaveVarBool(15, InitOptionsByte, "Реверс");
            R_Reverse.FunctionCodeRead = 1;
            R_Reverse.FunctionCodeWrite = 15;

            // Status coils carry the same read 1 / write 15 pair as the control coils.
            R_ManagementStatus = new SlaveVarBool(32, InitOptionsByte, "Статус управления");
            R_ManagementStatus.FunctionCodeRead = 1;
            R_ManagementStatus.FunctionCodeWrite = 15;

            R_FrequencyConverterStatus = new SlaveVarBool(33, InitOptionsByte, "Статус преобразователя частоты");
            R_FrequencyConverterStatus.FunctionCodeRead = 1;
            R_FrequencyConverterStatus.FunctionCodeWrite = 15;

            R_StopCoastProtectionClosed = new SlaveVarBool(34, InitOptionsByte, "Статус останова");
            R_StopCoastProtectionClosed.FunctionCodeRead = 1;
            R_StopCoastProtectionClosed.FunctionCodeWrite = 15;

            R_EmergencySignal = new SlaveVarBool(35, InitOptionsByte, "Аварийный сигнал");//Аварийный сигнал (отключение)
            R_EmergencySignal.FunctionCodeRead = 1;
            R_EmergencySignal.FunctionCodeWrite = 15;

            // The address jumps from 35 to 39, leaving coils 36–38 unmapped.
            R_WarningSignal = new SlaveVarBool(39, InitOptionsByte, "Сигнал предупреждения");//№ Предупреждения
            R_WarningSignal.FunctionCodeRead = 1;
            R_WarningSignal.FunctionCodeWrite = 15;

            R_JobStatus = new SlaveVarBool(40, InitOptionsByte, "Задание");
            R_JobStatus.FunctionCodeRead = 1;
            R_JobStatus.FunctionCodeWrite = 15;

            R_Mode = new SlaveVarBool(41, InitOptionsByte, "Режим");
            R_Mode.FunctionCodeRead = 1;
            R_Mode.FunctionCodeWrite = 15;

            R_InFrequencyRange = new SlaveVarBool(42, InitOptionsByte, "В частотном диапазоне");
            R_InFrequencyRange.FunctionCodeRead = 1;
            R_InFrequencyRange.FunctionCodeWrite = 15;

            R_WorkStatus = new SlaveVarBool(43, InitOptionsByte, "Статус работы");
            R_WorkStatus.FunctionCodeRead = 1;
            R_WorkStatus.FunctionCodeWrite = 15;

            // Coil 44 is skipped between R_WorkStatus at 43 and this flag at 45.
            R_VoltageWarning = new SlaveVarBool(45, InitOptionsByte, "Предупреждение напряжения");
            R_VoltageWarning.FunctionCodeRead = 1;
            R_VoltageWarning.FunctionCodeWrite = 15;

            R_CurrentLimit = new SlaveVarBool(46, InitOptionsByte, "Предел по току");
            R_CurrentLimit.FunctionCodeRead = 1;
            R_CurrentLimit.FunctionCodeWrite = 15;

            R_TemperatureWarning = new SlaveVarBool(47, InitOptionsByte, "Предупреждение температуры");
            R_TemperatureWarning.FunctionCodeRead = 1;
            R_TemperatureWarning.FunctionCodeWrite = 15;

            // Accessed as a holding register, with read code 3 and write code 6 (Write Single
            // Register), using the same byte-cell options as the coils.
            R_InputBusRefRegREF = new SlaveVarUInt16(50009, InitOptionsByte, "Входные данные: регистр задания по интерфейсу RS-485 (REF)");
            R_InputBusRefRegREF.FunctionCodeRead = 3;
            R_InputBusRefRegREF.FunctionCodeWrite = 6;//Работает только в том случае, если в функции Pr 8-51 «Останов выбегом, выбор клеммы» выбрано значение [0] Нет.

            // Starts at address 16 with bit cells, so 16 bits would cover coils 16–31. That range
            // fills the gap between the last control coil at 15 and the first status coil at 32.
            R_FrequencyValue = new SlaveVarInt16(16, InitOptionsBit, "Значение частоты", "%");
            R_FrequencyValue.FunctionCodeRead = 1;
            R_FrequencyValue.FunctionCodeWrite = 15;

            // The group's read code 1 matches each member's FunctionCodeRead. Unlike the groups in
            // BasicDevice, this one is not passed to SlaveDeviceUtilites.AddGroupOfVariable and is
            // reached through the public field.
            OfVariables = new GroupOfVariables("Флаги управления!");
            OfVariables.FunctionCodeRead = 1;

            // Members are added in ascending address order and come only from the 0–15 control
            // range. Status coils, R_FrequencyValue and R_InputBusRefRegREF stay outside the
            // group.
            OfVariables.Add(R_PresetJobLSB);
            OfVariables.Add(R_PresetJobHighBit);
            OfVariables.Add(R_BrakingDirectCurrent);
            OfVariables.Add(R_StopCoast);
            OfVariables.Add(R_QuickStop);
            OfVariables.Add(R_FrequencyFixation);
            OfVariables.Add(R_StopStart);
            OfVariables.Add(R_Reset);
            OfVariables.Add(R_FrequencyFixation1);
            OfVariables.Add(R_Data);
            OfVariables.Add(R_Relay1);
            OfVariables.Add(R_Relay2);
            OfVariables.Add(R_LowBitSetting);
            OfVariables.Add(R_HighBitSetting);
            OfVariables.Add(R_Reverse);
        }

        public override AProtocol GetDefaultProtocol()
        {
            // Modbus RTU is the protocol whose function codes 1, 3, 6 and 15 are set on the
            // variables above.
            return new ModbusRTUProtocol();
        }

        public override LinkChannelSettingsA GetDefaultChannelSettings()
        {
            // 19200 baud, Parity.Even, StopBits.One and 8, unlike the 9600/Parity.None link of
            // BasicDevice.
            return new LinkChannelSettingsSerialPort(19200, Parity.Even, StopBits.One, 8);
        }
    }
}

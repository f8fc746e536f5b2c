/*
 * Maps a frequency-measuring module onto Modbus registers. LoadMap reads the module type at
 * address 0 and places settings, stop-pulse limits, channel pulse counts and periods, and link
 * parameters in the 40002 to 40050 range. Byte variables are built without init options. Int16 and
 * Int32 variables share S_MyInitOptions, which uses word cells and BE_87654321 byte order. All
 * sixteen variables go into one time-updating group, which is registered for automatic polling.
 */
using System;
using System.IO.Ports;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Devices{
    [Serializable]
    public class ModuleFrequencyDevice : SlaveDevice
    {
        #region Объявление переменных

        /// <summary>
        /// Each field here is assigned in LoadMap; until then all are null.
        /// </summary>
        public SlaveVarInt16 R_ModuleType;
        public SlaveVarByte R_State;
        public SlaveVarByte R_PresenceRepeaterRelays;
        public SlaveVarByte R_AntiBounce1;
        public SlaveVarByte R_InversionInputs;
        public SlaveVarByte R_ActiveInput;
        public SlaveVarByte R_ChannelStopMomentum;
        public SlaveVarInt32 R_NumberStopPulses;
        public SlaveVarByte R_AntiBounce2;
        public SlaveVarInt32 R_NumberChannelPulses1;
        public SlaveVarInt32 R_PeriodNumberChannelPulse1;
        public SlaveVarInt32 R_NumberChannelPulses2;
        public SlaveVarInt32 R_PeriodNumberChannelPulse2;
        public SlaveVarByte R_ExchangeRate;
        public SlaveVarByte R_NetworkAddress;
        public SlaveVarByte R_LogicalAddress;

        #endregion

        #region Объявление групп

        public TimeUpdatingGroup G_AutoUpdating;

        #endregion

        #region Инициализация переменных

        protected override void LoadMap()
        {
            // The module type sits at address 0, apart from every other variable, and is
            // read-only.
            R_ModuleType = new SlaveVarInt16(0, S_MyInitOptions, "Тип модуля");
            R_ModuleType.FunctionCodeRead = 3;

            // The byte-sized settings below are all read with function 3 and written with 6, the
            // Modbus write-single-register function.
            R_State = new SlaveVarByte(40002, "Состояние");
            R_State.FunctionCodeRead = 3;
            R_State.FunctionCodeWrite = 6;

            R_PresenceRepeaterRelays = new SlaveVarByte(40003, "Наличие реле повторителей");
            R_PresenceRepeaterRelays.FunctionCodeRead = 3;
            R_PresenceRepeaterRelays.FunctionCodeWrite = 6;

            R_AntiBounce1 = new SlaveVarByte(40004, "Антидребезг входа 1");
            R_AntiBounce1.FunctionCodeRead = 3;
            R_AntiBounce1.FunctionCodeWrite = 6;

            R_InversionInputs = new SlaveVarByte(40005, "Инверсия входов");
            R_InversionInputs.FunctionCodeRead = 3;
            R_InversionInputs.FunctionCodeWrite = 6;

            R_ActiveInput = new SlaveVarByte(40006, "Активные входы");
            R_ActiveInput.FunctionCodeRead = 3;
            R_ActiveInput.FunctionCodeWrite = 6;

            R_ChannelStopMomentum = new SlaveVarByte(40007, "Канал останова по импульсам");
            R_ChannelStopMomentum.FunctionCodeRead = 3;
            R_ChannelStopMomentum.FunctionCodeWrite = 6;

            // This 32-bit value starts at 40008, and the next variable starts at 40010, two
            // addresses further on.
            R_NumberStopPulses = new SlaveVarInt32(40008, S_MyInitOptions, "Количество импульсов останова");
            R_NumberStopPulses.FunctionCodeRead = 3;
            R_NumberStopPulses.FunctionCodeWrite = 6;

            R_AntiBounce2 = new SlaveVarByte(40010, "Антидребезг входа 2");
            R_AntiBounce2.FunctionCodeRead = 3;
            R_AntiBounce2.FunctionCodeWrite = 6;

            // The four 32-bit counters sit two addresses apart at 40015, 40017, 40019 and 40021.
            // They are read-only because no write code is set.
            R_NumberChannelPulses1 = new SlaveVarInt32(40015, S_MyInitOptions, "Количество импульсов канала 1");
            R_NumberChannelPulses1.FunctionCodeRead = 3;

            R_PeriodNumberChannelPulse1 = new SlaveVarInt32(40017, S_MyInitOptions, "Период целого числа импульсов канала 1");
            R_PeriodNumberChannelPulse1.FunctionCodeRead = 3;

            R_NumberChannelPulses2 = new SlaveVarInt32(40019, S_MyInitOptions, "Количество импульсов канала 2");
            R_NumberChannelPulses2.FunctionCodeRead = 3;

            R_PeriodNumberChannelPulse2 = new SlaveVarInt32(40021, S_MyInitOptions, "Период целого числа импульсов канала 2");
            R_PeriodNumberChannelPulse2.FunctionCodeRead = 3;

            // The exchange rate, network address and logical address follow one another at 40048
            // to 40050 and are all writable.
            R_ExchangeRate = new SlaveVarByte(40048, "Скорость обмена");
            R_ExchangeRate.FunctionCodeRead = 3;
            R_ExchangeRate.FunctionCodeWrite = 6;

            R_NetworkAddress = new SlaveVarByte(40049, "Сетевой адрес");
            R_NetworkAddress.FunctionCodeRead = 3;
            R_NetworkAddress.FunctionCodeWrite = 6;

            R_LogicalAddress = new SlaveVarByte(40050, "Логический адрес");
            R_LogicalAddress.FunctionCodeRead = 3;
            R_LogicalAddress.FunctionCodeWrite = 6;

            // The group receives all sixteen variables declared above, so every mapped value is
            // polled together.
            G_AutoUpdating = new TimeUpdatingGroup("Группа параметров частотного модуля");
            G_AutoUpdating.Add(R_ModuleType);
            G_AutoUpdating.Add(R_State);
            G_AutoUpdating.Add(R_PresenceRepeaterRelays);
            G_AutoUpdating.Add(R_AntiBounce1);
            G_AutoUpdating.Add(R_InversionInputs);
            G_AutoUpdating.Add(R_ActiveInput);
            G_AutoUpdating.Add(R_ChannelStopMomentum);
            G_AutoUpdating.Add(R_NumberStopPulses);
            G_AutoUpdating.Add(R_AntiBounce2);
            G_AutoUpdating.Add(R_NumberChannelPulses1);
            G_AutoUpdating.Add(R_PeriodNumberChannelPulse1);
            G_AutoUpdating.Add(R_NumberChannelPulses2);
            G_AutoUpdating.Add(R_PeriodNumberChannelPulse2);
            G_AutoUpdating.Add(R_ExchangeRate);
            G_AutoUpdating.Add(R_NetworkAddress);
            G_AutoUpdating.Add(R_LogicalAddress);

            // Registering the group in the base AutoUpdateGroups collection is what includes it in
            // automatic updating.
            AutoUpdateGroups.Add(G_AutoUpdating);
        }

        #endregion

        #region Переопределённые методы

        //Значения по-умолчанию
        public override AProtocol GetDefaultProtocol()
        {
            return new ModbusRTUProtocol();
        }

        //Значения по-умолчанию
        public override LinkChannelSettingsA GetDefaultChannelSettings()
        {
            return new LinkChannelSettingsSerialPort(9600, Parity.None, StopBits.One, 8);
        }

        #endregion

        /// <summary>
        /// Public and placed after the methods, but still set before LoadMap uses it because field
        /// initializers run first.
        /// </summary>
        public readonly VariableInitOptions S_MyInitOptions = new ModBusSlaveVariableInitOptions(SegmentCellType.Word, ByteOrderType.BE_87654321);
    }
}

/*
 * Describes the variable map and link defaults for a Mars STK-Y water/heat meter reached over the
 * M-Bus EN 14343 protocol. LoadMap() creates two commands that carry EN 14343 function codes, sets
 * longer I/O timings, and defines Int32 readings scaled by a division coefficient plus a date-time
 * stamp. It collects these in one current-value group read with the CURRENT_READ function code and
 * registers that group with the device. GetDefaultProtocol() and GetDefaultChannelSettings()
 * supply the protocol object and serial-port parameters used when nothing else is configured.
 */
using System;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.VariableIdentification;

namespace UniversalDeviceManager.Devices
{
    /// <summary>
    /// Представляет количественный потребляемый объем, расходомер воды
    /// Устройство DeviceName = Mars STK-Y производства РемЭнергоАвтоматика
    /// </summary>
    [Serializable]
    public class MarsSTKYDevice : SlaveDevice
    {
        #region LOAD MAP

        /// <summary>
        /// Команда сброса устройства
        /// </summary>
        public SlaveVarCommand C_ClearSelected;

        /// <summary>
        /// Команда выделения устройства. Устройство должно работать с выделенным устройством
        /// </summary>
        public SlaveVarCommand C_DeviceSelect;

        /// <summary>
        /// Температура подачи
        /// </summary>
        public SlaveVarInt32 R_Temperature;

        /// <summary>
        /// Энергия
        /// </summary>
        public SlaveVarInt32 R_EnergyWh;

        public SlaveVarInt32 R_EnergyWh1;

        /// <summary>
        /// Мощность
        /// </summary>
        public SlaveVarInt32 R_PowerW;

        /// <summary>
        /// Объем
        /// </summary>
        public SlaveVarInt32 R_Volume;

        /// <summary>
        /// Расход
        /// </summary>
        public SlaveVarInt32 R_VolumeFlow;

        /// <summary>
        /// Температура обратки
        /// </summary>
        public SlaveVarInt32 R_ReturnTemperature;

        /// <summary>
        /// Время выборки данных
        /// </summary>
        public SlaveVarDateTime R_DateTimePoint;

        /// <summary>
        /// Опрашиваемая группа данных
        /// </summary>
        public GroupOfVariables GroupOfCurrentVariables;

        /// <summary>
        /// Every Int32 variable in LoadMap() is built with these options, so all of them share the
        /// LE_12345678 byte order.
        /// </summary>
        public readonly VariableInitOptions InitOptions = VariableInitOptions.Create(ByteOrderType.LE_12345678);

        /// <summary>
        /// Builds the whole map itself; unlike the Mars STK Neo devices it does not start from
        /// base.LoadMap().
        /// </summary>
        protected override void LoadMap()
        {
            // The commands carry no identifier, only an EN 14343 function code: one clears the
            // channel selection and the other selects the device.
            C_ClearSelected = new SlaveVarCommand("Команда сброса устройства") { FunctionCodeCommand = (uint)MeterBusEN14343Function.CHANNEL_CLEAR_CMD };
            C_DeviceSelect = new SlaveVarCommand("Команда выделения устройства") { FunctionCodeCommand = (uint)MeterBusEN14343Function.CHANNEL_SELECTED };
            // Allows up to 2500 ms for an answer and keeps 250 ms both for request processing and
            // between packets.
            IOTimings.MaxWaitAnswerMS = 2500;
            IOTimings.MinimumTimeToProcessRequestMS = 250;
            IOTimings.PacketToPacketIntervalMS = 250;

            // Raw values are paired with MathDiv and coefficient 100, giving two implied decimals:
            // a raw 12345 stands for 123.45 kWh. Most readings below use the same scaling.
            R_EnergyWh = new SlaveVarInt32(4, InitOptions, "Энергия", "кВт*ч")
            {
                MathСoefficient = 100,
                MathActionWithVariable = VariableMathAction.MathDiv,
                NameKey = VariableName.ENERGY,
                UnitKey = VariableUnit.WATT_HOUR,
            };
            R_EnergyWh1 = new SlaveVarInt32(4, InitOptions, "Энергия полного охлождения:", "кВт*ч")
            {
                MathСoefficient = 100,
                MathActionWithVariable = VariableMathAction.MathDiv,
                NameKey = VariableName.ENERGY,
                UnitKey = VariableUnit.JOULE,
            };

            // Power uses the same division by 100, so a raw 150000 corresponds to 1500 W.
            R_PowerW = new SlaveVarInt32(44, InitOptions, "Мощность", "Вт.")
            {
                MathСoefficient = 100,
                MathActionWithVariable = VariableMathAction.MathDiv,
                NameKey = VariableName.ACTIVE_POWER,
                UnitKey = VariableUnit.WATT,
            };

            R_Volume = new SlaveVarInt32(20, InitOptions, "Объем", "м3")
            {
                MathСoefficient = 100,
                MathActionWithVariable = VariableMathAction.MathDiv,
                NameKey = VariableName.COOLANT_VALUE,
                UnitKey = VariableUnit.CUBIC_METER,
            };



            // Flow uses coefficient 1000 instead of 100, giving three decimals: a raw 1500 is 1.5
            // m³/h.
            R_VolumeFlow = new SlaveVarInt32(59, InitOptions, "Расход", "м3/ч")
            {
                MathСoefficient = 1000,
                MathActionWithVariable = VariableMathAction.MathDiv,
                NameKey = VariableName.HOT_VOLUME_FLOW,
                UnitKey = VariableUnit.CUBIC_METER_HOUR,
            };


            // A raw 6523 divided by 100 gives 65.23 °C; the return temperature below is scaled the
            // same way.
            R_Temperature = new SlaveVarInt32(89, InitOptions, "Температура подачи", "ºC")
            {
                MathСoefficient = 100,
                MathActionWithVariable = VariableMathAction.MathDiv,
                NameKey = VariableName.FLOW_TEMPERATURE,
                UnitKey = VariableUnit.DEGREE_CELSIUS,
            };


            R_ReturnTemperature = new SlaveVarInt32(93, InitOptions, "Температура обратки", "ºC")
            {
                MathСoefficient = 100,
                MathActionWithVariable = VariableMathAction.MathDiv,
                NameKey = VariableName.REVERSE_TEMPERATURE,
                UnitKey = VariableUnit.DEGREE_CELSIUS,
            };


            // The date-time stamp is created without InitOptions or a coefficient, only an
            // identifier and name key.
            R_DateTimePoint = new SlaveVarDateTime(109, "Дата и время")
            {
                NameKey = VariableName.DATE_TIME
            };


            // The whole group is read with the CURRENT_READ function code, so its members need no
            // read code of their own.
            GroupOfCurrentVariables = new GroupOfVariables(MainGroupsOfVariables.CurrentValue)
            {
                FunctionCodeRead = (uint)MeterBusEN14343Function.CURRENT_READ,
            };


            // Seven variables are polled together: energy, power, volume, flow, both temperatures
            // and the time stamp.
            GroupOfCurrentVariables.Add(R_EnergyWh);
            GroupOfCurrentVariables.Add(R_PowerW);
            GroupOfCurrentVariables.Add(R_Volume);
            GroupOfCurrentVariables.Add(R_VolumeFlow);
            GroupOfCurrentVariables.Add(R_Temperature);
            GroupOfCurrentVariables.Add(R_ReturnTemperature);
            GroupOfCurrentVariables.Add(R_DateTimePoint);

            // Registering the group with the device makes it part of the map; the variables are
            // reached only through this group.
            SlaveDeviceUtilites.AddGroupOfVariable(GroupOfCurrentVariables, this);
        }

        #endregion

        #region [Public Methods]

        /// <summary>
        /// Возвращает протокол обмена по умолчанию
        /// </summary>
        /// <returns></returns>
        public override AProtocol GetDefaultProtocol()
        {
            // A new protocol instance is returned on each call.
            return new MeterBusEN14343Protocol();
        }

        /// <summary>
        /// Возвращает настройки обмена по умолчанию
        /// </summary>
        /// <returns></returns>
        public override LinkChannelSettingsA GetDefaultChannelSettings()
        {
            // 2400 baud, even parity, two stop bits and 8 data bits.
            return new LinkChannelSettingsSerialPort(2400, System.IO.Ports.Parity.Even, System.IO.Ports.StopBits.Two, 8);
        }

        #endregion
    }
}

/*
 * Maps a start-stop measurement module onto Modbus registers 50 to 61. LoadMap creates ten
 * variables, all read with function 3, and gives every one except the module type and measurement
 * time write code 6. The two 32-bit time values are divided by 50000 when read. Nine of the
 * variables go into one time-updating group, which is registered in AutoUpdateGroups for periodic
 * polling by the base device.
 */
using System;
using System.IO.Ports;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Devices
{
    [Serializable]
    public class ModulSTDevice : SlaveDevice
    {
        #region Объявление переменных

        /// <summary>
        /// Holds the variables this device exposes; each is assigned in LoadMap, so all remain null
        /// until that method has run.
        /// </summary>
        public SlaveVarInt16 R_ModuleType;
        public SlaveVarInt16 R_State;
        public SlaveVarUInt32 R_MeasurementTime;
        public SlaveVarInt16 R_InputInversion;
        public SlaveVarInt16 R_PotentialSignal;
        public SlaveVarInt16 R_StartEntry;
        public SlaveVarInt16 R_StopEntry;
        public SlaveVarInt16 R_AntiBounce;
        public SlaveVarUInt32 R_TimeMeasStopTime;
        public SlaveVarInt16 R_StatusOfInputs;

        #endregion

        #region Объявление групп

        public TimeUpdatingGroup G_AutoUpdating;

        #endregion

        #region Инициализация переменных

        protected override void LoadMap()
        {
            // The module type is read-only because no write function code is set.
            R_ModuleType = new SlaveVarInt16(50, InitOptionsWord, "Тип модуля");
            R_ModuleType.FunctionCodeRead = 3;

            R_State = new SlaveVarInt16(51, InitOptionsWord, "Состояние");
            R_State.FunctionCodeRead = 3;
            R_State.FunctionCodeWrite = 6;

            // Raw count is multiplied by 0.00002 on read (divided by 50000), so a raw 50000 is shown as 1.
            R_MeasurementTime = new SlaveVarUInt32(52, InitOptionsWord, "Время измерения", "мкс такты");
            R_MeasurementTime.MathСoefficient = 50000;
            R_MeasurementTime.MathActionWithVariable = VariableMathAction.MathDiv;
            R_MeasurementTime.FunctionCodeRead = 3;
            
            R_InputInversion = new SlaveVarInt16(54, InitOptionsWord, "Инверсия входов");
            R_InputInversion.FunctionCodeRead = 3;
            R_InputInversion.FunctionCodeWrite = 6;

            R_PotentialSignal = new SlaveVarInt16(55, InitOptionsWord, "Потенциальный сигнал");
            R_PotentialSignal.FunctionCodeRead = 3;
            R_PotentialSignal.FunctionCodeWrite = 6;

            R_StartEntry = new SlaveVarInt16(56, InitOptionsWord, "Вход старта");
            R_StartEntry.FunctionCodeRead = 3;
            R_StartEntry.FunctionCodeWrite = 6;

            R_StopEntry = new SlaveVarInt16(57, InitOptionsWord, "Вход стопа");
            R_StopEntry.FunctionCodeRead = 3;
            R_StopEntry.FunctionCodeWrite = 6;

            R_AntiBounce = new SlaveVarInt16(58, InitOptionsWord, "Антидребезг");
            R_AntiBounce.FunctionCodeRead = 3;
            R_AntiBounce.FunctionCodeWrite = 6;

            // Uses the same division by 50000 as R_MeasurementTime but is also writable with code
            // 6. Each 32-bit value is followed by a variable two addresses on: 52 to 54, and 59 to
            // 61.
            R_TimeMeasStopTime = new SlaveVarUInt32(59, InitOptionsWord, "Время останова измерения по времени", "мкс такты");
            R_TimeMeasStopTime.MathСoefficient = 50000;
            R_TimeMeasStopTime.MathActionWithVariable = VariableMathAction.MathDiv;
            R_TimeMeasStopTime.FunctionCodeRead = 3;
            R_TimeMeasStopTime.FunctionCodeWrite = 6;

            // This variable is configured here but is not added to G_AutoUpdating below, so group
            // polling does not refresh it.
            R_StatusOfInputs = new SlaveVarInt16(61, InitOptionsWord, "Состояние входов");
            R_StatusOfInputs.FunctionCodeRead = 3;
            R_StatusOfInputs.FunctionCodeWrite = 6;

            // The group collects the nine variables added below. Registering it in the base
            // AutoUpdateGroups collection is what includes it in automatic updating.
            G_AutoUpdating = new TimeUpdatingGroup("Группа параметров старт-стоп модуля");
            G_AutoUpdating.Add(R_ModuleType);
            G_AutoUpdating.Add(R_State);
            G_AutoUpdating.Add(R_MeasurementTime);
            G_AutoUpdating.Add(R_InputInversion);
            G_AutoUpdating.Add(R_PotentialSignal);
            G_AutoUpdating.Add(R_StartEntry);
            G_AutoUpdating.Add(R_StopEntry);
            G_AutoUpdating.Add(R_AntiBounce);
            G_AutoUpdating.Add(R_TimeMeasStopTime);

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
        /// Declared after the methods, yet already set when LoadMap uses it. This is because C#
        /// runs field initializers before any base constructor runs.
        /// </summary>
        private readonly VariableInitOptions InitOptionsWord = new ModBusSlaveVariableInitOptions(SegmentCellType.Word, ByteOrderType.BE_87654321);
    }
}

/*
 * Maps the main module onto seven signed 16-bit Modbus registers: the module type at 0, unit and
 * zero durations at 3 and 4, the output state at 5, and link parameters at 47 to 49. All seven are
 * read with function 3, and all except the module type are written with 6. All share
 * InitOptionsByte and are polled through one time-updating group registered in AutoUpdateGroups.
 * The defaults select Modbus RTU over a 9600 baud 8N1 serial line.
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
    /// <summary>
    /// Основной модуль
    /// </summary>
    [Serializable]
    public class ModuleMainDevice : SlaveDevice
    {
        #region Объявление переменных

        /// <summary>
        /// Each field is assigned in LoadMap, so all are null until it runs.
        /// </summary>
        public SlaveVarInt16 R_ModuleType;
        public SlaveVarInt16 R_UnitDuration;
        public SlaveVarInt16 R_ZeroDuration;
        public SlaveVarInt16 R_OutputStatus;
        public SlaveVarInt16 R_ExchangeRate;
        public SlaveVarInt16 R_NetworkAddress;
        public SlaveVarInt16 R_LogicalAddress;

        #endregion

        #region Объявление групп

        public TimeUpdatingGroup G_AutoUpdating;

        #endregion

        #region Инициализация переменных

        protected override void LoadMap()
        {
            // Address 0 is the only variable without a write function code, so the module type is
            // read-only.
            R_ModuleType = new SlaveVarInt16(0, InitOptionsByte, "Тип модуля");
            R_ModuleType.FunctionCodeRead = 3;

            R_UnitDuration = new SlaveVarInt16(3, InitOptionsByte, "Длительность единицы");
            R_UnitDuration.FunctionCodeRead = 3;
            R_UnitDuration.FunctionCodeWrite = 6;

            R_ZeroDuration = new SlaveVarInt16(4, InitOptionsByte, "Длительность нуля");
            R_ZeroDuration.FunctionCodeRead = 3;
            R_ZeroDuration.FunctionCodeWrite = 6;

            R_OutputStatus = new SlaveVarInt16(5, InitOptionsByte, "Состояние выходов");
            R_OutputStatus.FunctionCodeRead = 3;
            R_OutputStatus.FunctionCodeWrite = 6;

            // The link parameters jump to 47 to 49; addresses 6 to 46 are not mapped by this
            // class.
            R_ExchangeRate = new SlaveVarInt16(47, InitOptionsByte, "Скорость обмена");
            R_ExchangeRate.FunctionCodeRead = 3;
            R_ExchangeRate.FunctionCodeWrite = 6;

            R_NetworkAddress = new SlaveVarInt16(48, InitOptionsByte, "Сетевой адрес");
            R_NetworkAddress.FunctionCodeRead = 3;
            R_NetworkAddress.FunctionCodeWrite = 6;

            R_LogicalAddress = new SlaveVarInt16(49, InitOptionsByte, "Логический адрес");
            R_LogicalAddress.FunctionCodeRead = 3;
            R_LogicalAddress.FunctionCodeWrite = 6;

            // Every one of the seven variables goes into this group, so each refresh covers the
            // whole map.
            G_AutoUpdating = new TimeUpdatingGroup("Группа параметров старт-стоп модуля");
            G_AutoUpdating.Add(R_ModuleType);
            G_AutoUpdating.Add(R_UnitDuration);
            G_AutoUpdating.Add(R_ZeroDuration);
            G_AutoUpdating.Add(R_OutputStatus);
            G_AutoUpdating.Add(R_ExchangeRate);
            G_AutoUpdating.Add(R_NetworkAddress);
            G_AutoUpdating.Add(R_LogicalAddress);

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
        /// Uses word cells with BE_87654321 byte order and is shared by all seven variables.
        /// </summary>
        public readonly VariableInitOptions InitOptionsByte = new ModBusSlaveVariableInitOptions(SegmentCellType.Word, ByteOrderType.BE_87654321);
    }
}

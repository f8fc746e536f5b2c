/*
 * Describes a Modbus RTU module on a 9600-baud serial line with 8 data bits, no parity and one
 * stop bit, whose map holds a single 16-bit register at address 0.
 */
using System;
using System.IO.Ports;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Devices.Modules
{
    [Serializable]
    public class ModuleTemperatureDevice : SlaveDevice
    {
        /// <summary>
        /// Shared read options passed to the variable built in LoadMap: word-sized cells with the
        /// BE_87654321 byte order.
        /// </summary>
        public readonly VariableInitOptions InitOptionsByte = new ModBusSlaveVariableInitOptions(SegmentCellType.Word, ByteOrderType.BE_87654321);
        public SlaveVarInt16 R_ModuleType;

        protected override void LoadMap()
        {
            R_ModuleType = new SlaveVarInt16(0, InitOptionsByte, "Тип модуля");
            // Modbus function code 3 is Read Holding Registers, so the module type is read from
            // holding register 0.
            R_ModuleType.FunctionCodeRead = 3;
        }

        public override AProtocol GetDefaultProtocol()
        {
            return new ModbusRTUProtocol();
        }

        public override LinkChannelSettingsA GetDefaultChannelSettings()
        {
            return new LinkChannelSettingsSerialPort(9600, Parity.None, StopBits.One, 8);
        }


    }
}

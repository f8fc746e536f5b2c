/*
 * Declares a device that adds no variables of its own and defaults to Modbus RTU over a 9600-baud
 * serial line with 8 data bits, no parity and one stop bit.
 */
using System;
using System.IO.Ports;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;

namespace UniversalDeviceManager.Devices.Modules
{
    [Serializable]
    public class ModuleMFIDevice : SlaveDevice
    {

        /// <summary>
        /// Left empty, so this class registers no variables.
        /// </summary>
        protected override void LoadMap()
        {
        }

        public override AProtocol GetDefaultProtocol() {
            return new ModbusRTUProtocol();
        }
        public override LinkChannelSettingsA GetDefaultChannelSettings() {
            return new LinkChannelSettingsSerialPort(9600, Parity.None, StopBits.One, 8);
        }
    }
}

/*
 * Builds slave devices by class name or by type and gives them default serial-port settings. A
 * static constructor indexes every type name in the executing assembly once, and name lookups and
 * CreateDeviceOrNull resolve through that index. The two Create methods set SerialNumber and
 * IOTimings, then the connection configuration, whose protocol comes from the device's
 * GetDefaultProtocol.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Reflection;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.IO.Settings;

namespace UniversalDeviceManager
{
    public static class Device
    {
        /// <summary>
        /// Maps a simple type name to its namespace. When two namespaces hold the same name, only
        /// the one met first during GetTypes is kept.
        /// </summary>
        private static Dictionary<String, String> _keyValuePairs;
        
        static Device()
        {
            _keyValuePairs = new Dictionary<string, string>();
            foreach (Type type in Assembly.GetExecutingAssembly().GetTypes())
            { 
                if(!_keyValuePairs.ContainsKey(type.Name))
                {
                    _keyValuePairs.Add(type.Name, type.Namespace);
                }
            }
        }

        /// <summary>
        /// Returns null for names not in the map. Otherwise Type.GetType gets
        /// "Namespace.ClassName", which is not assembly-qualified, so it is searched in the calling
        /// assembly and the core library.
        /// </summary>
        public static Type? GetDeviceTypeOrNull(string className)
        {
            if (_keyValuePairs.ContainsKey(className))
            {
                return Type.GetType(_keyValuePairs[className] + "." + className);
            }
            return null;
        }

        public static SlaveDevice? CreateDeviceOrNull(string className)
        {
            var type = GetDeviceTypeOrNull(className);
            if (type == null) return null;
            // Activator needs a public parameterless constructor and throws without one. A
            // resolved type that is not a SlaveDevice yields null through the as cast.
            return Activator.CreateInstance(type) as SlaveDevice;
        }

        public static TDevice Create<TDevice>(string serialNumber, string com, int baudrate = 9600, Parity parity = Parity.None,
            StopBits stopBits = StopBits.One, ushort datsBits = 8)
            where TDevice : SlaveDevice, new()
        {
            TDevice deviceDesr = new TDevice
            {
                SerialNumber = serialNumber,
                IOTimings = new SlaveIOTimings
                {
                    MaxWaitAnswerMS = 2000,
                    MinimumTimeToProcessRequestMS = 100,
                    PacketToPacketIntervalMS = 100
                }
            };

            // This line must stay after SerialNumber and IOTimings are set.
            deviceDesr.SetConfiguration(new SlaveDeviceConnectionInfo
            {
                LinkChannelSettings = new LinkChannelSettingsSerialPort(com, baudrate, parity, stopBits, datsBits) { IsEcho = baudrate == 600 },
                ProtocolData = deviceDesr.GetDefaultProtocol(),
            });

            return deviceDesr;
        }

        /// <summary>
        /// Applies the same defaults as the generic overload to an existing instance, overwriting
        /// its SerialNumber, IOTimings and configuration. IsEcho is true only at 600 baud, so the
        /// default 9600 leaves it false.
        /// </summary>
        public static void Create(SlaveDevice device, string serialNumber, string com, int baudrate = 9600, Parity parity = Parity.None,
            StopBits stopBits = StopBits.One, ushort datsBits = 8)
        {
            device.SerialNumber = serialNumber;
            device.IOTimings = new SlaveIOTimings
            {
                MaxWaitAnswerMS = 2000,
                MinimumTimeToProcessRequestMS = 100,
                PacketToPacketIntervalMS = 100
            };

            device.SetConfiguration(new SlaveDeviceConnectionInfo
            {
                LinkChannelSettings =
                    new LinkChannelSettingsSerialPort(com, baudrate, parity, stopBits, datsBits)
                    {
                        IsEcho = baudrate == 600
                    }, 
                ProtocolData = device.GetDefaultProtocol(),
            });
        }
    }
}

/*
 * Defines the argument bundle used to build archive read commands, plus an extension that picks a
 * device's network number either from its explicit setting or from its serial number.
 */
using System;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Protocol
{
    public struct MakeReadArchiveCmdArg
    {
        public SlaveDevice Device;
        public UInt32 FunctionCode;
        public UInt32 Mask;
        public VariablePeriodType ArchiveType;
        public DateTime StartTime;
        public DateTime EndTime;

        /// <summary>
        /// Starts with no function code or mask, the HalfAnHour archive type and both times at tick
        /// zero, so callers set only the fields they need.
        /// </summary>
        public static MakeReadArchiveCmdArg GetDefault(SlaveDevice device)
        {
            MakeReadArchiveCmdArg result = new MakeReadArchiveCmdArg();
            result.Device = device;
            result.FunctionCode = 0;
            result.Mask = 0;
            result.ArchiveType = VariablePeriodType.HalfAnHour;
            result.StartTime = new DateTime(0);
            result.EndTime = new DateTime(0);
            return result;
        }
    }

    public static class ProtocolUtility
    {
        /// <summary>
        /// An explicit network number always wins; otherwise one is derived from the serial
        /// number under Auto addressing.
        /// </summary>
        public static byte? GetAutoNetworkOrNull(this SlaveDevice device)
        {
            if(device.NetworkNumber != null)
            {
                return device.NetworkNumber.Value;
            }

            if(device.TypeOfNetworkAddressing != TypeOfNetworkAddressing.Auto)
            {
                return null;
            }

            byte value;
            // Only serial numbers that parse as a number from 0 to 255 qualify: "17" gives 17,
            // while "300" or "A1" give null.
            if (!byte.TryParse(device.SerialNumber, out value))
            {
                return null;
            }

            return value;
        }
    }
}

// TB7 part of the device stand-in (see StandIn.cs): a stand-in for the field devices, not a device.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static DeviceStandIn.StandIn;

namespace DeviceStandIn
{
    public sealed partial class StandInDevice
    {
        /// <summary>
        /// TB7 archive records by archive type ("0" hour, "1" day, "2" month) and record time
        /// "yyyy-MM-ddTHH:mm": the record's registers from 2740 as hex, starting with its own date
        /// MM dd hh YY.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> Tb7Archive { get; set; } = new Dictionary<string, Dictionary<string, string>>();
    }

    /// <summary>
    /// TB7 heat computer: plain Modbus RTU (see ModbusRtuAnswerer) plus its archive window. Writing
    /// the block request (fc 16, 4 registers from 99: MM dd hh YY ss mm, archive type big-endian)
    /// puts the matching record into the holding registers from 2740, or zeros when there is none.
    /// </summary>
    public sealed class Tb7Answerer : IProtocolAnswerer
    {
        const int BlockRequest = 99;
        const int RecordAddress = 2740;

        public string Name => "TB7";

        public byte[] Answer(StandInDevice device, byte[] req)
        {
            if (req.Length < 8 || !CrcOk(req) || req[0] != device.NetworkNumber) return null;
            if (req[1] != 16 || (req[2] << 8 | req[3]) != BlockRequest || req.Length != 17 || req[6] != 8)
                return ModbusRtuAnswerer.Modbus(device, req);

            var block = req.Skip(7).Take(8).ToArray();
            var records = device.Tb7Archive.TryGetValue((block[6] << 8 | block[7]).ToString(CultureInfo.InvariantCulture), out var r) ? r : new Dictionary<string, string>();
            string record = null;
            try
            {
                var time = new DateTime(2000 + block[3], block[0], block[1], block[2], block[5], block[4]);
                record = records.FirstOrDefault(kv => DateTime.Parse(kv.Key, CultureInfo.InvariantCulture) == time).Value;
            }
            catch (ArgumentOutOfRangeException) { }
            var window = device.HoldingRegisters.Keys.FirstOrDefault(k => StandInTable.ParseKey(k) == RecordAddress) ?? RecordAddress.ToString(CultureInfo.InvariantCulture);
            int length = device.Tb7Archive.Values.SelectMany(v => v.Values).Select(v => StandInTable.ParseHex(v).Length).DefaultIfEmpty(0).Max();
            device.HoldingRegisters[window] = record ?? Convert.ToHexString(new byte[length]);
            device.HoldingRegisters[device.HoldingRegisters.Keys.FirstOrDefault(k => StandInTable.ParseKey(k) == BlockRequest) ?? BlockRequest.ToString(CultureInfo.InvariantCulture)] = Convert.ToHexString(block);
            return WithCrc(req.Take(6).ToArray());
        }
    }
}

// BKT7 part of the device stand-in (see StandIn.cs): a stand-in for the field devices, not a device.
// It plays the vendor registers that the library's BKT7 tasks use (002_UniversalDeviceManager/src/
// Transactions/BKT7ProtocolUtilites.cs and the BKT7Device* task files) on Modbus RTU framing.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Serialization;
using static DeviceStandIn.StandIn;

namespace DeviceStandIn
{
    public sealed partial class StandInDevice
    {
        /// <summary>
        /// BKT7 data elements keyed by 4-byte element address ("0x40000000"): value hex bytes in wire
        /// order. The parameter list (fc 3 from 0x3FFC) names each with its size, the value length.
        /// </summary>
        public Dictionary<string, string> Bkt7Elements { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// BKT7 element properties, not in the parameter list, keyed like Bkt7Elements: a unit is a
        /// 2-byte little-endian length and that many code page 866 bytes, a number of decimals one byte.
        /// </summary>
        public Dictionary<string, string> Bkt7Properties { get; set; } = new Dictionary<string, string>();

        /// <summary>BKT7 quality byte sent after each value, keyed like Bkt7Elements; 0xC0 (good) when absent.</summary>
        public Dictionary<string, string> Bkt7Qualities { get; set; } = new Dictionary<string, string>();

        /// <summary>Archive bounds (fc 3 from 0x3FF6), "yyyy-MM-ddTHH:mm": first hour record, end, first month record.</summary>
        public string Bkt7ArchiveStartHour { get; set; }
        public string Bkt7ArchiveEnd { get; set; }
        public string Bkt7ArchiveStartMonthly { get; set; }

        /// <summary>Archive records keyed by their time "yyyy-MM-ddTHH:mm": element address to value hex.</summary>
        public Dictionary<string, Dictionary<string, string>> Bkt7Archive { get; set; } = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>Runtime state: the element list last written to 0x3FFF.</summary>
        [JsonIgnore]
        public List<uint> Bkt7Selected { get; set; } = new List<uint>();

        /// <summary>Runtime state: value type written to 0x3FFD (0 hour, 1 day, 2 month archive; 5 current values).</summary>
        [JsonIgnore]
        public byte Bkt7ValueType { get; set; } = 5;

        /// <summary>Runtime state: archive record time written to 0x3FFB.</summary>
        [JsonIgnore]
        public DateTime Bkt7RecordTime { get; set; }
    }

    /// <summary>
    /// BKT7 heat computer: Modbus RTU framing (see ModbusRtuAnswerer), each request led by the two
    /// FF bytes of its preamble, which the CRC does not cover. Vendor registers:
    /// fc 16 to 0x3FFF = element list (6 bytes each: address LE, size LE), to 0x3FFD = value type,
    /// to 0x3FFB = archive record time (DD MM YY hh; no such record: exception, fc 0x90);
    /// fc 3 from 0x3FFC = parameter list, from 0x3FFE = each listed value followed by its quality
    /// C0 00, from 0x3FF6 = archive bounds (3 x DD MM YY hh). Other addresses are plain Modbus registers.
    /// </summary>
    public sealed class Bkt7Answerer : IProtocolAnswerer
    {
        const byte QualityGood = 0xC0;
        const byte ValueTypeCurrent = 5;

        public string Name => "BKT7";

        public byte[] Answer(StandInDevice device, byte[] req)
        {
            if (req.Length >= 2 && req[0] == 0xFF && req[1] == 0xFF)
                req = req.Skip(2).ToArray();
            if (req.Length < 8 || !CrcOk(req) || req[0] != device.NetworkNumber) return null;
            int start = req[2] << 8 | req[3];
            if (req[1] == 16 && (start == 0x3FFF || start == 0x3FFD || start == 0x3FFB))
            {
                if (req.Length != 9 + req[6]) return null;
                return Write(device, req, start, req.Skip(7).Take(req[6]).ToArray());
            }
            if (req[1] == 3 && req.Length == 8 && (start == 0x3FFC || start == 0x3FFE || start == 0x3FF6))
            {
                var data = Read(device, start);
                return data == null ? ModbusRtuAnswerer.Exception(req, ModbusRtuAnswerer.ExIllegalAddress) : ModbusRtuAnswerer.Reply(req, data);
            }
            return ModbusRtuAnswerer.Modbus(device, req);
        }

        static byte[] Write(StandInDevice dev, byte[] req, int start, byte[] data)
        {
            switch (start)
            {
                case 0x3FFF:
                    if (data.Length % 6 != 0) return ModbusRtuAnswerer.Exception(req, ModbusRtuAnswerer.ExIllegalValue);
                    dev.Bkt7Selected = Enumerable.Range(0, data.Length / 6).Select(i => BitConverter.ToUInt32(data, 6 * i)).ToList();
                    break;
                case 0x3FFD:
                    if (data.Length != 2 || (data[0] > 2 && data[0] != ValueTypeCurrent)) return ModbusRtuAnswerer.Exception(req, ModbusRtuAnswerer.ExIllegalValue);
                    dev.Bkt7ValueType = data[0];
                    break;
                default: // 0x3FFB
                    if (data.Length != 4) return ModbusRtuAnswerer.Exception(req, ModbusRtuAnswerer.ExIllegalValue);
                    DateTime time;
                    try { time = new DateTime(2000 + data[2], data[1], data[0], data[3], 0, 0); }
                    catch (Exception) { return ModbusRtuAnswerer.Exception(req, ModbusRtuAnswerer.ExIllegalValue); }
                    if (Record(dev, time) == null) return ModbusRtuAnswerer.Exception(req, ModbusRtuAnswerer.ExIllegalAddress);
                    dev.Bkt7RecordTime = time;
                    break;
            }
            return WithCrc(req.Take(6).ToArray());
        }

        static byte[] Read(StandInDevice dev, int start)
        {
            var data = new List<byte>();
            switch (start)
            {
                case 0x3FFC:
                    foreach (var kv in dev.Bkt7Elements)
                    {
                        data.AddRange(BitConverter.GetBytes(StandInTable.ParseKey(kv.Key)));
                        data.AddRange(BitConverter.GetBytes((ushort)StandInTable.ParseHex(kv.Value).Length));
                    }
                    break;
                case 0x3FFE:
                    var values = dev.Bkt7ValueType == ValueTypeCurrent ? null : Record(dev, dev.Bkt7RecordTime);
                    foreach (var element in dev.Bkt7Selected)
                    {
                        var v = values != null
                            ? StandInDevice.Get(values, element)
                            : StandInDevice.Get(dev.Bkt7Elements, element) ?? StandInDevice.Get(dev.Bkt7Properties, element);
                        if (v == null) return null;
                        data.AddRange(v);
                        data.Add(StandInDevice.Get(dev.Bkt7Qualities, element)?[0] ?? QualityGood);
                        data.Add(0);
                    }
                    break;
                default: // 0x3FF6
                    foreach (var t in new[] { dev.Bkt7ArchiveStartHour, dev.Bkt7ArchiveEnd, dev.Bkt7ArchiveStartMonthly })
                    {
                        if (string.IsNullOrEmpty(t)) return null;
                        var d = DateTime.Parse(t, CultureInfo.InvariantCulture);
                        data.AddRange(new[] { (byte)d.Day, (byte)d.Month, (byte)(d.Year - 2000), (byte)d.Hour });
                    }
                    break;
            }
            return data.Count > 250 ? null : data.ToArray();
        }

        static Dictionary<string, string> Record(StandInDevice dev, DateTime time) =>
            dev.Bkt7Archive.FirstOrDefault(kv => DateTime.Parse(kv.Key, CultureInfo.InvariantCulture) == time).Value;
    }
}

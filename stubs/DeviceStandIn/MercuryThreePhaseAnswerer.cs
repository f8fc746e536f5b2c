// Mercury three-phase part of the device stand-in (see StandIn.cs): a stand-in, not a device.
// It answers the way the library's MercuryThreePhaseProtocol and its archive tasks expect.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static DeviceStandIn.StandIn;
using static DeviceStandIn.MercuryOnePhaseAnswerer;

namespace DeviceStandIn
{
    public sealed partial class StandInDevice
    {
        /// <summary>Mercury three-phase answers: request bytes between address and CRC, fc and params ("050000",
        /// "0803") -> answer data, hex in wire order. Clock (fc 4 00) and last-record info (fc 8 13) are built here.</summary>
        public Dictionary<string, string> Mercury3Answers { get; set; } = new Dictionary<string, string>();

        /// <summary>Mercury three-phase energy archive: "yyyy-MM" (fc 5 array 3, fc 0x18 month) or "yyyy-MM-dd"
        /// (fc 0x18 day) -> five 16-byte records A+ A- R+ R-: all tariffs, then tariffs 1-4.</summary>
        public Dictionary<string, string[]> Mercury3EnergyArchive { get; set; } = new Dictionary<string, string[]>();

        /// <summary>Mercury three-phase power profile: "yyyy-MM-ddTHH:mm" -> 8 bytes P+ P- Q+ Q-, 2 bytes each in
        /// wire order. Laid out in time order, 16 bytes a record from address 0 of memory 3.</summary>
        public Dictionary<string, string> Mercury3Profile { get; set; } = new Dictionary<string, string>();

        /// <summary>Integration period of the power profile, minutes.</summary>
        public byte Mercury3ProfilePeriod { get; set; } = 30;

        /// <summary>Level 2 password (hex, 6 bytes); Password is level 1. Empty Password: the channel needs no opening.</summary>
        public string Mercury3AdminPassword { get; set; } = "020202020202";

        [System.Text.Json.Serialization.JsonIgnore]
        public bool Mercury3ChannelOpen { get; set; }
    }

    /// <summary>
    /// Mercury three-phase: request addr fc [params] CRC16 (CRC-16/MODBUS, low byte first), the
    /// address derived from the serial number (its last digits, at most 240). Answer addr data CRC16,
    /// or addr status CRC16 for commands and refusals. Silent on a bad CRC or a foreign address.
    /// </summary>
    public sealed class MercuryThreePhaseAnswerer : IProtocolAnswerer
    {
        // Status bytes (library: ProtocolMercuryThreePhaseUtilits.GetErrorCode).
        public const byte StatusOk = 0x00;
        public const byte StatusBadRequest = 0x01;   // no such command or parameter
        public const byte StatusClosed = 0x05;       // channel not open (wrong password)

        const int RecordStride = 16;

        public string Name => "MercuryThreePhase";

        public byte[] Answer(StandInDevice dev, byte[] req)
        {
            if (req.Length < 4 || !CrcOk(req) || req[0] != Address(dev.Serial)) return null;
            byte fc = req[1];
            var p = req.Skip(2).Take(req.Length - 4).ToArray();
            bool free = string.IsNullOrEmpty(dev.Password);
            switch (fc)
            {
                case 0x00: // channel test
                    return Status(req, StatusOk);
                case 0x01: // open: level, password (6 bytes)
                {
                    if (p.Length != 7) return Status(req, StatusBadRequest);
                    var pw = p[0] == 1 ? dev.Password : p[0] == 2 ? dev.Mercury3AdminPassword : null;
                    dev.Mercury3ChannelOpen = free || (pw != null && StandInTable.ParseHex(pw).SequenceEqual(p.Skip(1)));
                    return Status(req, dev.Mercury3ChannelOpen ? StatusOk : StatusClosed);
                }
                case 0x02: // close
                    dev.Mercury3ChannelOpen = false;
                    return Status(req, StatusOk);
            }
            if (!free && !dev.Mercury3ChannelOpen) return Status(req, StatusClosed);

            var key = Convert.ToHexString(req, 1, req.Length - 3);
            var fixedAnswer = dev.Mercury3Answers.FirstOrDefault(kv => Norm(kv.Key) == key).Value;
            if (fixedAnswer != null) return Data(req, StandInTable.ParseHex(fixedAnswer));

            byte[] data = null;
            if (fc == 0x04 && p.Length == 1 && p[0] == 0x00)
                data = Clock(dev.Now());
            else if (fc == 0x05 && p.Length == 2 && p[0] >> 4 == 3)
                data = MonthEnergy(dev, p[0] & 0x0F, p[1]);
            else if (fc == 0x18 && p.Length == 5 && p[0] <= 1)
                data = DayMonthEnergy(dev, p[0] == 0, p[1], p[2], p[3], p[4]);
            else if (fc == 0x06 && p.Length == 4 && p[0] == 0x03)
                data = Memory(dev).Skip(p[1] << 8 | p[2]).Concat(new byte[256]).Take(p[3]).ToArray();
            else if (fc == 0x08 && p.Length == 1 && p[0] == 0x13)
                data = LastRecordInfo(dev);
            return data == null ? Status(req, StatusBadRequest) : Data(req, data);
        }

        /// <summary>Network address from the serial number: itself up to 240, else leading digits dropped until
        /// it is at most 240, 0 then giving 1.</summary>
        public static byte Address(uint serial)
        {
            if (serial <= 240) return (byte)serial;
            var digits = serial.ToString(CultureInfo.InvariantCulture);
            while (digits.Length > 1 && uint.Parse(digits, CultureInfo.InvariantCulture) > 240)
                digits = digits.Substring(1);
            uint a = uint.Parse(digits, CultureInfo.InvariantCulture);
            return (byte)(a == 0 ? 1 : a);
        }

        static string Norm(string hex) => hex.Replace(" ", "").Replace("-", "").ToUpperInvariant();

        /// <summary>ss mm hh day-of-week DD MM YY season, BCD.</summary>
        static byte[] Clock(DateTime t) =>
            new[] { t.Second, t.Minute, t.Hour, (int)t.DayOfWeek, t.Day, t.Month, t.Year % 100, 1 }.Select(ToBcd).ToArray();

        /// <summary>fc 5, array 3: energy at the start of a month (no year given: the latest such month not after the clock).</summary>
        static byte[] MonthEnergy(StandInDevice dev, int month, int tariff)
        {
            var now = dev.Now();
            var key = dev.Mercury3EnergyArchive.Keys
                .Where(k => k.Length == 7 && DateTime.TryParseExact(k, "yyyy-MM", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) && d.Month == month && d <= now)
                .OrderByDescending(k => k, StringComparer.Ordinal).FirstOrDefault();
            return key == null ? null : Tariff(dev.Mercury3EnergyArchive[key], tariff);
        }

        /// <summary>fc 0x18: energy of a day or a month, date DD MM YY in BCD.</summary>
        static byte[] DayMonthEnergy(StandInDevice dev, bool day, byte dd, byte mm, byte yy, int tariff)
        {
            var key = day
                ? $"20{FromBcd(yy):D2}-{FromBcd(mm):D2}-{FromBcd(dd):D2}"
                : $"20{FromBcd(yy):D2}-{FromBcd(mm):D2}";
            return dev.Mercury3EnergyArchive.TryGetValue(key, out var records) ? Tariff(records, tariff) : null;
        }

        static byte[] Tariff(string[] records, int tariff) =>
            tariff < records.Length ? StandInTable.ParseHex(records[tariff]) : null;

        static List<KeyValuePair<DateTime, byte[]>> Profile(StandInDevice dev) => dev.Mercury3Profile
            .Select(kv => new KeyValuePair<DateTime, byte[]>(DateTime.Parse(kv.Key, CultureInfo.InvariantCulture), StandInTable.ParseHex(kv.Value)))
            .OrderBy(kv => kv.Key).ToList();

        /// <summary>Memory 3: records of 16 bytes: status, hh mm DD MM YY (BCD), period, values, one spare byte.</summary>
        static byte[] Memory(StandInDevice dev)
        {
            var memory = new List<byte>();
            foreach (var record in Profile(dev))
            {
                var t = record.Key;
                memory.Add(0x00);
                memory.AddRange(new[] { t.Hour, t.Minute, t.Day, t.Month, t.Year % 100 }.Select(ToBcd));
                memory.Add(dev.Mercury3ProfilePeriod);
                memory.AddRange(record.Value);
                while (memory.Count % RecordStride != 0) memory.Add(0x00);
            }
            return memory.ToArray();
        }

        /// <summary>fc 8 13: address of the last record (most significant first), status, hh mm DD MM YY (BCD), period.</summary>
        static byte[] LastRecordInfo(StandInDevice dev)
        {
            var records = Profile(dev);
            if (records.Count == 0) return new byte[9];
            int address = (records.Count - 1) * RecordStride;
            var t = records[records.Count - 1].Key;
            return new[] { (byte)(address >> 8), (byte)address, (byte)0x00 }
                .Concat(new[] { t.Hour, t.Minute, t.Day, t.Month, t.Year % 100 }.Select(ToBcd))
                .Concat(new[] { dev.Mercury3ProfilePeriod }).ToArray();
        }

        static byte[] Status(byte[] req, byte status) => WithCrc(new[] { req[0], status });

        static byte[] Data(byte[] req, byte[] data) => WithCrc(new[] { req[0] }.Concat(data).ToArray());
    }
}

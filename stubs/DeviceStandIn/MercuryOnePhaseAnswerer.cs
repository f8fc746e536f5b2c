// Mercury one-phase part of the device stand-in (see StandIn.cs): a stand-in, not a device.
// It answers the way the library's MercuryOnePhaseProtocol and its archive tasks expect.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static DeviceStandIn.StandIn;

namespace DeviceStandIn
{
    public sealed partial class StandInDevice
    {
        /// <summary>Mercury one-phase reads: command byte ("0x63" or "99") -> answer data, hex in wire order.
        /// The clock (0x21) is built from Clock when the table has no entry for it.</summary>
        public Dictionary<string, string> Mercury1Reads { get; set; } = new Dictionary<string, string>();

        /// <summary>Mercury one-phase energy archive (command 0x37, n48 00 day, 01 month): "yyyy-MM-dd" or
        /// "yyyy-MM" -> 16 bytes, tariffs 1-4 as 4-byte BCD.</summary>
        public Dictionary<string, string> Mercury1EnergyArchive { get; set; } = new Dictionary<string, string>();

        /// <summary>Mercury one-phase half-hour power (command 0x37, n48 0x10-0x15, one 4-hour block each):
        /// "yyyy-MM-ddTHH:mm", the end of the half hour -> 2 bytes, low byte first. Absent: 00 00.</summary>
        public Dictionary<string, string> Mercury1PowerArchive { get; set; } = new Dictionary<string, string>();

        /// <summary>Fault for tests: one-phase answers go out with a broken CRC, as over a noisy line.</summary>
        public bool Mercury1BadCrc { get; set; }
    }

    /// <summary>
    /// Mercury one-phase: request serial(4, binary, most significant first) cmd [param] CRC16;
    /// answer serial cmd data CRC16 (CRC-16/MODBUS, low byte first). Reads carry no param; archive
    /// requests carry n48 DD MM YY (BCD). Silent on a bad CRC, a foreign serial or an unknown request.
    /// </summary>
    public sealed class MercuryOnePhaseAnswerer : IProtocolAnswerer
    {
        const byte CmdClock = 0x21;
        const byte CmdArchive = 0x37;

        public string Name => "MercuryOnePhase";

        public byte[] Answer(StandInDevice device, byte[] req)
        {
            if (req.Length < 7 || !CrcOk(req) || !Serial(device.Serial).SequenceEqual(req.Take(4))) return null;
            byte cmd = req[4];
            byte[] data;
            if (req.Length == 7)
                data = StandInDevice.Get(device.Mercury1Reads, cmd) ?? (cmd == CmdClock ? Clock(device.Now()) : null);
            else if (req.Length == 11 && cmd == CmdArchive)
                data = Archive(device, req[5], req.Skip(6).Take(3).ToArray());
            else
                return null;
            if (data == null) return null;

            var answer = WithCrc(req.Take(5).Concat(data).ToArray());
            if (device.Mercury1BadCrc) answer[answer.Length - 1] ^= 0xFF;
            return answer;
        }

        static byte[] Serial(uint serial) => new[] { (byte)(serial >> 24), (byte)(serial >> 16), (byte)(serial >> 8), (byte)serial };

        /// <summary>Clock as "NN-hh-mm-ss-dd-MM-yy" in BCD: day of week, time, date.</summary>
        static byte[] Clock(DateTime t) =>
            new[] { (int)t.DayOfWeek, t.Hour, t.Minute, t.Second, t.Day, t.Month, t.Year % 100 }.Select(ToBcd).ToArray();

        static byte[] Archive(StandInDevice dev, byte n48, byte[] ddmmyy)
        {
            DateTime date;
            try { date = new DateTime(2000 + FromBcd(ddmmyy[2]), FromBcd(ddmmyy[1]), FromBcd(ddmmyy[0])); }
            catch (ArgumentOutOfRangeException) { return null; }

            if (n48 == 0x00 || n48 == 0x01)
            {
                // Energy record: 16 bytes of tariffs and the record's date; an absent record has the date FF FF FF.
                if (n48 == 0x01) date = new DateTime(date.Year, date.Month, 1);
                var key = date.ToString(n48 == 0x00 ? "yyyy-MM-dd" : "yyyy-MM", CultureInfo.InvariantCulture);
                var found = dev.Mercury1EnergyArchive.TryGetValue(key, out var hex);
                var values = found ? StandInTable.ParseHex(hex) : new byte[16];
                var stamp = found ? new[] { date.Day, date.Month, date.Year % 100 }.Select(ToBcd) : new byte[] { 0xFF, 0xFF, 0xFF };
                return values.Concat(stamp).ToArray();
            }
            if (n48 >= 0x10 && n48 <= 0x15)
            {
                // Power block: 8 half hours of the 4-hour block, each 2 bytes of power and 2 service bytes.
                var data = new List<byte>();
                var blockStart = date.AddHours(4 * (n48 - 0x10));
                for (int k = 0; k < 8; k++)
                {
                    var key = blockStart.AddMinutes(30 * (k + 1)).ToString("yyyy-MM-ddTHH:mm", CultureInfo.InvariantCulture);
                    data.AddRange(dev.Mercury1PowerArchive.TryGetValue(key, out var hex) ? StandInTable.ParseHex(hex) : new byte[2]);
                    data.AddRange(new byte[2]);
                }
                return data.ToArray();
            }
            return null;
        }

        internal static byte ToBcd(int v) => (byte)(((v / 10) << 4) | (v % 10));

        internal static int FromBcd(byte b) => (b >> 4) * 10 + (b & 0x0F);
    }
}

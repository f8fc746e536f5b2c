// BelnoVex (VisT heat meter) part of the device stand-in (see StandIn.cs): a stand-in, not a device.
// Requests and answers are the ones 002_UniversalDeviceManager/src/Protocol/BelnoVexProtocol.cs,
// BelnoVexUtilites.cs and Transactions/BelnoVexReadArchiveTask.cs build and parse; they are built
// and read here with this file's own code.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;

namespace DeviceStandIn
{
    public sealed partial class StandInDevice
    {
        /// <summary>BelnoVex table (protocol "BelnoVex"); Serial is the number that CALL n names (at most 255).</summary>
        public BelnoVexTable BelnoVex { get; set; } = new BelnoVexTable();
    }

    public sealed class BelnoVexTable
    {
        /// <summary>VER: the raw version (the library shows it divided by 100).</summary>
        public uint Version { get; set; }

        /// <summary>The virtual devices (channels) VDN n, &gt; and &lt; select; the first is channel 0.</summary>
        public List<BelnoVexChannel> Channels { get; set; } = new List<BelnoVexChannel>();

        /// <summary>Runtime: true from CALL with this device's number until END or a CALL of another number.</summary>
        [JsonIgnore]
        public bool Called { get; set; }

        [JsonIgnore]
        public int Channel { get; set; }

        /// <summary>Runtime: the archive pointer, in records back from the newest (0 = newest).</summary>
        [JsonIgnore]
        public int Pointer { get; set; }

        /// <summary>Runtime: verification accumulation between START and STOP.</summary>
        [JsonIgnore]
        public bool Accumulating { get; set; }
    }

    public sealed class BelnoVexChannel
    {
        /// <summary>
        /// /MON groups by letter ("G" totals, "C" current values): values by mask bit ("0x01"), each
        /// the value's bytes big-endian followed by its precision byte (value / 10^precision).
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> Mon { get; set; } = new Dictionary<string, Dictionary<string, string>>();

        public BelnoVexArchive Archive { get; set; }
    }

    public sealed class BelnoVexArchive
    {
        /// <summary>"hour", "day" or "month".</summary>
        public string Type { get; set; } = "hour";

        /// <summary>The fields each record holds, as archive mask bits (VisTDevice.G_ArchiveGroup).</summary>
        public string Mask { get; set; }

        /// <summary>Time of the newest record, "yyyy-MM-ddTHH:mm:ss".</summary>
        public string Newest { get; set; }

        /// <summary>Records, newest first, one period apart: hex of the fields in ascending bit order, big-endian.</summary>
        public List<string> Rows { get; set; } = new List<string>();
    }

    /// <summary>
    /// BelnoVex as VisT speaks it: text requests ending in CR; text answers in braces
    /// ({OK}, {VER=215}, {TIME=hh:mm:ss}, {DATE=dd.MM.yy}, {E:CMD}, {E:NPAR}, {E:PARAM}); binary
    /// answers for /MON groups, the archive header and archive records. Nothing is answered
    /// before CALL with the device's number, nor after END. Text requests carry no checksum.
    /// </summary>
    public sealed class BelnoVexAnswerer : IProtocolAnswerer
    {
        public string Name => "BelnoVex";

        public byte[] Answer(StandInDevice device, byte[] req)
        {
            if (req.Length < 2 || req[req.Length - 1] != '\r' || req.Take(req.Length - 1).Any(b => b < 0x20 || b > 0x7E)) return null;
            var vex = device.BelnoVex ?? (device.BelnoVex = new BelnoVexTable());
            var words = Encoding.ASCII.GetString(req, 0, req.Length - 1).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return null;
            string cmd = words[0];
            string arg = words.Length > 1 ? words[1] : null;

            if (cmd == "CALL")
            {
                if (!uint.TryParse(arg, NumberStyles.None, CultureInfo.InvariantCulture, out uint n)) return vex.Called ? Text("E:NPAR") : null;
                vex.Called = n == device.Serial;
                vex.Channel = 0;
                vex.Pointer = 0;
                return vex.Called ? Text("OK") : null;
            }
            if (!vex.Called) return null;

            switch (cmd)
            {
                case "END":
                    vex.Called = false;
                    return Text("OK");
                case "START":
                case "STOP":
                    if (arg == null) return Text("E:NPAR");
                    vex.Accumulating = cmd == "START";
                    return Text("OK");
                case "VDN":
                    if (arg == null) return Text("E:NPAR");
                    return int.TryParse(arg, NumberStyles.None, CultureInfo.InvariantCulture, out int v) ? SelectChannel(vex, v) : Text("E:PARAM");
                case ">":
                    return SelectChannel(vex, vex.Channel + 1);
                case "<":
                    return SelectChannel(vex, vex.Channel - 1);
                case "VER":
                    return Text("VER=" + vex.Version.ToString(CultureInfo.InvariantCulture));
                case "TIME":
                    return Text("TIME=" + device.Now().ToString("HH:mm:ss", CultureInfo.InvariantCulture));
                case "DATE":
                    return Text("DATE=" + device.Now().ToString("dd.MM.yy", CultureInfo.InvariantCulture));
                case "/MON":
                    return Monitor(device, vex, arg);
                case "/ARC/DLD":
                    return Archive(device, vex, arg, words.Length > 2 ? words[2] : null);
                default:
                    return Text("E:CMD");
            }
        }

        static byte[] SelectChannel(BelnoVexTable vex, int channel)
        {
            if (channel < 0 || channel >= vex.Channels.Count) return Text("E:PARAM");
            vex.Channel = channel;
            vex.Pointer = 0;
            return Text("OK");
        }

        /// <summary>
        /// /MON G and /MON C: header(7: 02, number, channel, letter, 00, 00, 00), mask (4 bytes
        /// big-endian), then the values of the mask's bits in ascending order. Byte 5 is neither
        /// 12 nor 13, the "DLC32" header the library reads otherwise.
        /// </summary>
        static byte[] Monitor(StandInDevice device, BelnoVexTable vex, string letter)
        {
            if (letter == null) return Text("E:NPAR");
            var channel = vex.Channels[vex.Channel];
            if (letter.Length != 1 || channel.Mon == null || !channel.Mon.TryGetValue(letter, out var group)) return Text("E:PARAM");
            var values = group.Select(kv => (bit: StandInTable.ParseKey(kv.Key), bytes: StandInTable.ParseHex(kv.Value)))
                .OrderBy(x => x.bit).ToList();
            uint mask = values.Aggregate(0u, (m, x) => m | x.bit);
            var f = Header(device, vex, (byte)letter[0]);
            f.AddRange(BigEndian(mask, 4));
            foreach (var x in values)
                f.AddRange(x.bytes);
            return f.ToArray();
        }

        /// <summary>
        /// /ARC/DLD H: the archive header (96 bytes); SET n, NEW: the pointer; =, -, +: the record at
        /// the pointer, then - steps the pointer one record older and + one newer.
        /// </summary>
        static byte[] Archive(StandInDevice device, BelnoVexTable vex, string what, string arg)
        {
            var archive = vex.Channels[vex.Channel].Archive;
            if (what == null) return Text("E:NPAR");
            if (archive == null || archive.Rows == null || archive.Rows.Count == 0) return Text("E:PARAM");
            int count = archive.Rows.Count;
            switch (what)
            {
                case "H":
                {
                    // Layout as BelnoVexUtilites.GetHeader reads it: 8 channel, 9 type (0 hour, 1 day,
                    // 2 month), 12-15 mask, 16-17 records before the newest, 18-19 newest record,
                    // 20-21 records held, 22-27 time of the newest; numbers big-endian.
                    var f = Header(device, vex, (byte)'H');
                    f.Add(0);
                    f.Add((byte)vex.Channel);
                    f.Add(archive.Type == "day" ? (byte)1 : archive.Type == "month" ? (byte)2 : (byte)0);
                    f.AddRange(new byte[2]);
                    f.AddRange(BigEndian(StandInTable.ParseKey(archive.Mask), 4));
                    f.AddRange(BigEndian((uint)count - 1, 2));
                    f.AddRange(BigEndian((uint)count - 1, 2));
                    f.AddRange(BigEndian((uint)count, 2));
                    f.AddRange(Time(DateTime.Parse(archive.Newest, CultureInfo.InvariantCulture, DateTimeStyles.None)));
                    f.AddRange(new byte[96 - f.Count]);
                    return f.ToArray();
                }
                case "SET":
                    if (arg == null) return Text("E:NPAR");
                    if (!int.TryParse(arg, NumberStyles.None, CultureInfo.InvariantCulture, out int n) || n >= count) return Text("E:PARAM");
                    vex.Pointer = n;
                    return Text("OK");
                case "NEW":
                    vex.Pointer = 0;
                    return Text("OK");
                case "=":
                case "-":
                case "+":
                {
                    if (vex.Pointer < 0 || vex.Pointer >= count) return Text("E:PARAM");
                    var record = Record(device, vex, archive);
                    vex.Pointer += what == "-" ? 1 : what == "+" ? -1 : 0;
                    return record;
                }
                default:
                    return Text("E:CMD");
            }
        }

        /// <summary>
        /// A record: header(6: 02, number, channel, 'A', 00, 00), its time (6), 00, then the fields
        /// (BelnoVexUtilites.GetArchiveVariables reads the time from 6 and the fields from 13).
        /// </summary>
        static byte[] Record(StandInDevice device, BelnoVexTable vex, BelnoVexArchive archive)
        {
            var newest = DateTime.Parse(archive.Newest, CultureInfo.InvariantCulture, DateTimeStyles.None);
            int k = -vex.Pointer;
            var time = archive.Type == "day" ? newest.AddDays(k) : archive.Type == "month" ? newest.AddMonths(k) : newest.AddHours(k);
            var f = Header(device, vex, (byte)'A');
            f.RemoveAt(6);
            f.AddRange(Time(time));
            f.Add(0);
            f.AddRange(StandInTable.ParseHex(archive.Rows[vex.Pointer]));
            return f.ToArray();
        }

        static List<byte> Header(StandInDevice device, BelnoVexTable vex, byte kind) =>
            new List<byte> { 0x02, (byte)device.Serial, (byte)vex.Channel, kind, 0, 0, 0 };

        /// <summary>A time as 6 bytes: hour, minute, second, day, month, year - 2000.</summary>
        static byte[] Time(DateTime t) =>
            new[] { (byte)t.Hour, (byte)t.Minute, (byte)t.Second, (byte)t.Day, (byte)t.Month, (byte)(t.Year - 2000) };

        static byte[] BigEndian(uint value, int size) =>
            Enumerable.Range(0, size).Select(i => (byte)(value >> (8 * (size - 1 - i)))).ToArray();

        static byte[] Text(string body) => Encoding.ASCII.GetBytes("{" + body + "}\r\n");
    }
}

// KM5 heat meter part of the device stand-in (see StandIn.cs): a stand-in, not a device.
// Frames are the ones 002_UniversalDeviceManager/src/Protocol/KM5Protocol.cs and
// KM5ProtocolUtilites.cs build and parse; they are built and checked here with this file's own code.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DeviceStandIn
{
    public sealed partial class StandInDevice
    {
        /// <summary>KM5 table (protocol "KM5"); the clock is the device's Clock.</summary>
        public Km5Table Km5 { get; set; } = new Km5Table();
    }

    /// <summary>
    /// What a KM5 answers. A value is a hex string (bytes in wire order), a number (a float,
    /// 4 bytes little-endian) or a list of those, joined.
    /// </summary>
    public sealed class Km5Table
    {
        /// <summary>fc 4: the display, at most 16 characters of the meter's character table (padded with spaces).</summary>
        public string Display { get; set; } = "";

        /// <summary>fc 9: the firmware version, 5 ASCII characters (padded with spaces), e.g. "2.10".</summary>
        public string Version { get; set; } = "";

        /// <summary>fc 44: values by index (1-9; index 0 is the clock).</summary>
        public Dictionary<string, object> Values { get; set; } = new Dictionary<string, object>();

        /// <summary>Other reads (fc 7, 94, 123, 126, ...): the answer body by function code.</summary>
        public Dictionary<string, object> Functions { get; set; } = new Dictionary<string, object>();

        /// <summary>Archives (fc 51 header, fc 65 rows) by type: "hour", "day", "month".</summary>
        public Dictionary<string, Km5Archive> Archive { get; set; } = new Dictionary<string, Km5Archive>();
    }

    /// <summary>One archive table: rows oldest first, one period apart, the last one at Last; row number = index.</summary>
    public sealed class Km5Archive
    {
        /// <summary>Time of the last (newest) row, "yyyy-MM-ddTHH:mm:ss".</summary>
        public string Last { get; set; }

        /// <summary>Each row: the values after its 8-byte clock (KM5Device.G_ArchiveVariable: 14 floats).</summary>
        public List<object> Rows { get; set; } = new List<object>();
    }

    /// <summary>
    /// KM5: request = serial (4 BCD bytes, least significant first: 12345678 -> 78 56 34 12),
    /// fc, 9 parameter bytes, then one check byte. Answer = serial, fc, body, check byte; an
    /// error answer puts the error code where the fc was.
    /// </summary>
    public sealed class Km5Answerer : IProtocolAnswerer
    {
        // KM5 error codes (library mapping: KM5ProtocolUtilites.GetErrorStatus).
        public const byte ErrParamInterval = 239;   // ParamIntervalError: fc 44 index or archive row the meter lacks
        public const byte ErrParamMissing = 240;    // ParamMissingError: a function or archive type the table lacks

        const int RequestLength = 15;   // serial(4) fc(1) params(9) check(1)

        public string Name => "KM5";

        /// <summary>
        /// The check byte this stand-in checks and sends: the sum of the frame's bytes modulo 256.
        /// It is the one the library chose (CRCHash.GetCRC_KM5, see the README's notes on the
        /// library), as the code does not show the meter's own.
        /// </summary>
        public static byte Sum(byte[] data, int count)
        {
            byte sum = 0;
            for (int i = 0; i < count; i++)
                sum += data[i];
            return sum;
        }

        public byte[] Answer(StandInDevice device, byte[] req)
        {
            if (req.Length != RequestLength || Sum(req, req.Length - 1) != req[req.Length - 1]) return null;
            var address = StandIn.Bcd(device.Serial).Reverse().ToArray();
            if (!address.SequenceEqual(req.Take(4))) return null;
            var km5 = device.Km5 ?? new Km5Table();
            byte fc = req[4];
            switch (fc)
            {
                case 4:
                    return Reply(req, Display(km5.Display));
                case 9:
                    return Reply(req, Encoding.ASCII.GetBytes((km5.Version ?? "").PadRight(5).Substring(0, 5)));
                case 44:
                {
                    byte index = req[5];
                    if (index == 0)
                        return Reply(req, Clock(device.Now()));
                    var value = Find(km5.Values, index);
                    return value == null ? Error(req, ErrParamInterval) : Reply(req, Bytes(value));
                }
                case 51: // archive header: state, first row(2), first time(8), last row(2), last time(8), rows - 1 (2)
                {
                    if (!TryArchive(km5, req[5], out var archive, out var period)) return Error(req, ErrParamMissing);
                    var last = Time(archive.Last);
                    int n = archive.Rows.Count;
                    var body = new List<byte> { 0 };
                    body.AddRange(BitConverter.GetBytes((ushort)0));
                    body.AddRange(Clock(period(last, -(n - 1))));
                    body.AddRange(BitConverter.GetBytes((ushort)(n - 1)));
                    body.AddRange(Clock(last));
                    body.AddRange(BitConverter.GetBytes((ushort)(n - 1)));
                    return Reply(req, body.ToArray());
                }
                case 65: // archive row: type(1) row(2, little-endian) 00 x 6
                {
                    if (!TryArchive(km5, req[5], out var archive, out var period)) return Error(req, ErrParamMissing);
                    int row = BitConverter.ToInt16(req, 6);
                    int n = archive.Rows.Count;
                    if (row < 0 || row >= n) return Error(req, ErrParamInterval);
                    var time = period(Time(archive.Last), row - (n - 1));
                    return Reply(req, Clock(time).Concat(Bytes(archive.Rows[row])).ToArray());
                }
                default:
                {
                    var value = Find(km5.Functions, fc);
                    return value == null ? Error(req, ErrParamMissing) : Reply(req, Bytes(value));
                }
            }
        }

        static bool TryArchive(Km5Table km5, byte type, out Km5Archive archive, out Func<DateTime, int, DateTime> period)
        {
            // Types as KM5ProtocolUtilites.GetArchiveType sends them: 0 hour, 1 day, 2 month.
            string name = type == 0 ? "hour" : type == 1 ? "day" : type == 2 ? "month" : null;
            period = type == 0 ? (t, k) => t.AddHours(k) : type == 1 ? (t, k) => t.AddDays(k) : (Func<DateTime, int, DateTime>)((t, k) => t.AddMonths(k));
            archive = null;
            return name != null && km5.Archive != null && km5.Archive.TryGetValue(name, out archive) && archive?.Rows?.Count > 0;
        }

        static object Find(Dictionary<string, object> map, uint key)
        {
            if (map == null) return null;
            foreach (var kv in map)
                if (StandInTable.ParseKey(kv.Key) == key)
                    return kv.Value;
            return null;
        }

        static DateTime Time(string text) => DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.None);

        /// <summary>
        /// The meter's 8-byte clock, BCD: 00, day, month, year (2 digits), 00, hour, minute, second.
        /// Bytes 0 and 4 are not read by the library (KM5ProtocolUtilites.GetDateTimeConvertBytes).
        /// </summary>
        public static byte[] Clock(DateTime t) =>
            new[] { 0, t.Day, t.Month, t.Year % 100, 0, t.Hour, t.Minute, t.Second }
                .Select(v => (byte)((v / 10 << 4) | v % 10)).ToArray();

        /// <summary>A table value as bytes: hex string, number (float LE) or a list of those.</summary>
        public static byte[] Bytes(object value)
        {
            switch (value)
            {
                case null:
                    return Array.Empty<byte>();
                case string hex:
                    return StandInTable.ParseHex(hex);
                case JsonElement e when e.ValueKind == JsonValueKind.String:
                    return StandInTable.ParseHex(e.GetString());
                case JsonElement e when e.ValueKind == JsonValueKind.Number:
                    return BitConverter.GetBytes(e.GetSingle());
                case JsonElement e when e.ValueKind == JsonValueKind.Array:
                    return e.EnumerateArray().SelectMany(x => Bytes(x)).ToArray();
                case IEnumerable list:
                    return list.Cast<object>().SelectMany(Bytes).ToArray();
                default:
                    return BitConverter.GetBytes(Convert.ToSingle(value, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// The meter's character table, written from the library's decoding one
        /// (KM5ProtocolUtilites.codeChars): the character at position i has code i; code 44 has none.
        /// </summary>
        const string CharTable =
            "0123456789 AБВГДЕЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯD" + "\0" +
            "!%()*+,-./:;<=>?NS«GIJLRUVWYZQ" +
            "aбвгдеёжзийклмнопрстуфхцчшщъыьэюя" +
            "bdfghijklmnqrstuvwz";

        /// <summary>fc 4 body: 16 codes of the character table, the text padded with spaces.</summary>
        public static byte[] Display(string text)
        {
            text = text ?? "";
            if (text.Length > 16)
                throw new InvalidDataException($"KM5 display \"{text}\" is longer than 16 characters");
            return text.PadRight(16).Select(c =>
            {
                int code = c == '\0' ? -1 : CharTable.IndexOf(c);
                if (code < 0)
                    throw new InvalidDataException($"KM5 display: '{c}' is not in the meter's character table");
                return (byte)code;
            }).ToArray();
        }

        static byte[] Reply(byte[] req, byte[] body) => Frame(req, req[4], body);

        static byte[] Error(byte[] req, byte code) => Frame(req, code, Array.Empty<byte>());

        static byte[] Frame(byte[] req, byte fcOrError, byte[] body)
        {
            var f = new List<byte>(req.Take(4)) { fcOrError };
            f.AddRange(body);
            f.Add(Sum(f.ToArray(), f.Count));
            return f.ToArray();
        }
    }
}

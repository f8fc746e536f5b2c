// DeviceStandIn: a STAND-IN for the field devices that 002_UniversalDeviceManager polls over
// serial lines. It is NOT a device and NOT a reference implementation of any device firmware:
// it answers requests from a table of values the way the library's own frame builders and
// parsers expect (002_UniversalDeviceManager/src/Protocol/ZendadexNEOProtocol.cs), so the
// library can be exercised without hardware, e.g. over a socat pseudo-terminal pair.
// It does not reference the library: framing, length and CRC are done here with its own code.
//
// Each protocol is a class of its own file implementing IProtocolAnswerer; a device of the table
// names its protocol in the field "protocol". A request ends with a silence of FrameGapMs, as on
// a serial line. Like a device it stays silent on a frame it cannot accept (bad CRC, foreign
// address, bad length).

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceStandIn
{
    /// <summary>One device on the line. Values are hex byte strings in wire order.</summary>
    public sealed partial class StandInDevice
    {
        /// <summary>Protocol the device speaks: the Name of an IProtocolAnswerer.</summary>
        public string Protocol { get; set; } = "ZendadexNEO";

        /// <summary>Serial number (decimal, at most 8 digits); on the wire as 4 BCD bytes, most significant first.</summary>
        public uint Serial { get; set; }

        /// <summary>Service password as hex text (e.g. "1234" = bytes 12 34). Null or empty: writes are always open.</summary>
        public string Password { get; set; }

        /// <summary>Fixed clock "yyyy-MM-ddTHH:mm:ss". Null or empty: system clock plus ClockOffsetSeconds.</summary>
        public string Clock { get; set; }

        public double ClockOffsetSeconds { get; set; }

        /// <summary>Current values (fc 1 read, fc 3 write) keyed by 4-byte mask, "0x80" or "128".</summary>
        public Dictionary<string, string> Current { get; set; } = new Dictionary<string, string>();

        /// <summary>Parameters (fc 10 read, fc 11 write) keyed by 2-byte parameter number, "64" or "0x40".</summary>
        public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();

        /// <summary>Runtime state: true once the right password was written to param 51 (or no password is set).</summary>
        [JsonIgnore]
        public bool WritesOpen { get; set; }

        [JsonIgnore]
        public bool WritesAllowed => WritesOpen || string.IsNullOrEmpty(Password);

        public DateTime Now() =>
            string.IsNullOrEmpty(Clock)
                ? DateTime.Now.AddSeconds(ClockOffsetSeconds)
                : DateTime.Parse(Clock, CultureInfo.InvariantCulture, DateTimeStyles.None);

        public void SetClock(DateTime value)
        {
            if (string.IsNullOrEmpty(Clock))
                ClockOffsetSeconds = (value - DateTime.Now).TotalSeconds;
            else
                Clock = value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>Value bytes for a key, or null when the table has no such entry.</summary>
        public static byte[] Get(Dictionary<string, string> map, uint key)
        {
            foreach (var kv in map)
                if (StandInTable.ParseKey(kv.Key) == key)
                    return StandInTable.ParseHex(kv.Value);
            return null;
        }

        /// <summary>Stores bytes under the existing key (keeping that entry's length when it has one) or a new key.</summary>
        public static void Set(Dictionary<string, string> map, uint key, byte[] value)
        {
            var name = map.Keys.FirstOrDefault(k => StandInTable.ParseKey(k) == key) ?? "0x" + key.ToString("X");
            var old = map.TryGetValue(name, out var s) ? StandInTable.ParseHex(s) : null;
            if (old != null && old.Length > 0 && old.Length != value.Length)
                Array.Resize(ref value, old.Length); // the library pads fc 11 data to 8/16 bytes
            map[name] = Convert.ToHexString(value);
        }
    }

    /// <summary>
    /// The table file: either one device object, or { "devices": [ ... ] } for several devices on one line.
    /// </summary>
    public sealed class StandInTable
    {
        public List<StandInDevice> Devices { get; set; } = new List<StandInDevice>();

        static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            WriteIndented = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        };

        public static StandInTable Load(string path) => Parse(File.ReadAllText(path));

        public static StandInTable Parse(string json)
        {
            using (var doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                bool list = doc.RootElement.EnumerateObject().Any(p => string.Equals(p.Name, "devices", StringComparison.OrdinalIgnoreCase));
                return list
                    ? JsonSerializer.Deserialize<StandInTable>(json, Options)
                    : new StandInTable { Devices = { JsonSerializer.Deserialize<StandInDevice>(json, Options) } };
            }
        }

        public string ToJson() => JsonSerializer.Serialize(this, Options);

        public static uint ParseKey(string key)
        {
            key = key.Trim();
            return key.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? uint.Parse(key.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : uint.Parse(key, CultureInfo.InvariantCulture);
        }

        public static byte[] ParseHex(string hex) =>
            Convert.FromHexString((hex ?? "").Replace(" ", "").Replace("-", ""));
    }

    /// <summary>
    /// One protocol of the stand-in. Implementations are found by reflection; Name is what a
    /// device of the table gives in its field "protocol".
    /// </summary>
    public interface IProtocolAnswerer
    {
        string Name { get; }

        /// <summary>The device's answer to a whole request, or null when it stays silent.</summary>
        byte[] Answer(StandInDevice device, byte[] request);
    }

    /// <summary>
    /// Answers requests on a stream (a SerialPort's BaseStream, or any duplex stream in a test) from Table.
    /// Lock on Table when changing it while RunAsync is going.
    /// </summary>
    public sealed class StandIn
    {
        /// <summary>A request ends with this much silence on the line.</summary>
        public const int FrameGapMs = 20;

        static readonly Dictionary<string, IProtocolAnswerer> Protocols = typeof(StandIn).Assembly.GetTypes()
            .Where(t => typeof(IProtocolAnswerer).IsAssignableFrom(t) && !t.IsAbstract)
            .Select(t => (IProtocolAnswerer)Activator.CreateInstance(t))
            .ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);

        public StandInTable Table { get; }

        /// <summary>Optional trace of requests and answers.</summary>
        public Action<string> Log { get; set; }

        public StandIn(StandInTable table) { Table = table ?? throw new ArgumentNullException(nameof(table)); }

        public StandIn(StandInDevice device) : this(new StandInTable { Devices = { device } }) { }

        public Task RunAsync(SerialPort port, CancellationToken ct) => RunAsync(port.BaseStream, ct);

        /// <summary>Reads requests, each ended by a silence of FrameGapMs, and answers them until ct is cancelled or the stream ends.</summary>
        public async Task RunAsync(Stream stream, CancellationToken ct)
        {
            var buf = new List<byte>();
            var chunk = new byte[1024];
            Task<int> pending = null;
            while (!ct.IsCancellationRequested)
            {
                pending ??= stream.ReadAsync(chunk, 0, chunk.Length, ct);
                if (buf.Count > 0 && await Task.WhenAny(pending, Task.Delay(FrameGapMs, ct)) != pending)
                {
                    if (ct.IsCancellationRequested)
                        break;
                    var frame = buf.ToArray();
                    buf.Clear();
                    var answer = Answer(frame);
                    Log?.Invoke("rx " + Hex(frame) + (answer == null ? "  (silent)" : "\ntx " + Hex(answer)));
                    if (answer != null)
                    {
                        await stream.WriteAsync(answer, 0, answer.Length, ct);
                        await stream.FlushAsync(ct);
                    }
                    continue;
                }
                int n;
                try { n = await pending; }
                catch (OperationCanceledException) { break; }
                pending = null;
                if (n <= 0) break;
                buf.AddRange(chunk.Take(n));
            }
        }

        /// <summary>The answer to one whole request: the first device of the table that answers it, or null.</summary>
        public byte[] Answer(byte[] request)
        {
            lock (Table)
            {
                foreach (var device in Table.Devices)
                {
                    if (!Protocols.TryGetValue(device.Protocol ?? "", out var protocol))
                        continue;
                    var answer = protocol.Answer(device, request);
                    if (answer != null)
                        return answer;
                }
                return null;
            }
        }

        public static byte[] Bcd(uint serial)
        {
            var s = serial.ToString("D8", CultureInfo.InvariantCulture);
            if (s.Length > 8) throw new ArgumentOutOfRangeException(nameof(serial), "at most 8 digits");
            return Enumerable.Range(0, 4).Select(i => (byte)(((s[2 * i] - '0') << 4) | (s[2 * i + 1] - '0'))).ToArray();
        }

        /// <summary>CRC-16/MODBUS: reflected poly 0xA001, init 0xFFFF; on the wire low byte first.</summary>
        public static ushort Crc16(byte[] data, int offset, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int b = 0; b < 8; b++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }

        public static bool CrcOk(byte[] frame) =>
            frame.Length >= 3 && Crc16(frame, 0, frame.Length - 2) == (frame[frame.Length - 2] | frame[frame.Length - 1] << 8);

        public static byte[] WithCrc(byte[] body)
        {
            ushort crc = Crc16(body, 0, body.Length);
            return body.Concat(new[] { (byte)crc, (byte)(crc >> 8) }).ToArray();
        }

        public static string Hex(IEnumerable<byte> bytes) => string.Join(" ", bytes.Select(b => b.ToString("X2")));
    }
}

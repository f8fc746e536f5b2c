// DeviceStandIn: a STAND-IN for the field devices that 002_UniversalDeviceManager polls over
// serial lines. It is NOT a device and NOT a reference implementation of any device firmware:
// it answers requests from a table of values the way the library's own frame builders and
// parsers expect (002_UniversalDeviceManager/src/Protocol/ZendadexNEOProtocol.cs), so the
// library can be exercised without hardware, e.g. over a socat pseudo-terminal pair.
// It does not reference the library: framing, length and CRC are done here with its own code.
//
// Protocols in this step: ZendadexNEO only (field "protocol" of each device in the table).
// Like a device it stays silent on a frame it cannot accept (bad CRC, foreign serial number,
// too short / bad length byte) and drops partial input after a silence of SilenceMs.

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
    public sealed class StandInDevice
    {
        /// <summary>Protocol the device speaks; only "ZendadexNEO" is answered so far.</summary>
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
    /// Answers requests on a stream (a SerialPort's BaseStream, or any duplex stream in a test) from Table.
    /// Lock on Table when changing it while RunAsync is going.
    /// </summary>
    public sealed class StandIn
    {
        public const int SilenceMs = 100;

        // Zendadex NEO error codes (library mapping: ZendadexNEOProtocol.cs GetErrorCode, :102-118).
        public const byte ErrUndefinedFcode = 0x01;   // UndefinedFcodeError
        public const byte ErrBitmask = 0x02;          // RequestBitmaskError: no such current-value mask
        public const byte ErrLength = 0x03;           // RequestLengthError: payload size does not fit the fc
        public const byte ErrParamMissing = 0x04;     // ParamMissingError: no such parameter
        public const byte ErrWriteProtected = 0x05;   // WrProtectedError: write without the service password
        public const byte ErrParamInterval = 0x06;    // ParamIntervalError: wrong password (-> InvalidPassword), bad clock
        public const byte ErrTooMuchData = 0x08;      // TooManyDataError: answer would exceed 255 bytes

        // The service password goes to param 51 (firmware session, BasicDevice) or 383 (R_PasswordIot, NB-IoT).
        static readonly ushort[] PasswordParams = { 51, 383 };
        static readonly byte[] BroadcastMarker = { 0xF0, 0x0F, 0x0F, 0xF0 };
        const int BroadcastLength = 11; // F0 0F 0F F0, 5 zero bytes, CRC16 (NetworkUtilities.cs:28-33)
        const byte FcAddress = 254;     // FunctionCodeZendadexNEO.Address

        public StandInTable Table { get; }

        /// <summary>Optional trace of requests and answers.</summary>
        public Action<string> Log { get; set; }

        public StandIn(StandInTable table) { Table = table ?? throw new ArgumentNullException(nameof(table)); }

        public StandIn(StandInDevice device) : this(new StandInTable { Devices = { device } }) { }

        public Task RunAsync(SerialPort port, CancellationToken ct) => RunAsync(port.BaseStream, ct);

        /// <summary>Reads, reassembles and answers frames until ct is cancelled or the stream ends.</summary>
        public async Task RunAsync(Stream stream, CancellationToken ct)
        {
            var buf = new List<byte>();
            var chunk = new byte[1024];
            Task<int> pending = null;
            while (!ct.IsCancellationRequested)
            {
                pending ??= stream.ReadAsync(chunk, 0, chunk.Length, ct);
                if (buf.Count > 0 && await Task.WhenAny(pending, Task.Delay(SilenceMs, ct)) != pending)
                {
                    if (!ct.IsCancellationRequested)
                        Log?.Invoke("drop after silence: " + Hex(buf));
                    buf.Clear();
                    continue;
                }
                int n;
                try { n = await pending; }
                catch (OperationCanceledException) { break; }
                pending = null;
                if (n <= 0) break;
                buf.AddRange(chunk.Take(n));

                byte[] frame;
                while ((frame = TakeFrame(buf, Log)) != null)
                {
                    var answer = Answer(frame);
                    Log?.Invoke("rx " + Hex(frame) + (answer == null ? "  (silent)" : "\ntx " + Hex(answer)));
                    if (answer != null)
                    {
                        await stream.WriteAsync(answer, 0, answer.Length, ct);
                        await stream.FlushAsync(ct);
                    }
                }
            }
        }

        /// <summary>Cuts one whole frame off the front of buf, or returns null to wait for more bytes.</summary>
        static byte[] TakeFrame(List<byte> buf, Action<string> log)
        {
            if (buf.Count < 6) return null;
            int len = buf.Take(4).SequenceEqual(BroadcastMarker) ? BroadcastLength : buf[5];
            if (len < 10) // cannot be a frame: drop all, as a device that lost sync would
            {
                log?.Invoke("drop (length byte < 10): " + Hex(buf));
                buf.Clear();
                return null;
            }
            if (buf.Count < len) return null;
            var frame = buf.Take(len).ToArray();
            buf.RemoveRange(0, len);
            return frame;
        }

        /// <summary>The answer to one whole request frame, or null when the device stays silent.</summary>
        public byte[] Answer(byte[] req)
        {
            if (req == null || req.Length < 10 || !CrcOk(req)) return null;
            lock (Table)
            {
                if (req.Take(4).SequenceEqual(BroadcastMarker))
                {
                    // Address broadcast: only meant for a single device on the line. The answer has the
                    // request's shape: marker, fc 254, serial as 4 BCD bytes right before the CRC
                    // (NetworkUtilities.cs:64-83 reads the 4 bytes before the CRC, reversed, as BCD).
                    var dev = Table.Devices.FirstOrDefault(d => IsZendadex(d));
                    if (dev == null) return null;
                    return WithCrc(BroadcastMarker.Concat(new[] { FcAddress }).Concat(Bcd(dev.Serial)).ToArray());
                }
                if (req[5] != req.Length) return null;
                var device = Table.Devices.FirstOrDefault(d => IsZendadex(d) && Bcd(d.Serial).SequenceEqual(req.Take(4)));
                return device == null ? null : Zendadex(device, req);
            }
        }

        static bool IsZendadex(StandInDevice d) => string.Equals(d.Protocol ?? "ZendadexNEO", "ZendadexNEO", StringComparison.OrdinalIgnoreCase);

        // Request: SN(4 BCD) fc L param data ID(2) CRC(2); param 4 bytes LE, 2 for fc 10/11, none for fc 4/5.
        byte[] Zendadex(StandInDevice dev, byte[] req)
        {
            byte fc = req[4];
            var p = req.Skip(6).Take(req.Length - 10).ToArray(); // param + data
            switch (fc)
            {
                case 1: // read current value by 4-byte mask
                {
                    if (p.Length != 4) return Error(req, ErrLength);
                    var v = StandInDevice.Get(dev.Current, BitConverter.ToUInt32(p, 0));
                    return v == null ? Error(req, ErrBitmask) : Reply(req, v);
                }
                case 10: // read parameter by 2-byte number
                {
                    if (p.Length != 2) return Error(req, ErrLength);
                    var v = StandInDevice.Get(dev.Parameters, BitConverter.ToUInt16(p, 0));
                    return v == null ? Error(req, ErrParamMissing) : Reply(req, v);
                }
                case 4: // read clock: YY MM DD hh mm ss
                {
                    if (p.Length != 0) return Error(req, ErrLength);
                    var t = dev.Now();
                    return Reply(req, new[] { (byte)(t.Year % 100), (byte)t.Month, (byte)t.Day, (byte)t.Hour, (byte)t.Minute, (byte)t.Second });
                }
                case 3: // write current value: mask(4) data (not padded). Ack with the mask: the library's
                        // "00 00" path re-reads the value at offset 2, which is only right for fc 11 (:324-329 vs :353-358).
                {
                    if (p.Length < 5) return Error(req, ErrLength);
                    uint mask = BitConverter.ToUInt32(p, 0);
                    if (StandInDevice.Get(dev.Current, mask) == null) return Error(req, ErrBitmask);
                    if (!dev.WritesAllowed) return Error(req, ErrWriteProtected);
                    StandInDevice.Set(dev.Current, mask, p.Skip(4).ToArray());
                    return Reply(req, p.Take(4).ToArray());
                }
                case 11: // write parameter: number(2) data (zero-padded to 8/16 by the library). Ack "00 00".
                {
                    if (p.Length < 3) return Error(req, ErrLength);
                    ushort param = BitConverter.ToUInt16(p, 0);
                    var data = p.Skip(2).ToArray();
                    if (PasswordParams.Contains(param) && !string.IsNullOrEmpty(dev.Password) && (!dev.WritesOpen || IsPassword(dev, data)))
                    {
                        if (!IsPassword(dev, data)) return Error(req, ErrParamInterval); // -> InvalidPassword in ZendadexUpdatingFirmwareTask.cs:222-227
                        dev.WritesOpen = true;
                        return Reply(req, new byte[2]);
                    }
                    if (StandInDevice.Get(dev.Parameters, param) == null) return Error(req, ErrParamMissing);
                    if (!dev.WritesAllowed) return Error(req, ErrWriteProtected);
                    StandInDevice.Set(dev.Parameters, param, data);
                    return Reply(req, new byte[2]);
                }
                case 5: // write clock: YY MM DD hh mm ss, no param
                {
                    if (p.Length != 6) return Error(req, ErrLength);
                    if (!dev.WritesAllowed) return Error(req, ErrWriteProtected);
                    DateTime t;
                    try { t = new DateTime(2000 + p[0], p[1], p[2], p[3], p[4], p[5]); }
                    catch (ArgumentOutOfRangeException) { return Error(req, ErrParamInterval); }
                    dev.SetClock(t);
                    return Reply(req, new byte[2]);
                }
                case 14: // command: mask(4) [params]; acknowledged with the mask
                {
                    if (p.Length < 4) return Error(req, ErrLength);
                    return Reply(req, p.Take(4).ToArray());
                }
                default:
                    return Error(req, ErrUndefinedFcode);
            }
        }

        static bool IsPassword(StandInDevice dev, byte[] data)
        {
            var pw = StandInTable.ParseHex(dev.Password);
            return data.Length >= pw.Length && data.Take(pw.Length).SequenceEqual(pw) && data.Skip(pw.Length).All(b => b == 0);
        }

        /// <summary>SN fc L payload ID CRC, with L the exact total length and ID echoed from the request.</summary>
        static byte[] Reply(byte[] req, byte[] payload) =>
            payload.Length + 10 > 255 ? Error(req, ErrTooMuchData) : Frame(req, req[4], payload);

        /// <summary>Error frame: SN 00 0B code ID CRC (rcv[4] == 0, code at rcv[6]; ZendadexNEOProtocol.cs:268-277).</summary>
        static byte[] Error(byte[] req, byte code) => Frame(req, 0x00, new[] { code });

        static byte[] Frame(byte[] req, byte fc, byte[] payload)
        {
            var f = new List<byte>(req.Take(4)) { fc, (byte)(payload.Length + 10) };
            f.AddRange(payload);
            f.Add(req[req.Length - 4]);
            f.Add(req[req.Length - 3]);
            return WithCrc(f.ToArray());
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

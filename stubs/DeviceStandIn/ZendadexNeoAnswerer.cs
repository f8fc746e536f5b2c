// Zendadex NEO part of the device stand-in (see StandIn.cs): a stand-in, not a device.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using static DeviceStandIn.StandIn;

namespace DeviceStandIn
{
    /// <summary>
    /// Zendadex NEO: SN(4 BCD) fc L param data ID(2) CRC16, L the exact frame length; the
    /// F0 0F 0F F0 address broadcast; the archive (fc 6); the bootloader over params 51-54 and 64.
    /// </summary>
    public sealed class ZendadexNeoAnswerer : IProtocolAnswerer
    {
        // Zendadex NEO error codes (library mapping: ZendadexNEOProtocolUtilites.GetErrorCode).
        public const byte ErrUndefinedFcode = 0x01;   // UndefinedFcodeError
        public const byte ErrBitmask = 0x02;          // RequestBitmaskError: no such current-value mask
        public const byte ErrLength = 0x03;           // RequestLengthError: payload size does not fit the fc
        public const byte ErrParamMissing = 0x04;     // ParamMissingError: no such parameter
        public const byte ErrWriteProtected = 0x05;   // WrProtectedError: write without the service password
        public const byte ErrParamInterval = 0x06;    // ParamIntervalError: wrong password (-> InvalidPassword), bad clock or range, block out of turn
        public const byte ErrArchType = 0x07;         // ArchTypeMissingError: no archive of the asked type
        public const byte ErrTooMuchData = 0x08;      // TooManyDataError: answer would exceed 255 bytes

        // The service password goes to param 51 (firmware session, BasicDevice) or 383 (R_PasswordIot, NB-IoT).
        static readonly ushort[] PasswordParams = { 51, 383 };
        static readonly byte[] BroadcastMarker = { 0xF0, 0x0F, 0x0F, 0xF0 };
        const byte FcAddress = 254;     // FunctionCodeZendadexNEO.Address


        public string Name => "ZendadexNEO";

        public byte[] Answer(StandInDevice device, byte[] req)
        {
            if (req.Length < 10 || !CrcOk(req)) return null;
            if (req.Take(4).SequenceEqual(BroadcastMarker))
            {
                // Address broadcast: only meant for a single device on the line. The answer has the
                // request's shape: marker, fc 254, serial as 4 BCD bytes right before the CRC
                // (NetworkUtilities reads the 4 bytes before the CRC, reversed, as BCD).
                return WithCrc(BroadcastMarker.Concat(new[] { FcAddress }).Concat(Bcd(device.Serial)).ToArray());
            }
            if (req[5] != req.Length || !Bcd(device.Serial).SequenceEqual(req.Take(4))) return null;
            return Zendadex(device, req);
        }

        // Request: SN(4 BCD) fc L param data ID(2) CRC(2); param 4 bytes LE, 2 for fc 10/11, none for fc 4/5.
        static byte[] Zendadex(StandInDevice dev, byte[] req)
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
                        // "00 00" path re-reads the value at offset 2, which is only right for fc 11.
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
                    bool passwordParam = PasswordParams.Contains(param) && !string.IsNullOrEmpty(dev.Password);
                    bool boot = param >= 51 && param <= 53 && StandInDevice.Get(dev.Parameters, 52) != null;
                    if (passwordParam && IsPassword(dev, data))
                    {
                        dev.WritesOpen = true;
                        return Reply(req, new byte[2]);
                    }
                    if (passwordParam && !dev.WritesOpen && !(boot && BootloaderOpen(dev)))
                        return Error(req, ErrParamInterval); // -> InvalidPassword in ZendadexUpdatingFirmwareTask
                    if (boot) return Bootloader(dev, req, param, data);
                    if (StandInDevice.Get(dev.Parameters, param) == null) return Error(req, ErrParamMissing);
                    if (!dev.WritesAllowed) return Error(req, ErrWriteProtected);
                    StandInDevice.Set(dev.Parameters, param, data);
                    return Reply(req, new byte[2]);
                }
                case 6: // archive: mask(4) type(2) start(6) end(6)
                {
                    if (p.Length != 18) return Error(req, ErrLength);
                    return Archive(dev, req, p);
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

        // Archive answer: mask(4) and start(6) echoed (the library skips these 10 bytes), then one
        // record per hour/day/month from start to end, both included (ZendadexReadArchiveTask
        // stamps record i with start + i units); FF bytes where the table has no record.
        static byte[] Archive(StandInDevice dev, byte[] req, byte[] p)
        {
            int type = BitConverter.ToUInt16(p, 4);
            var archive = dev.Archive(type);
            if (archive == null) return Error(req, ErrArchType);
            var records = archive.Get(BitConverter.ToUInt32(p, 0));
            if (records == null) return Error(req, ErrBitmask);
            DateTime from, to;
            try
            {
                from = new DateTime(2000 + p[6], p[7], p[8], p[9], p[10], p[11]);
                to = new DateTime(2000 + p[12], p[13], p[14], p[15], p[16], p[17]);
            }
            catch (ArgumentOutOfRangeException) { return Error(req, ErrParamInterval); }
            if (from > to) return Error(req, ErrParamInterval);
            int first = archive.Index(type, from), last = archive.Index(type, to);
            int size = records.Count > 0 ? records[0].Length : 4;
            if ((last - first + 1) * size + 20 > 255) return Error(req, ErrTooMuchData);
            var payload = new List<byte>(p.Take(4).Concat(p.Skip(6).Take(6)));
            for (int i = first; i <= last; i++)
                payload.AddRange(i >= 0 && i < records.Count ? records[i] : Enumerable.Repeat((byte)0xFF, size));
            return Reply(req, payload.ToArray());
        }

        // Bootloader, as ZendadexUpdatingFirmwareTask drives it: param 51 = blockCount(2) deviceId 0
        // starts a session; param 52 = index(2) + 16-byte blocks, index the current block (param 52
        // read); param 53 = CRC(2) once every block is in. Open after the password, or when the
        // device is in its bootloader (param 64 = 0x80) or param 54 byte 1 allows the upgrade.
        static byte[] Bootloader(StandInDevice dev, byte[] req, ushort param, byte[] data)
        {
            if (data.Length < 3) return Error(req, ErrLength);
            if (!dev.WritesAllowed && !BootloaderOpen(dev)) return Error(req, ErrWriteProtected);
            int current = BitConverter.ToUInt16(StandInDevice.Get(dev.Parameters, 52).Concat(new byte[2]).ToArray(), 0);
            if (param == 51)
            {
                dev.Firmware = new byte[BitConverter.ToUInt16(data, 0) * 16];
                dev.FirmwareDeviceId = data[2];
                dev.FirmwareCrc = null;
                StandInDevice.Set(dev.Parameters, 52, new byte[2]);
                return Reply(req, new byte[2]);
            }
            if (dev.Firmware == null) return Error(req, ErrParamInterval);
            if (param == 52)
            {
                if (data.Length < 18 || (data.Length - 2) % 16 != 0) return Error(req, ErrLength);
                int index = BitConverter.ToUInt16(data, 0), count = (data.Length - 2) / 16;
                if (index != current || (index + count) * 16 > dev.Firmware.Length) return Error(req, ErrParamInterval);
                Array.Copy(data, 2, dev.Firmware, index * 16, count * 16);
                Thread.Sleep(dev.BlockWriteMs);
                StandInDevice.Set(dev.Parameters, 52, BitConverter.GetBytes((ushort)(index + count)));
                return Reply(req, new byte[2]);
            }
            if (current * 16 != dev.Firmware.Length) return Error(req, ErrParamInterval);
            dev.FirmwareCrc = BitConverter.ToUInt16(data, 0);
            return Reply(req, new byte[2]);
        }

        static bool BootloaderOpen(StandInDevice dev)
        {
            var type = StandInDevice.Get(dev.Parameters, 64);
            var status = StandInDevice.Get(dev.Parameters, 54);
            return (type != null && type.Length > 0 && type[0] == 0x80 && type.Skip(1).All(b => b == 0)) || (status != null && status.Length > 1 && status[1] != 0);
        }

        /// <summary>SN fc L payload ID CRC, with L the exact total length and ID echoed from the request.</summary>
        static byte[] Reply(byte[] req, byte[] payload) =>
            payload.Length + 10 > 255 ? Error(req, ErrTooMuchData) : Frame(req, req[4], payload);

        /// <summary>Error frame: SN 00 0B code ID CRC (rcv[4] == 0, code at rcv[6]).</summary>
        static byte[] Error(byte[] req, byte code) => Frame(req, 0x00, new[] { code });

        static byte[] Frame(byte[] req, byte fc, byte[] payload)
        {
            var f = new List<byte>(req.Take(4)) { fc, (byte)(payload.Length + 10) };
            f.AddRange(payload);
            f.Add(req[req.Length - 4]);
            f.Add(req[req.Length - 3]);
            return WithCrc(f.ToArray());
        }
    }
}

// Zendadex NEO part of the device stand-in (see StandIn.cs): a stand-in, not a device.

using System;
using System.Collections.Generic;
using System.Linq;
using static DeviceStandIn.StandIn;

namespace DeviceStandIn
{
    /// <summary>
    /// Zendadex NEO: SN(4 BCD) fc L param data ID(2) CRC16, L the exact frame length; the
    /// F0 0F 0F F0 address broadcast.
    /// </summary>
    public sealed class ZendadexNeoAnswerer : IProtocolAnswerer
    {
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
        const byte FcAddress = 254;     // FunctionCodeZendadexNEO.Address


        public string Name => "ZendadexNEO";

        public byte[] Answer(StandInDevice device, byte[] req)
        {
            if (req.Length < 10 || !CrcOk(req)) return null;
            if (req.Take(4).SequenceEqual(BroadcastMarker))
            {
                // Address broadcast: only meant for a single device on the line. The answer has the
                // request's shape: marker, fc 254, serial as 4 BCD bytes right before the CRC
                // (NetworkUtilities.cs:64-83 reads the 4 bytes before the CRC, reversed, as BCD).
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
    }
}

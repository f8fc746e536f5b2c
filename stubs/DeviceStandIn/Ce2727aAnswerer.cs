// CE2727A part of the device stand-in (see StandIn.cs): a stand-in for the field devices, not a device.

using System;
using System.Collections.Generic;
using System.Linq;
using static DeviceStandIn.StandIn;

namespace DeviceStandIn
{
    public sealed partial class StandInDevice
    {
        /// <summary>
        /// CE2727A: data by identifier (fc 1), "3" or "0x0B00"; journals are the identifiers from 0x0B00.
        /// Hex bytes in wire order (multi-byte numbers low byte first, clock fields BCD).
        /// </summary>
        public Dictionary<string, string> ZipIdentifiers { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// CE2727A: 02 L SN(4, LE) 00 00 00 00 fc id(big-endian, leading zero bytes dropped) CRC(2),
    /// L the whole frame's length, CRC-16/X-25 low byte first. The answer repeats the request's
    /// header with its own L, one more byte (00) after a two-byte journal identifier, the data and
    /// its CRC.
    /// </summary>
    public sealed class Ce2727aAnswerer : IProtocolAnswerer
    {
        const byte FcRead = 1;

        public string Name => "CE2727A";

        public byte[] Answer(StandInDevice device, byte[] req)
        {
            if (req.Length < 14 || req[0] != 0x02 || req[1] != req.Length || !X25Ok(req)) return null;
            if (BitConverter.ToUInt32(req, 2) != device.Serial || BitConverter.ToUInt32(req, 6) != 0) return null;
            if (req[10] != FcRead) return null;

            var id = req.Skip(11).Take(req.Length - 13).ToArray();
            if (id.Length > 4) return null;
            uint key = id.Aggregate(0u, (a, b) => (a << 8) | b);
            var data = StandInDevice.Get(device.ZipIdentifiers, key);
            if (data == null) return null;

            var answer = new List<byte> { 0x02, 0 };
            answer.AddRange(req.Skip(2).Take(9 + id.Length));
            if (id.Length == 2)
                answer.Add(0x00);
            answer.AddRange(data);
            answer[1] = (byte)(answer.Count + 2);
            return WithX25(answer.ToArray());
        }

        /// <summary>CRC-16/X-25: reflected poly 0x8408, init 0xFFFF, final XOR 0xFFFF.</summary>
        public static ushort X25(byte[] data, int offset, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int b = 0; b < 8; b++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0x8408) : (ushort)(crc >> 1);
            }
            return (ushort)~crc;
        }

        static bool X25Ok(byte[] frame) =>
            X25(frame, 0, frame.Length - 2) == (frame[frame.Length - 2] | frame[frame.Length - 1] << 8);

        static byte[] WithX25(byte[] body)
        {
            ushort crc = X25(body, 0, body.Length);
            return body.Concat(new[] { (byte)crc, (byte)(crc >> 8) }).ToArray();
        }
    }
}

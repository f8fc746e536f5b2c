// M-Bus part of the device stand-in (see StandIn.cs): a stand-in for the field devices, not a device.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace DeviceStandIn
{
    public sealed partial class StandInDevice
    {
        /// <summary>M-Bus: data records of the RSP_UD, each "DIF [DIFE] VIF data" as hex; a 04 6D record with the clock (type F) follows them.</summary>
        public List<string> MBusRecords { get; set; } = new List<string>();

        /// <summary>M-Bus secondary address besides Serial (the identification number): manufacturer, version, medium.</summary>
        public ushort MBusManufacturer { get; set; } = 0x0D6A;

        public byte MBusVersion { get; set; } = 0x01;

        public byte MBusMedium { get; set; } = 0x0D;

        /// <summary>C and CI fields of the RSP_UD: 08 and 72 (variable data with the fixed header) unless the table says otherwise.</summary>
        public byte MBusControl { get; set; } = 0x08;

        public byte MBusCI { get; set; } = 0x72;

        /// <summary>Runtime state: selected by its secondary address (primary address FD).</summary>
        [JsonIgnore]
        public bool MBusSelected { get; set; }

        [JsonIgnore]
        public byte MBusAccessNo { get; set; }
    }

    /// <summary>
    /// M-Bus (EN 13757-2/-3): short frames 10 C A CS 16, long frames 68 L L 68 C A CI data CS 16,
    /// CS the byte sum of C..data; single character E5 as the acknowledgement. SND_NKE deselects;
    /// SND_UD with CI 52 to address FD selects by secondary address (F nibbles and FF bytes are
    /// wildcards); REQ_UD2 to FD is answered by a selected meter with RSP_UD: C A=FD CI 72, the
    /// 12-byte fixed header (ID 4 BCD LE, manufacturer, version, medium, access no., status,
    /// signature) and the data records.
    /// </summary>
    public sealed class MeterBusAnswerer : IProtocolAnswerer
    {
        const byte Ack = 0xE5;
        const byte Network = 0xFD;
        const byte Broadcast = 0xFF;

        public string Name => "MBus";

        public byte[] Answer(StandInDevice device, byte[] req)
        {
            if (req.Length == 5 && req[0] == 0x10 && req[4] == 0x16 && Sum(req, 1, 2) == req[3])
                return Short(device, req[1], req[2]);
            if (req.Length >= 9 && req[0] == 0x68 && req[3] == 0x68 && req[1] == req[2] && req.Length == req[1] + 6
                && req[req.Length - 1] == 0x16 && Sum(req, 4, req[1]) == req[req.Length - 2])
                return Long(device, req[4], req[5], req[6], req.Skip(7).Take(req[1] - 3).ToArray());
            return null;
        }

        static byte[] Short(StandInDevice dev, byte c, byte a)
        {
            if ((c & 0xDF) == 0x40 && (a == Network || a == Broadcast)) // SND_NKE: deselect; no answer to a broadcast
            {
                dev.MBusSelected = false;
                return a == Broadcast ? null : new[] { Ack };
            }
            if ((c & 0xDF) == 0x5B && a == Network && dev.MBusSelected) // REQ_UD2
                return RspUd(dev);
            return null;
        }

        static byte[] Long(StandInDevice dev, byte c, byte a, byte ci, byte[] data)
        {
            if ((c & 0xDF) != 0x53 || a != Network || ci != 0x52 || data.Length != 8) return null; // only SND_UD select
            dev.MBusSelected = Matches(data, SecondaryAddress(dev));
            return dev.MBusSelected ? new[] { Ack } : null;
        }

        static byte[] SecondaryAddress(StandInDevice dev) =>
            Bcd4Le(dev.Serial).Concat(BitConverter.GetBytes(dev.MBusManufacturer)).Concat(new[] { dev.MBusVersion, dev.MBusMedium }).ToArray();

        static bool Matches(byte[] sent, byte[] own)
        {
            for (int i = 0; i < 4; i++)
                if (((sent[i] & 0xF0) != 0xF0 && (sent[i] & 0xF0) != (own[i] & 0xF0)) || ((sent[i] & 0x0F) != 0x0F && (sent[i] & 0x0F) != (own[i] & 0x0F)))
                    return false;
            for (int i = 4; i < 8; i++)
                if (sent[i] != 0xFF && sent[i] != own[i])
                    return false;
            return true;
        }

        static byte[] RspUd(StandInDevice dev)
        {
            var body = new List<byte> { dev.MBusControl, Network, dev.MBusCI };
            if (dev.MBusCI == 0x72)
            {
                body.AddRange(SecondaryAddress(dev));
                body.AddRange(new byte[] { dev.MBusAccessNo++, 0x00, 0x00, 0x00 }); // access no., status, signature
            }
            foreach (var record in dev.MBusRecords)
                body.AddRange(StandInTable.ParseHex(record));
            body.AddRange(new byte[] { 0x04, 0x6D });
            body.AddRange(TypeF(dev.Now()));

            var frame = new List<byte> { 0x68, (byte)body.Count, (byte)body.Count, 0x68 };
            frame.AddRange(body);
            frame.Add(Sum(body.ToArray(), 0, body.Count));
            frame.Add(0x16);
            return frame.ToArray();
        }

        /// <summary>Type F date-time: minute, hour, day with year bits 0-2, month with year bits 3-6.</summary>
        static byte[] TypeF(DateTime t)
        {
            int y = t.Year % 100;
            return new[] { (byte)t.Minute, (byte)t.Hour, (byte)(t.Day | (y & 0x07) << 5), (byte)(t.Month | (y >> 3) << 4) };
        }

        /// <summary>The identification number as 8 BCD digits, least significant byte first.</summary>
        static byte[] Bcd4Le(uint serial) => StandIn.Bcd(serial).Reverse().ToArray();

        static byte Sum(byte[] data, int offset, int count)
        {
            byte sum = 0;
            for (int i = offset; i < offset + count; i++)
                sum += data[i];
            return sum;
        }
    }
}

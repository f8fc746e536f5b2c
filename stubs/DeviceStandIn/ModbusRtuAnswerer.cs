// Modbus RTU part of the device stand-in (see StandIn.cs): a stand-in for the field devices, not a device.

using System;
using System.Collections.Generic;
using System.Linq;
using static DeviceStandIn.StandIn;

namespace DeviceStandIn
{
    public sealed partial class StandInDevice
    {
        /// <summary>Modbus slave address (1-247) the device answers to.</summary>
        public byte NetworkNumber { get; set; }

        /// <summary>
        /// Holding registers (fc 3 read, fc 6/16 write) keyed by register address, "3543" or "0xDD7".
        /// A value is hex bytes in wire order, 2 per register: "00004148" fills the key and the next register.
        /// </summary>
        public Dictionary<string, string> HoldingRegisters { get; set; } = new Dictionary<string, string>();

        /// <summary>Input registers (fc 4 read), laid out like HoldingRegisters.</summary>
        public Dictionary<string, string> InputRegisters { get; set; } = new Dictionary<string, string>();

        /// <summary>Coils (fc 1 read, fc 5/15 write) keyed by coil address.</summary>
        public Dictionary<string, bool> Coils { get; set; } = new Dictionary<string, bool>();

        /// <summary>Discrete inputs (fc 2 read) keyed by input address.</summary>
        public Dictionary<string, bool> DiscreteInputs { get; set; } = new Dictionary<string, bool>();
    }

    /// <summary>
    /// Modbus RTU: addr fc data CRC16 (CRC-16/MODBUS, low byte first). Reads fc 1-4, writes fc 5, 6,
    /// 15, 16; an address the table does not hold gets the exception answer addr fc|0x80 02 CRC.
    /// Silent on a bad CRC, another address or a frame of the wrong length.
    /// </summary>
    public sealed class ModbusRtuAnswerer : IProtocolAnswerer
    {
        public const byte ExIllegalFunction = 0x01;
        public const byte ExIllegalAddress = 0x02;
        public const byte ExIllegalValue = 0x03;

        public string Name => "ModbusRTU";

        public byte[] Answer(StandInDevice device, byte[] req)
        {
            if (req.Length < 8 || !CrcOk(req) || req[0] != device.NetworkNumber) return null;
            return Modbus(device, req);
        }

        /// <summary>The answer to a whole frame already addressed to the device with a good CRC, or null.</summary>
        public static byte[] Modbus(StandInDevice dev, byte[] req)
        {
            byte fc = req[1];
            int start = req[2] << 8 | req[3];
            int qty = req[4] << 8 | req[5];
            switch (fc)
            {
                case 1:
                case 2:
                {
                    if (req.Length != 8) return null;
                    if (qty < 1 || qty > 2000) return Exception(req, ExIllegalValue);
                    var map = fc == 1 ? dev.Coils : dev.DiscreteInputs;
                    var data = new byte[(qty + 7) / 8];
                    for (int i = 0; i < qty; i++)
                    {
                        if (!TryBit(map, start + i, out var key)) return Exception(req, ExIllegalAddress);
                        if (map[key]) data[i / 8] |= (byte)(1 << (i % 8));
                    }
                    return Reply(req, data);
                }
                case 3:
                case 4:
                {
                    if (req.Length != 8) return null;
                    if (qty < 1 || qty > 125) return Exception(req, ExIllegalValue);
                    var data = ReadRegisters(fc == 3 ? dev.HoldingRegisters : dev.InputRegisters, start, qty);
                    return data == null ? Exception(req, ExIllegalAddress) : Reply(req, data);
                }
                case 5: // value FF 00 = on, 00 00 = off
                {
                    if (req.Length != 8) return null;
                    if (!(req[4] == 0xFF || req[4] == 0) || req[5] != 0) return Exception(req, ExIllegalValue);
                    if (!TryBit(dev.Coils, start, out var key)) return Exception(req, ExIllegalAddress);
                    dev.Coils[key] = req[4] == 0xFF;
                    return req;
                }
                case 6:
                {
                    if (req.Length != 8) return null;
                    if (ReadRegisters(dev.HoldingRegisters, start, 1) == null) return Exception(req, ExIllegalAddress);
                    WriteRegisters(dev.HoldingRegisters, start, req.Skip(4).Take(2).ToArray());
                    return req;
                }
                case 15:
                case 16:
                {
                    if (req.Length < 9 || req.Length != 9 + req[6]) return null;
                    var data = req.Skip(7).Take(req[6]).ToArray();
                    if (fc == 15)
                    {
                        if (qty < 1 || data.Length != (qty + 7) / 8) return Exception(req, ExIllegalValue);
                        var keys = new string[qty];
                        for (int i = 0; i < qty; i++)
                            if (!TryBit(dev.Coils, start + i, out keys[i])) return Exception(req, ExIllegalAddress);
                        for (int i = 0; i < qty; i++)
                            dev.Coils[keys[i]] = (data[i / 8] & (1 << (i % 8))) != 0;
                    }
                    else
                    {
                        if (qty < 1 || data.Length != 2 * qty) return Exception(req, ExIllegalValue);
                        if (ReadRegisters(dev.HoldingRegisters, start, qty) == null) return Exception(req, ExIllegalAddress);
                        WriteRegisters(dev.HoldingRegisters, start, data);
                    }
                    return WithCrc(req.Take(6).ToArray());
                }
                default:
                    return Exception(req, ExIllegalFunction);
            }
        }

        /// <summary>Bytes of qty registers from start, or null when one of them is not in the table.</summary>
        public static byte[] ReadRegisters(Dictionary<string, string> map, int start, int qty)
        {
            var data = new List<byte>();
            for (int r = start; r < start + qty; r++)
            {
                if (!TryRegister(map, r, out var key, out int offset)) return null;
                data.AddRange(StandInTable.ParseHex(map[key]).Skip(offset).Take(2));
            }
            return data.ToArray();
        }

        /// <summary>Stores data (2 bytes per register) from register start on; every register must be held.</summary>
        public static void WriteRegisters(Dictionary<string, string> map, int start, byte[] data)
        {
            for (int i = 0; i < data.Length / 2; i++)
            {
                TryRegister(map, start + i, out var key, out int offset);
                var bytes = StandInTable.ParseHex(map[key]);
                bytes[offset] = data[2 * i];
                bytes[offset + 1] = data[2 * i + 1];
                map[key] = Convert.ToHexString(bytes);
            }
        }

        /// <summary>The entry holding register r and the byte offset of r in it.</summary>
        static bool TryRegister(Dictionary<string, string> map, int r, out string key, out int offset)
        {
            foreach (var kv in map)
            {
                long first = StandInTable.ParseKey(kv.Key);
                int count = StandInTable.ParseHex(kv.Value).Length / 2;
                if (r >= first && r < first + count)
                {
                    key = kv.Key;
                    offset = (int)(r - first) * 2;
                    return true;
                }
            }
            key = null;
            offset = 0;
            return false;
        }

        static bool TryBit(Dictionary<string, bool> map, int address, out string key)
        {
            key = map.Keys.FirstOrDefault(k => StandInTable.ParseKey(k) == address);
            return key != null;
        }

        /// <summary>addr fc n data CRC.</summary>
        public static byte[] Reply(byte[] req, byte[] data) =>
            WithCrc(new[] { req[0], req[1], (byte)data.Length }.Concat(data).ToArray());

        /// <summary>addr fc|0x80 code CRC.</summary>
        public static byte[] Exception(byte[] req, byte code) =>
            WithCrc(new[] { req[0], (byte)(req[1] | 0x80), code });
    }
}

/*
 * Builds and decodes M-Bus frames for the meter protocol. Request helpers assemble short frames
 * (0x10, C, A, checksum, 0x16) and a long selection frame (0x68, L, L, 0x68, body, checksum,
 * 0x16), with checksums from CRCHash.CheckSumCRC. LoadVariableData reads the 12-byte fixed header
 * of a reply, then walks its data records. In each record a DIF byte gives size and type, an
 * optional DIFE follows, and a VIF block picks the target group variable. The data is then decoded
 * as a binary or BCD number, or converted to a date-time layout, before being loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Extensions;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Protocol
{
    /// <summary>
    /// Fixed data header of a variable-data reply, filled field by field in wire order by
    /// GetFixedDataHeade: 4 + 2 + 1 + 1 + 1 + 1 + 2 = 12 bytes.
    /// </summary>
    public class FixedDataHeaderModel
    {
        public UInt32 IdentificationNo;

        public UInt16 Manufr;

        public byte Version;

        public MediumFixedData Medium;

        public byte AccessNo;

        public byte Status;

        public UInt16 Signature;
    }

    public class DIFVariableInfoBlock
    {
        /// <summary>
        /// Data sizes in bits per DIF data type; Length divides by 8, so BitInteger24 gives 3 bytes
        /// and DigitBCD12 gives 6.
        /// </summary>
        Dictionary<DataTypes, int> LenghtsInBits = new Dictionary<DataTypes, int>() {
              { DataTypes.NoData,0 },
              { DataTypes.BitInteger8, 8 },
              { DataTypes.BitInteger16, 16 },
              { DataTypes.BitInteger24, 24 },
              { DataTypes.BitInteger32, 32 },
              { DataTypes.BitReal32, 32 },
              { DataTypes.BitInteger48, 48 },
              { DataTypes.BitInteger64, 64 },
              { DataTypes.SelectionForReadout, 0 },
              { DataTypes.DigitBCD2, 8 },
              { DataTypes.DigitBCD4, 16 },
              { DataTypes.DigitBCD6, 24 },
              { DataTypes.DigitBCD8, 32 },
              { DataTypes.VariableLength, 0 },
              { DataTypes.DigitBCD12, 48 },
              { DataTypes.SpecialFunctions, 64 }
              };
        public int Length
        {
            get
            {
                // Variable-length data reports -1; LoadVariableData passes this to ReadBytes,
                // which throws, and its catch then ends parsing.
                if (DataType == DataTypes.VariableLength)
                    return -1;
                return LenghtsInBits[DataType] / 8;
            }
        }

        public DataTypes DataType { get; }

        public Functions Function { get; }

        public bool StorageLSB { get; }

        public bool Extension { get; }

        /// <summary>
        /// Splits a DIF byte: bits 0-3 data type, bits 4-5 function, bit 6 storage-number LSB, bit
        /// 7 extension (a DIFE follows).
        /// </summary>
        public DIFVariableInfoBlock(byte b)
        {
            DataType = (DataTypes)(b & 0x0F);
            Function = (Functions)((b & 0x30) >> 4);
            StorageLSB = (b & 0x40) != 0;
            Extension = (b & 0x80) != 0;
        }
    }

    public class DIFEVariableInfoBlock
    {
        public int StorageNumber { get; }

        public int Tariff { get; }

        public int Device { get; }

        public bool Extension { get; }

        /// <summary>
        /// Splits a DIFE byte: bits 0-3 storage number, bits 4-5 tariff, bit 6 device unit, bit 7
        /// extension.
        /// </summary>
        public DIFEVariableInfoBlock(byte b)
        {
            StorageNumber = b & 0x0F;
            Tariff = (b & 0x30) >> 4;
            Device = (b & 0x40) >> 6;
            Extension = (b & 0x80) != 0;
        }
    }

    public static class MeterBusUtilits
    {
        public static UInt32 GetSerialNumber(BinaryReader source)
        {
            // Reads the 4-byte BCD identification number; a short read throws
            // InvalidDataException, and the digits become a number through BCDToString and
            // UInt32.Parse.
            byte[] b = new byte[4];
            if (source.Read(b, 0, b.Length) != b.Length)
                throw new InvalidDataException();
            return UInt32.Parse(BCDConverter.BCDToString(b));
        }

        public static FixedDataHeaderModel GetFixedDataHeade(BinaryReader source)
        {
            // Fields are read in declaration order; BinaryReader reads the UInt16 fields
            // little-endian.
            FixedDataHeaderModel result = new FixedDataHeaderModel
            {
                IdentificationNo = GetSerialNumber(source),
                Manufr = source.ReadUInt16(),
                Version = source.ReadByte(),
                Medium = (MediumFixedData)source.ReadByte(),
                AccessNo = source.ReadByte(),
                Status = source.ReadByte(),
                Signature = source.ReadUInt16(),
            };
            return result;
        }

        public static DIFVariableInfoBlock GetDIFInfoBlock(BinaryReader source)
        {
            return new DIFVariableInfoBlock(source.ReadByte());
        }

        public static DIFEVariableInfoBlock GetDIFEInfoBlock(BinaryReader source)
        {
            return new DIFEVariableInfoBlock(source.ReadByte());
        }

        public static VIFVariableInfoBlock GetVIFInfoBlock(BinaryReader source)
        {
            return new VIFVariableInfoBlock(source);
        }

        public static int BufferCopy(byte[] buff, byte[] toBuff)
        {
            // Copies to the start of toBuff, which must be at least as long as buff.
            Buffer.BlockCopy(buff, 0, toBuff, 0, buff.Length);
            return buff.Length;
        }

        public static byte[] PacketCmdClearSelected()
        {
            List<byte> result = new List<byte>();
            result.Add(0x10);

            byte[] body = new byte[] {
                0x40, 0xFF
                };
            // The checksum covers only the C and A bytes, here 0x40 and the broadcast address
            // 0xFF.
            byte crc = CRCHash.CheckSumCRC(body, 0, body.Length);

            result.AddRange(body);
            result.Add(crc);
            result.Add(0x16);

            return result.ToArray();
        }

        public static byte[] PacketCmdSelectedDevice(UInt32 deviceAdress)
        {
            List<byte> body = new List<byte>();

            body.Add(0x73);
            body.Add(0xFD);
            body.Add(0x52);
            // The four BCD bytes of the ID are in host byte order from BitConverter; four further
            // fixed bytes close the body.
            body.AddRange(BitConverter.GetBytes(BCDConverter.UInt32ToBCD32(deviceAdress)));
            body.Add(0x6A);
            body.Add(0x0D);
            body.Add(0x01);
            body.Add(0x0D);

            // Both L bytes hold the body length, 11 here, giving a 17-byte frame.
            List<byte> packet = new List<byte>() {
                0x68,
                (byte)body.Count(),
                (byte) body.Count(),
                0x68
            };
            packet.AddRange(body.ToArray());
            packet.Add(CRCHash.CheckSumCRC(body.ToArray(), 0, body.Count));
            packet.Add(0x16);

            return packet.ToArray();
        }

        public static byte[] PacketMakeCmdGroup(UInt32 functionCode)
        {
            List<byte> packet = new List<byte>() { 0x10 };
            // The low two bytes of the code, in host order, become C and A: 0x1234 on a
            // little-endian host gives 10 34 12, checksum, 16.
            byte[] hexVal = BitConverter.GetBytes(functionCode).Take(2).ToArray();
            byte crc = CRCHash.CheckSumCRC(hexVal, 0, hexVal.Length);
            packet.AddRange(hexVal);
            packet.Add(crc);
            packet.Add(0x16);

            return packet.ToArray();
        }

        public static bool IsPacketClearSelected(byte[] packet)
        {
            // True when packet matches a freshly built reset frame.
            return PacketCmdClearSelected().CompareBuffers(packet);
        }

        public static byte[] ConvertDateTime(byte[] buff, TimePointMagnitudes timePoint)
        {
            List<byte> res = new List<byte>();

            // Type G date: day in bits 0-4, month in bits 8-11, year split over bits 5-7 (low) and
            // 12-14 (high). Bytes 0F 33 give 0x330F: day 15, month 3, year 24, stored as 2024.
            if (timePoint == TimePointMagnitudes.Date)//TypeG
            {
                UInt16 val = BitConverter.ToUInt16(buff, 0);
                int day = val & 0x1F;
                int month = (val >> 8) & 0xF;
                int year = ((val >> 9) & 0x38) | ((val >> 5) & 0x07);
                // Two-digit years below 70 are placed in the 2000s, others in the 1900s.
                if (year < 70)
                    year += 2000;
                else
                    year += 1900;
                // Output layout for both types: Int16 year in host order, month, day, hour,
                // minute, second, 7 bytes in all; an unrecognised time point yields an empty
                // array.
                res.AddRange(BitConverter.GetBytes((Int16)year));
                res.Add((byte)month);
                res.Add((byte)day);

                res.Add((byte)0);//hour
                res.Add((byte)0);//minute
                res.Add((byte)0);//second
            }

            // Type F date-time: minute bits 0-5, hour bits 8-12, day bits 16-20, month bits 24-27,
            // year bits 21-23 (low) and 28-30 (high); seconds are not carried and stay 0.
            if (timePoint == TimePointMagnitudes.TimeDate)//TypeF
            {
                UInt32 val = BitConverter.ToUInt32(buff, 0);
                int second = 0;
                int minute = (int)val & 0x3F;
                int hour = (int)(val >> 8) & 0x1F;
                int day = (int)(val >> 16) & 0x1F;
                int month = (int)(val >> 24) & 0xF;
                int year = (int)(val >> 25) & 0x38 | (int)(val >> 21) & 0x07;
                if (year < 70)
                    year += 2000;
                else
                    year += 1900;
                res.AddRange(BitConverter.GetBytes((Int16)year));
                res.Add((byte)month);
                res.Add((byte)day);

                res.Add((byte)hour);
                res.Add((byte)minute);
                res.Add((byte)second);
            }

            return res.ToArray();
        }

        private static ulong DecodeValue(byte[] buff, DataTypes type)
        {
            bool bcd = type == DataTypes.DigitBCD2 || type == DataTypes.DigitBCD4 || type == DataTypes.DigitBCD6
                || type == DataTypes.DigitBCD8 || type == DataTypes.DigitBCD12;
            ulong res = 0;
            // Walks from the last byte, the most significant: BCD {0x34,0x12} gives 1234, binary
            // {0x34,0x12} gives 0x1234.
            for (int i = buff.Length - 1; i >= 0; i--)
                res = bcd ? res * 100 + (ulong)((buff[i] >> 4) * 10 + (buff[i] & 0x0F)) : (res << 8) | buff[i];
            return res;
        }

        public static bool LoadVariableData(BinaryReader source, GroupOfVariables group)
        {
            List<string> lst = new List<string>();
            // Reset runs before any record is read; the fixed header is read only to move past it.
            group.Reset();
            GetFixedDataHeade(source);
            // Records are read until the stream ends; any exception, such as running out of bytes
            // in ReadByte, ends the loop and keeps what was loaded so far.
            while (source.BaseStream.Length > source.BaseStream.Position)
            {
                try
                {
                    DIFVariableInfoBlock difb = GetDIFInfoBlock(source);
                    // A set extension bit means a DIFE byte follows; it is consumed here, before
                    // the VIF.
                    if (difb.Extension)
                        GetDIFEInfoBlock(source);//dife
                    VIFVariableInfoBlock vifb = GetVIFInfoBlock(source);

                    // ReadBytes returns fewer bytes if the stream ends early, so the last record
                    // can come out short.
                    byte[] buff = source.ReadBytes(difb.Length);
                    // Time points are reshaped into the 7-byte layout of ConvertDateTime before
                    // loading.
                    if (vifb.Units == UnitsVariableData.TimePoint)
                        buff = ConvertDateTime(buff, (TimePointMagnitudes)vifb.Magnitude);
                    // Numeric records are decoded here; time points and records whose VIF Mask is
                    // 0x6d take the raw path below.
                    if (vifb.Mask != 0x6d && vifb.Units != UnitsVariableData.TimePoint)
                    {
                        ulong hres = DecodeValue(buff, difb.DataType);


                        // The VIF Mask selects the group variable; unmatched records are skipped,
                        // and a variable whose IsLoaded is already set keeps its earlier value.
                        ASlaveVariable v = group.GetVariable(vifb.Mask);
                        if (v != null && !v.IsLoaded)
                        {
                            // Values up to uint.MaxValue are loaded as 4 bytes, larger ones as 8,
                            // both in host byte order.
                            byte[] b = hres <= uint.MaxValue ? BitConverter.GetBytes((uint)hres) : BitConverter.GetBytes(hres);
                            v.LoadDataFromBuffer(b, 0, b.Length);
                            lst.Add($"Value: {v.GetMathValueToString()} - Name: {v.Name}");
                        }
                    }
                    else
                    {
                        // This path loads the bytes without checking IsLoaded, so a later record
                        // with the same key replaces an earlier one.
                        ASlaveVariable v = group.GetVariable(vifb.Mask);
                        if (v != null)
                        {
                            v.LoadDataFromBuffer(buff, 0, buff.Length);
                            lst.Add($"Value: {v.GetMathValueToString()} - Name: {v.Name}");
                        }
                    }
                }
                catch (Exception)
                {
                    break;
                }
            }
            return false;
        }
    }
}

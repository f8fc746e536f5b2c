/*
 * Builds the Modbus RTU style frames sent to the device and parses the payloads of its replies.
 * Each builder lays out an address byte, a function code, register bytes and a payload, then
 * appends a CRC16 of everything before it. The archive task calls the builders step by step and
 * passes the reply payloads back to the two parsers. The quality constants classify the status
 * byte that follows each value inside an archive record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Transactions
{
    class BKT7ProtocolUtilites
    {
        /// <summary>
        /// Writes the variable list back as 6-byte entries, a 4-byte mask then a 2-byte size, in
        /// host byte order from BitConverter. The byte count 6 * list.Count fits in one byte only
        /// for up to 42 entries.
        /// </summary>
        internal static byte[] CreateVariableWrite(uint deviceAdress, List<BKT7VariablesModel> list)
        {
            List<byte> pacet = new List<byte>();

            // Only the low 8 bits of the address are sent; every builder here uses the same cast.
            pacet.Add((byte)deviceAdress);
            pacet.Add(0x10);
            pacet.AddRange(new byte[] { 0x3F, 0xFF, 0x00, 0x00, (byte)(6 * list.Count) });

            foreach (BKT7VariablesModel item in list)
            {
                pacet.AddRange(BitConverter.GetBytes(item.Mask));
                pacet.AddRange(BitConverter.GetBytes(item.DataSize));
            }

            // The CRC is computed over every byte added so far and is appended last.
            pacet.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(pacet.ToArray())));

            return pacet.ToArray();
        }
        internal static byte[] MakePacetReadCurrentVariable(uint deviceAdress)
        {
            List<byte> pacet = new List<byte>();

            pacet.Add((byte)deviceAdress);
            pacet.AddRange(new byte[] { 0x03, 0x3F, 0xFE, 0x00, 0x00 });
            pacet.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(pacet.ToArray())));

            return pacet.ToArray();
        }

        internal static byte[] MakePacetRequestWriteValueType(uint deviceAdress, VariablePeriodType periodType)
        {
            byte _periodType;

            // None maps to 0x05; every other period type is sent as its enum value minus one.
            if (periodType == VariablePeriodType.None)
                _periodType = 0x05;
            else
                _periodType = (byte)(periodType - 1);

            List<byte> pacet = new List<byte>();

            pacet.Add((byte)deviceAdress);
            pacet.AddRange(new byte[] { 0x10, 0x3F, 0xFD, 0x00, 0x00, 0x02, _periodType, 0x00 });
            pacet.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(pacet.ToArray())));

            return pacet.ToArray();
        }

        internal static byte[] MakePacketWriteDateTimeArchive(uint deviceAdress, DateTime dateTime)
        {
            List<byte> pacet = new List<byte>
            {
                (byte)deviceAdress,
               0x10,
               0x3F, 0xFB,
               0x00, 0x00, 0x04,
               (byte)dateTime.Day, (byte)dateTime.Month, (byte)(dateTime.Year - 2000), (byte)dateTime.Hour
            };
            pacet.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(pacet.ToArray())));

            return pacet.ToArray();
        }

        internal static byte[] MakePacketArchiveDateRange(uint deviceAdress)
        {
            List<byte> pacet = new List<byte>();

            pacet.Add((byte)deviceAdress);
            pacet.AddRange(new byte[] { 0x03, 0x3F, 0xF6, 0x00, 0x00 });
            pacet.AddRange(BitConverter.GetBytes(CRCHash.GetCRC16(pacet.ToArray())));

            return pacet.ToArray();
        }

        /// <summary>
        /// Reads 6-byte entries (a 4-byte mask and a 2-byte size) and keeps those whose mask is in
        /// the device's current variable group. Other entries are skipped whole, and a trailing
        /// fragment shorter than 6 bytes is ignored.
        /// </summary>
        internal static List<BKT7VariablesModel> ParsePacetVariableGroup(BKT7Device _taskSource, byte[] pacet)
        {
            List<BKT7VariablesModel> values = new List<BKT7VariablesModel>();

            int _n = 0;
            while (_n + 6 <= pacet.Length)
            {
                byte[] buff = new byte[4];
                Buffer.BlockCopy(pacet, _n, buff, 0, buff.Length);
                uint _mask = BitConverter.ToUInt32(buff, 0);

                if (_taskSource.G_AllCurrentVariableGroup.Any(r => r.Mask == _mask))
                {
                    _n += 4;
                    buff = new byte[2];
                    Buffer.BlockCopy(pacet, _n, buff, 0, buff.Length);
                    ushort _dataSize = BitConverter.ToUInt16(buff, 0);
                    _n += 2;
                    values.Add(new BKT7VariablesModel(_mask, _dataSize));
                }
                else
                    _n += 6;
            }

            return values;
        }

        /// <summary>
        /// Expects three 4-byte groups of day, month, year minus 2000 and hour: the hourly start,
        /// the end and the monthly start. Any exception, such as a month of 0 or a buffer that is
        /// too short, yields null, which the caller reports as a protocol error.
        /// </summary>
        internal static BKT7ArchiveDataRange ParsePacketArchiveDateRange(byte[] pacet)
        {
            try
            {
                return new BKT7ArchiveDataRange()
                {
                    StartArchiveHour = new DateTime(pacet[2] + 2000, pacet[1], pacet[0], pacet[3], 0, 0),
                    EndArchiveTime = new DateTime(pacet[6] + 2000, pacet[5], pacet[4], pacet[7], 0, 0),
                    StartArchiveMonthly = new DateTime(pacet[10] + 2000, pacet[9], pacet[8], pacet[11], 0, 0)
                };
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Mask and byte size of one archived variable, kept in the order the device lists them.
        /// </summary>
        internal class BKT7VariablesModel
        {
            internal uint Mask;
            internal ushort DataSize;
            internal BKT7VariablesModel(uint mask, ushort dataSize)
            {
                Mask = mask;
                DataSize = dataSize;
            }
        }

        internal class BKT7ArchiveDataRange
        {
            public DateTime StartArchiveHour;
            public DateTime EndArchiveTime;
            public DateTime StartArchiveMonthly;
        }

        /// <summary>
        /// Values of the quality byte that follows each value in an archive record.
        /// </summary>
        internal static readonly byte OPC_QUALITY_GOOD = 0xC0;
        internal static readonly byte OPC_QUALITY_BAD = 0x00;
        internal static readonly byte OPC_QUALITY_CONFIG_ERROR = 0x04;
        internal static readonly byte OPC_QUALITY_DEVICE_FAILURE = 0x0C;
        internal static readonly byte OPC_QUALITY_UNCERTAIN = 0x40;
        internal static readonly byte OPC_QUALITY_SENSOR_CAL = 0x50;
    }
}

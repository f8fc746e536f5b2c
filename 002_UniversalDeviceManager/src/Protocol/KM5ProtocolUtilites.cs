/*
 * Helpers shared by KM5Protocol. They cut the body out of a reply after its 5-byte header, turn
 * device dates into a 7-byte form or a DateTime, decode text through the codeChars table and map
 * reply error codes to TransactionResult values. They also build archive requests and split
 * archive replies across a list of template variables, each cloned and filled in list order, with
 * the date kept apart from the values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Protocol
{
    public static class KM5ProtocolUtilites
    {
        /// <summary>
        /// Bytes without an entry in codeChars are dropped, so the string can be shorter than the
        /// input.
        /// </summary>
        internal static string GetEncodingToString(byte[] buff)
        {
            var list = new List<char>();
            foreach (var av in buff)
            {
                if (codeChars.ContainsKey(av))
                {
                    list.Add(codeChars[av]);
                }
            }
            return new string(list.ToArray());
        }
        /// <summary>
        /// Letters outside ASCII take two bytes each in UTF-8, so the result length can differ from
        /// the input's.
        /// </summary>
        internal static byte[] GetEncodingUTF8ToBytes(byte[] buff)
        {
            return System.Text.Encoding.UTF8.GetBytes(GetEncodingToString(buff));
        }

        /// <summary>
        /// Count of bytes before the body; byte 4, the last of them, is the byte
        /// KM5Protocol.ParsePacket compares with the request.
        /// </summary>
        internal static readonly int HEADER_COUNT = 5;

        /// <summary>
        /// Returns exactly length bytes after the header, or null if the packet is shorter than 5 +
        /// length; any trailing bytes are ignored. Example: a 23-byte body needs a packet of at
        /// least 28 bytes.
        /// </summary>
        internal static byte[] GetBody(byte[] pacet, int length)
        {
            if (length + HEADER_COUNT > pacet.Length)
            {
                return null;
            }

            return pacet.Skip(HEADER_COUNT).Take(length).ToArray();
        }

        /// <summary>
        /// Takes the first 8 body bytes, and returns null when the reply is too short.
        /// </summary>
        internal static byte[] GetDateTime(byte[] pacet)
        {
            pacet = GetBody(pacet, 8);
            if (pacet == null) return null;
            return GetDateTimeConvertBytes(pacet);
        }

        /// <summary>
        /// After body is passed to BCDConverter.BCDToByteArray (its return value is not used), the
        /// result is read from body. It holds the year as a 2-byte BitConverter value of body[3] +
        /// 2000, then body[2], body[1], body[5], body[6] and body[7] as month, day, hour, minute
        /// and second. body[0] and body[4] are not read, and the result is always 7 bytes.
        /// </summary>
        internal static byte[] GetDateTimeConvertBytes(byte[] body)
        {
            var isChange = false;

            BCDConverter.BCDToByteArray(body);

            var bytes = new List<byte>();
            bytes.AddRange(BitConverter.GetBytes((UInt16)(body[3] + 2000)));
            bytes.Add(body[2]);
            bytes.Add(body[1]);
            // Hour 24 is rewritten as hour 0 of the next day through DateTime.AddDays, which also
            // rolls over month and year: 31 December at hour 24 becomes 1 January of the following
            // year at hour 0. This path also sets body[5] to 0 in the caller's array, and the
            // DateTime constructor throws if the fields are not a valid date.
            if (body[5] == 24)
            {
                body[5] = 0;
                isChange = true;
            }
            bytes.Add(body[5]);
            bytes.Add(body[6]);
            bytes.Add(body[7]);
            if (isChange)
            {
                var year = BitConverter.ToInt16(new byte[] { bytes[0], bytes[1] }, 0);
                var month = bytes[2];
                var day = bytes[3];
                var hour = bytes[4];
                var minute = bytes[5];
                var second = bytes[6];
                var newTime = new DateTime(year, month, day, hour, minute, second);
                newTime = newTime.AddDays(1);
                bytes.Clear();
                bytes.AddRange(BitConverter.GetBytes((UInt16)newTime.Year));
                bytes.Add((byte)newTime.Month);
                bytes.Add((byte)newTime.Day);
                bytes.Add((byte)newTime.Hour);
                bytes.Add((byte)newTime.Minute);
                bytes.Add((byte)newTime.Second);
            }

            return bytes.ToArray();
        }
        /// <summary>
        /// Same conversion, returned as a DateTime; the constructor throws
        /// ArgumentOutOfRangeException when a month, day or time field is out of range.
        /// </summary>
        internal static DateTime GetDateTimeConvert(byte[] body)
        {
            body = GetDateTimeConvertBytes(body);

            var year = BitConverter.ToInt16(new byte[] { body[0], body[1] }, 0);
            var month = body[2];
            var day = body[3];
            var hour = body[4];
            var minute = body[5];
            var second = body[6];

            return new DateTime(year, month, day, hour, minute, second);
        }
        /// <summary>
        /// Загрузить данные из пакета в Переменную
        /// </summary>
        /// <param name="pacet">Весь пакет</param>
        /// <param name="variable">Переменная для заполнения данными</param>
        /// <returns>Были ли обработаны данные переменной</returns>
        internal static bool LoadVariable(byte[] pacet, ASlaveVariable variable)
        {
            // Returns false both when the packet is too short and when the variable refuses the
            // data.
            var body = GetBody(pacet, variable.DataSize);
            return body != null && variable.LoadDataFromBuffer(body, 0, body.Length);
        }

        /// <summary>
        /// Layout of the 23-byte archive-info body: state byte, first row number (bytes 1-2), first
        /// date (3-10), last row number (11-12), last date (13-20) and number of lines (21-22).
        /// KM5Protocol.ParsePacket rebuilds the same layout for function 51. Returns null if the
        /// packet is too short.
        /// </summary>
        internal static KM5ProtocolArchiveInfo GetArchiveInfo(byte[] pacet)
        {
            var body = GetBody(pacet, 23);
            if (body == null) return null;

            return new KM5ProtocolArchiveInfo()
            {
                State = body[0],
                RowNumberFirst = BitConverter.ToUInt16(body, 1),
                DateTimeFirst = GetDateTimeConvert(body.Skip(3).Take(8).ToArray()),
                RowNumberLast = BitConverter.ToUInt16(body, 11),
                DateTimeLast = GetDateTimeConvert(body.Skip(13).Take(8).ToArray()),
                NumberOfLines = BitConverter.ToUInt16(body, 21)
            };
        }

        /// <summary>
        /// Codes not listed give Undefined, and KM5Protocol.ParsePacket turns
        /// TemporaryEmploymentOfResources into NoAnswer.
        /// </summary>
        internal static TransactionResult GetErrorStatus(byte code)
        {
            switch (code)
            {
                case 239:
                    return TransactionResult.ParamIntervalError;
                case 240:
                    return TransactionResult.ParamMissingError;
                case 241:
                    return TransactionResult.TemporaryEmploymentOfResources;
                case 251:
                case 252:
                case 253:
                case 254:
                case 255:
                    return TransactionResult.ProtocolException;
            }
            return TransactionResult.Undefined;
        }

        /// <summary>
        /// Archive request: address, function 65, archive type byte, 2-byte index and 6 zero bytes.
        /// The fields after the function code fill 1 + 2 + 6 = 9 bytes, matching the parameter
        /// field of other requests, and the CRC over all of them is appended last.
        /// </summary>
        internal static int MakePacetArchive(uint deviceAdress, VariablePeriodType archiveType,
            short index, byte[] sendBuff)
        {
            var bytes = new List<byte>();
            var add = BitConverter.GetBytes(BCDConverter.UInt32ToBCD32(deviceAdress));

            bytes.AddRange(add);
            bytes.Add(65);
            bytes.Add(GetArchiveType(archiveType));
            bytes.AddRange(BitConverter.GetBytes(index));
            bytes.AddRange(new byte[6]);

            var crc = CRCHash.GetCRC_KM5(bytes.ToArray());

            bytes.AddRange(crc);

            System.Buffer.BlockCopy(bytes.ToArray(), 0, sendBuff, 0, bytes.Count);

            return bytes.Count;
        }
        /// <summary>
        /// The body is expected to hold the sum of all DataSize values plus 2. A packet too short
        /// for that, or an empty list, gives null; the empty check runs before variables[0] is
        /// read.
        /// </summary>
        internal static ArchiveDataModel GetArchiveVariables(byte[] pacet, IList<ASlaveVariable> variables)
        {
            var countBytes = variables.Sum(r => r.DataSize) + 2;
            var body = KM5ProtocolUtilites.GetBody(pacet, countBytes);

            if (body == null || !variables.Any())
            {
                return null;
            }

            var result = new ArchiveDataModel();
            var step = 0L;
            var beginNumberVarible = 0;

            // When the first variable is a SlaveVarDateTime, the first 8 body bytes are the date
            // and the other variables follow from offset 8. Each value variable is cloned, so the
            // template list stays unchanged, and the result of LoadDataFromBuffer is not checked.
            if (variables[0] is SlaveVarDateTime)
            {
                beginNumberVarible = 1;
                step = 8;
                var dataTimes = new byte[step];
                Buffer.BlockCopy(body, 0, dataTimes, 0, dataTimes.Length);
                result.DateTime = KM5ProtocolUtilites.GetDateTimeConvert(dataTimes);
                for (var i = beginNumberVarible; i < variables.Count; i++)
                {
                    var bufVariable = new byte[variables[i].DataSize];
                    Buffer.BlockCopy(body, (int)step, bufVariable, 0, bufVariable.Length);
                    step += variables[i].DataSize;

                    var variable = (ASlaveVariable)variables[i].Clone();
                    variable.LoadDataFromBuffer(bufVariable, 0, bufVariable.Length);
                    result.Variables.Add(variable);
                }
            }
            else
            {
                // Otherwise, a SlaveVarDateTime anywhere in the list takes DataSize + 2 bytes,
                // which is where the extra 2 in the expected size comes from, and
                // GetDateTimeConvert reads 8 of them. Example: a date of DataSize 6 followed by
                // values of 4 and 2 bytes needs 6 + 2 + 4 + 2 = 14 bytes, with the values at
                // offsets 8 and 12. If there are several dates, the last one wins.
                for (var i = beginNumberVarible; i < variables.Count; i++)
                {
                    byte[] data;
                    if (variables[i] is SlaveVarDateTime)
                    {
                        data = new byte[variables[i].DataSize + 2];
                        Buffer.BlockCopy(body, (int)step, data, 0, data.Length);
                        step += variables[i].DataSize + 2;
                        result.DateTime = KM5ProtocolUtilites.GetDateTimeConvert(data);
                    }
                    else
                    {
                        data = new byte[variables[i].DataSize];
                        Buffer.BlockCopy(body, (int)step, data, 0, data.Length);
                        step += variables[i].DataSize;
                        var sr = (ASlaveVariable)variables[i].Clone();
                        sr.LoadDataFromBuffer(data, 0, data.Length);
                        result.Variables.Add(sr);
                    }


                }
            }

            return result;
        }
        /// <summary>
        /// Hour, Day and Monthly give 0, 1 and 2; any other period falls back to 0, the same as
        /// Hour.
        /// </summary>
        internal static byte GetArchiveType(VariablePeriodType archiveType)
        {
            switch (archiveType)
            {
                case VariablePeriodType.Hour:
                    return 0;
                case VariablePeriodType.Day:
                    return 1;
                case VariablePeriodType.Monthly:
                    return 2;
            }

            return 0;
        }

        /// <summary>
        /// Lookup table used by GetEncodingToString and, through it, by the 16-byte text reply of
        /// KM5Protocol function 4.
        /// </summary>
        internal static Dictionary<byte, Char> codeChars = new Dictionary<byte, char>()
        {
            { 0, '0'},
            { 1, '1'},
            { 2, '2'},
            { 3, '3'},
            { 4, '4'},
            { 5, '5'},
            { 6, '6'},
            { 7, '7'},
            { 8, '8'},
            { 9, '9'},
            { 10, ' '},
            { 11, 'A'},
            { 12, 'Б'},
            { 13, 'В'},
            { 14, 'Г'},
            { 15, 'Д'},
            { 16, 'Е'},
            { 17, 'Ж'},
            { 18, 'З'},
            { 19, 'И'},
            { 20, 'Й'},
            { 21, 'К'},
            { 22, 'Л'},
            { 23, 'М'},
            { 24, 'Н'},
            { 25, 'О'},
            { 26, 'П'},
            { 27, 'Р'},
            { 28, 'С'},
            { 29, 'Т'},
            { 30, 'У'},
            { 31, 'Ф'},
            { 32, 'Х'},
            { 33, 'Ц'},
            { 34, 'Ч'},
            { 35, 'Ш'},
            { 36, 'Щ'},
            { 37, 'Ъ'},
            { 38, 'Ы'},
            { 39, 'Ь'},
            { 40, 'Э'},
            { 41, 'Ю'},
            { 42, 'Я'},
            { 43, 'D'},
            { 45, '!'},
            { 46, '%'},
            { 47, '('},
            { 48, ')'},
            { 49, '*'},
            { 50, '+'},
            { 51, ','},
            { 52, '-'},
            { 53, '.'},
            { 54, '/'},
            { 55, ':'},
            { 56, ';'},
            { 57, '<'},
            { 58, '='},
            { 59, '>'},
            { 60, '?'},
            { 61, 'N'},
            { 62, 'S'},
            { 63, '«'},
            { 64, 'G'},
            { 65, 'I'},
            { 66, 'J'},
            { 67, 'L'},
            { 68, 'R'},
            { 69, 'U'},
            { 70, 'V'},
            { 71, 'W'},
            { 72, 'Y'},
            { 73, 'Z'},
            { 74, 'Q'},
            { 75, 'a'},
            { 76, 'б'},
            { 77, 'в'},
            { 78, 'г'},
            { 79, 'д'},
            { 80, 'е'},
            { 81, 'ё'},
            { 82, 'ж'},
            { 83, 'з'},
            { 84, 'и'},
            { 85, 'й'},
            { 86, 'к'},
            { 87, 'л'},
            { 88, 'м'},
            { 89, 'н'},
            { 90, 'о'},
            { 91, 'п'},
            { 92, 'р'},
            { 93, 'с'},
            { 94, 'т'},
            { 95, 'у'},
            { 96, 'ф'},
            { 97, 'х'},
            { 98, 'ц'},
            { 99, 'ч'},
            { 100, 'ш'},
            { 101, 'щ'},
            { 102, 'ъ'},
            { 103, 'ы'},
            { 104, 'ь'},
            { 105, 'э'},
            { 106, 'ю'},
            { 107, 'я'},
            { 108, 'b'},
            { 109, 'd'},
            { 110, 'f'},
            { 111, 'g'},
            { 112, 'h'},
            { 113, 'i'},
            { 114, 'j'},
            { 115, 'k'},
            { 116, 'l'},
            { 117, 'm'},
            { 118, 'n'},
            { 119, 'q'},
            { 120, 'r'},
            { 121, 's'},
            { 122, 't'},
            { 123, 'u'},
            { 124, 'v'},
            { 125, 'w'},
            { 126, 'z'},
        };
    }
}

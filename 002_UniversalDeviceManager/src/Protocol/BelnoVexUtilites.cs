/*
 * Helpers for a mixed text and binary device protocol. On the text side they take the first {...}
 * body of a reply, turn TIME, DATE and VER bodies into byte payloads, and map E: error bodies to
 * TransactionResult codes. On the byte side they cut the data and a four-byte mask out of reply
 * frames, decode archive headers and records into BelnoVexArchiveHeader and ArchiveDataModel, and
 * write the ASCII archive download commands. Multi-byte frame fields are reversed before
 * BitConverter reads them, and six-byte timestamps are decoded by GetDateTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Protocol
{
    public static class BelnoVexUtilites
    {
        private static Regex _regBody;

        static BelnoVexUtilites()
        {
            // The pattern is non-greedy, so only the text inside the first pair of braces is
            // captured: "{A}{B}" yields "A".
            _regBody = new Regex(@"{(.*?)}");
        }

        internal static byte[] GetTimeBytes(string str)
        {
            string body = GetBody(str);
            if (body.StartsWith("TIME"))
            {
                // Everything after the first '=' is split into hour, minute and second, so
                // "TIME=08:30:00" gives 8, 30 and 0. Convert.ToByte throws on any part that is not
                // a number from 0 to 255.
                var endStr = body.Substring(body.IndexOf("=") + 1).Split(':');
                if(endStr.Length == 3)
                {
                    // Only the time comes from the string; the year, month and day are today's
                    // local date. The result is 7 bytes: the year as two bytes in host order, then
                    // month, day, hour, minute and second.
                    DateTime now = DateTime.Now;
                    var buff = new List<byte>();
                    buff.AddRange(BitConverter.GetBytes((ushort)now.Year));
                    buff.Add((byte)now.Month);
                    buff.Add((byte)now.Day);
                    buff.Add(Convert.ToByte(endStr[0]));
                    buff.Add(Convert.ToByte(endStr[1]));
                    buff.Add(Convert.ToByte(endStr[2]));
                    return buff.ToArray();
                }
            }
            return null;
        }

        internal static byte[] GetDateBytes(string str)
        {
            string body = GetBody(str);
            if (body.StartsWith("DATE"))
            {
                // The parts are day.month.year with a two-digit year. "DATE=15.03.24" becomes year
                // 2024, month 3 and day 15, followed by three zero time bytes, which is the same
                // 7-byte layout that GetTimeBytes builds.
                var endStr = body.Substring(body.IndexOf("=") + 1).Split('.');
                if (endStr.Length == 3)
                {
                    var buff = new List<byte>();
                    buff.AddRange(BitConverter.GetBytes((ushort)(Convert.ToByte(endStr[2]) + 2000)));
                    buff.Add(Convert.ToByte(endStr[1]));
                    buff.Add(Convert.ToByte(endStr[0]));
                    buff.Add(Convert.ToByte(0));
                    buff.Add(Convert.ToByte(0));
                    buff.Add(Convert.ToByte(0));
                    return buff.ToArray();
                }
            }
            return null;
        }

        internal static byte[] GetVersionBytes(string str)
        {
            string body = GetBody(str);
            // A body without the VER prefix, or whose text after '=' is not an unsigned 32-bit
            // number, returns null. Otherwise the result is the 4 bytes of the number in host byte
            // order.
            if (body.StartsWith("VER") && uint.TryParse(body.Substring(body.IndexOf("=") + 1), out uint version))
            {
                return BitConverter.GetBytes(version);
            }
            return null;
        }

        internal static TransactionResult CheckForErrors(string str)
        {
            string body = GetBody(str);

            // A reply with no braces, or with empty braces, counts as a protocol error.
            if (string.IsNullOrEmpty(body))
            {
                return TransactionResult.ProtocolException;
            }

            // The specific codes are checked first. A body that starts with E but matches none of
            // them is still an error, and any body that does not start with E is a success.
            if (body.StartsWith("E"))
            {
                if (body.StartsWith("E:CMD"))
                {
                    return TransactionResult.UndefinedFcodeError;
                }
                if (body.StartsWith("E:NPAR"))
                {
                    return TransactionResult.RequestLengthError;
                }
                if (body.StartsWith("E:PARAM"))
                {
                    return TransactionResult.ParamIntervalError;
                }
                if (body.StartsWith("E:PWD"))
                {
                    return TransactionResult.InvalidPassword;
                }
                else
                {
                    return TransactionResult.ProtocolException;
                }
            }
            return TransactionResult.Done;
        }

        internal static string GetBody(string str)
        {
            // When there is no match, Groups[1].Value is an empty string rather than null, so
            // callers can safely call StartsWith on it.
            return _regBody.Match(str).Groups[1].Value;
        }

        internal static byte[] GetBody(byte[] pacet)
        {
            // The data begins at offset 11, or at offset 17 when byte 5 holds 12 or 13, and runs
            // to the end of the packet.
            int start = 11;
            int count = pacet.Length - start;
            if (pacet[5] == 13 || pacet[5] == 12)           // DLC32
            {
                start = 17;
                count = pacet.Length - start;
            }
            var result = new byte[count];
            Buffer.BlockCopy(pacet, start, result, 0, result.Length);
            return result;
        }

        internal static uint GetMask(byte[] pacet)
        {
            int start = 7;
            int count = 4;
            if (pacet[5] == 13 || pacet[5] == 12)           // DLC32
            {
                start = 13;
                // For these frames the mask is the 4 bytes before the data at offset 17.
                count = 4;
            }
            var fullMask = new byte[count];
            Buffer.BlockCopy(pacet, start, fullMask, 0, fullMask.Length);
            // Reversing on a little-endian host makes the four bytes read as big-endian, so 00 00
            // 01 02 gives 258.
            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToUInt32(fullMask.Reverse().ToArray(), 0);
            }

            return BitConverter.ToUInt32(fullMask, 0);
        }

        public static BelnoVexArchiveHeader GetHeader(byte[] pacet)
        {
            // Shorter packets return null, even though the fields read below end at offset 27.
            if (pacet == null || pacet.Length < 96)
            {
                return null;
            }

            var value = new BelnoVexArchiveHeader();
            var bTmp = pacet.ToList();
            value.VirtlNum = (sbyte)bTmp[8];

            // Any value of byte 9 other than 0, 1 or 2 leaves ArchiveType at its default.
            if (bTmp[9] == 0)
            {
                value.ArchiveType = VariablePeriodType.Hour;
            }
            else if (bTmp[9] == 1)
            {
                value.ArchiveType = VariablePeriodType.Day;
            }
            else if (bTmp[9] == 2)
            {
                value.ArchiveType = VariablePeriodType.Monthly;
            }

            // Unlike GetMask, these fields are reversed without checking the host, so on a
            // little-endian host they read as big-endian. The mask is at offsets 12-15, the record
            // counters at 16-21 and the timestamp at 22-27.
            var bTmp2 = bTmp.Skip(12).Take(4).Reverse().ToArray();
            value.Mask = BitConverter.ToUInt32(bTmp2, 0);

            bTmp2 = bTmp.Skip(16).Take(2).Reverse().ToArray();
            value.NumRec = BitConverter.ToUInt16(bTmp2, 0);

            bTmp2 = bTmp.Skip(18).Take(2).Reverse().ToArray();
            value.NewRec = BitConverter.ToUInt16(bTmp2, 0);

            bTmp2 = bTmp.Skip(20).Take(2).Reverse().ToArray();
            value.MaxRec = BitConverter.ToUInt16(bTmp2, 0);

            bTmp2 = bTmp.Skip(22).Take(6).Reverse().ToArray();
            value.DateTime = GetDateTime(bTmp2);

            return value;
        }

        /// <summary>
        /// Expects the six bytes already reversed, in this order: year offset from 2000, month,
        /// day, second, minute, hour. For example, {24, 3, 15, 30, 45, 10} gives 2024-03-15
        /// 10:45:30; out-of-range values make the DateTime constructor throw.
        /// </summary>
        internal static DateTime GetDateTime(byte[] buff)
        {
            var second = buff[3];
            var minute = buff[4];
            var hour = buff[5];
            var day = buff[2];
            var month = buff[1];
            var year = buff[0] + 2000;

            return new DateTime(
                year,
                month,
                day,
                hour,
                minute,
                second
            );
        }

        internal static ArchiveDataModel GetArchiveVariables(byte[] pacet, IList<ASlaveVariable> variables)
        {
            const int posStart = 13;
            // The packet must be exactly 13 header bytes plus the DataSize of every variable. Any
            // other length, or a null packet, returns null.
            int size = posStart + variables.Sum(r => r.DataSize);
            if (pacet == null || size != pacet.Length)
            {
                return null;
            }

            var dateTimeBuff = new byte[6];
            // The record timestamp sits at offsets 6-11 and is reversed into the order GetDateTime
            // expects.
            Buffer.BlockCopy(pacet, 6, dateTimeBuff, 0, dateTimeBuff.Length);

            var result = new ArchiveDataModel()
            {
                DateTime = GetDateTime(dateTimeBuff.Reverse().ToArray())
            };

            var index = posStart;
            for (int i = 0; i < variables.Count; i++)
            {
                var buff = new byte[variables[i].DataSize];
                Buffer.BlockCopy(pacet, index, buff, 0, buff.Length);
                index += variables[i].DataSize;

                // Each value is loaded into a Clone of the list item, so this call does not fill
                // the passed-in variables.
                var variable = (ASlaveVariable)variables[i].Clone();
                variable.LoadDataFromBuffer(buff, 0, buff.Length);
                result.Variables.Add(variable);
            }

            return result;
        }

        internal static int MakePacketArchive(in MakeReadArchiveCmdArg arg, byte[] sndBuf)
        {
            byte[] main = null;
            // Only the three ARCHIVE_CURRENT codes are supported; any other code throws.
            if (arg.FunctionCode == (byte)FunctionCodeBelnoVex.ARCHIVE_CURRENT)
            {
                // The three commands differ only in the character after the space, and each ends
                // in a carriage return. sndBuf must hold at least 11 bytes, and only FunctionCode
                // is read from arg.
                main = Encoding.ASCII.GetBytes("/ARC/DLD =\r");
            }
            else if (arg.FunctionCode == (byte)FunctionCodeBelnoVex.ARCHIVE_CURRENT_NEXT)
            {
                main = Encoding.ASCII.GetBytes("/ARC/DLD +\r");
            }
            else if (arg.FunctionCode == (byte)FunctionCodeBelnoVex.ARCHIVE_CURRENT_BACK)
            {
                main = Encoding.ASCII.GetBytes("/ARC/DLD -\r");
            }

            if (main != null)
            {
                Buffer.BlockCopy(main, 0, sndBuf, 0, main.Length);
                return main.Length;
            }

            throw new NotImplementedException();
        }

    }
}

/*
 * Converts between DateTime values and device byte layouts described by format strings such as
 * "dd-MM-yy-hh". Each field is one byte, and the order of the fields gives the byte order. In
 * these formats the hour is written hh, and years are two digits counted from 2000. GetString
 * builds display text limited to the fields the device format contains.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace UniversalDeviceManager.Utilites
{
    public static class ParseVariableDateTime
    {
        public enum DateElement : byte
        {
            Year,
            Month,
            Day,
            Hour,
            Minute,
            Second
        }

        /// <summary>
        /// Keeps only those user-format parts whose text contains a device-format part, joined with
        /// '-'. Parts are split on '-' and ':' only, so a space-separated date and time stays a
        /// single part. The text gives the hour on a 24-hour clock (HH), as the devices' hh holds it.
        /// </summary>
        public static string GetString(DateTime dateTime, string deviceFormat, string userFormat = "dd.MM.yyyy HH:mm:ss")
        {
            // Without a device format the full user format is used. For device format "dd-MM-yy"
            // and the default user format, the parts are "dd.MM.yyyy HH", "mm" and "ss". Only the
            // first contains a device part, since the match is case-sensitive, so the result is
            // formatted as "dd.MM.yyyy HH".
            if (string.IsNullOrEmpty(deviceFormat))
                return dateTime.ToString(userFormat);

            var userParts = userFormat.Split(new char[] { '-', ':' }).ToList();
            var deviceParts = deviceFormat.Replace("hh", "HH").Split(new char[] { '-', ':' }).ToList();

            List<string> finalParts = new List<string>();

            foreach (var itemUser in userParts)
            {
                if (deviceParts.Any(r => itemUser.Contains(r)))
                    finalParts.Add(itemUser);
            }

            string commonDTformat = String.Join("-", finalParts);
            return dateTime.ToString(commonDTformat);
        }

        /// <summary>
        /// Finds a field's byte by the position of its letter in FormatTransform(format). For
        /// "dd-MM-yy-hh" that string is "dMyh", so the year is buff[2] + 2000. A field the format
        /// lacks returns 0.
        /// </summary>
        public static int GetDateTimeElement(DateElement date, string format, byte[] buff)
        {
            if (date == DateElement.Year)
            {
                if (format.Contains("yy"))
                {
                    int index = FormatTransform(format).IndexOf("y");
                    return buff[index] + 2000;
                }
            }
            else if (date == DateElement.Month)
            {
                if (format.Contains("MM"))
                {
                    int index = FormatTransform(format).IndexOf("M");
                    return buff[index];
                }
            }
            else if (date == DateElement.Day)
            {
                if (format.Contains("dd"))
                {
                    int index = FormatTransform(format).IndexOf("d");
                    return buff[index];
                }
            }
            else if (date == DateElement.Hour)
            {
                if (format.Contains("hh"))
                {
                    int index = FormatTransform(format).IndexOf("h");
                    return buff[index];
                }
            }
            else if (date == DateElement.Minute)
            {
                if (format.Contains("mm"))
                {
                    int index = FormatTransform(format).IndexOf("m");
                    return buff[index];
                }
            }
            else if (date == DateElement.Second)
            {
                if (format.Contains("ss"))
                {
                    int index = FormatTransform(format).IndexOf("s");
                    return buff[index];
                }
            }

            return 0;
        }

        /// <summary>
        /// Uses the same two-letter checks as GetDateTimeElement, so the hour needs lowercase hh
        /// and the month uppercase MM.
        /// </summary>
        public static bool IsFormated(string format, DateElement date)
        {
            if (date == DateElement.Year)
                return format.Contains("yy");
            else if (date == DateElement.Month)
                return format.Contains("MM");
            else if (date == DateElement.Day)
                return format.Contains("dd");
            else if (date == DateElement.Hour)
                return format.Contains("hh");
            else if (date == DateElement.Minute)
                return format.Contains("mm");
            else if (date == DateElement.Second)
                return format.Contains("ss");

            return false;
        }

        /// <summary>
        /// Keeps the first occurrence of each character and then drops the separators, leaving one
        /// letter per field: "hh:mm:ss" becomes "hms".
        /// </summary>
        public static string FormatTransform(string format)
        {
            return new string(format.Distinct().ToArray())
                .Replace("-", "").Replace(":", "");
        }

        /// <summary>
        /// Number of fields separated by '-' or ':'. For example, "dd-MM-yy-hh:mm" gives 5, and an
        /// empty string gives 1.
        /// </summary>
        public static int CountBytes(string format)
        {
            return format.Replace(":", "-").Split('-').Length;
        }

        /// <summary>
        /// Inverse of GetDateTimeElement: writes one byte per field in format order, so
        /// "dd-MM-yy-hh" with 7 March 2025 14:00 gives 7, 3, 25, 14. An empty or null format gives
        /// null.
        /// </summary>
        public static byte[] ConvertDateTimeToBytes(DateTime dateTime, string formatByte)
        {
            if (string.IsNullOrEmpty(formatByte))
                return null;

            string format = FormatTransform(formatByte);
            List<byte> buff = new List<byte>();

            do
            {

                if (format.StartsWith("y"))
                {
                    buff.Add((byte)(dateTime.Year - 2000));
                    format = format.TrimStart('y');
                }
                else if (format.StartsWith("M"))
                {
                    buff.Add((byte)(dateTime.Month));
                    format = format.TrimStart('M');
                }
                else if (format.StartsWith("d"))
                {
                    buff.Add((byte)(dateTime.Day));
                    format = format.TrimStart('d');
                }
                else if (format.StartsWith("h"))
                {
                    buff.Add((byte)(dateTime.Hour));
                    format = format.TrimStart('h');
                }
                else if (format.StartsWith("m"))
                {
                    buff.Add((byte)(dateTime.Minute));
                    format = format.TrimStart('m');
                }
                else if (format.StartsWith("s"))
                {
                    buff.Add((byte)(dateTime.Second));
                    format = format.TrimStart('s');
                }
                else
                {
                    // Any letter outside y, M, d, h, m and s, including a space, a dot or an
                    // uppercase H, stops the conversion.
                    throw new ArgumentException("Некорректная маска формата даты/времени для переменной SlaveVarDateTime");
                }

            }
            while (!string.IsNullOrEmpty(format));

            return buff.ToArray();
        }
    }
}

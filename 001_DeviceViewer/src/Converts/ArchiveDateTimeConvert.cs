/*
 * Multi-value converter that formats an archive record time as a text label, with precision set by
 * the archive period it receives as a second binding value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using UniversalDeviceManager;
using Convert = System.Convert;

namespace DeviceViewer.Converts
{
    public class ArchiveDateTimeConvert : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // With fewer than two values the input array is passed back unchanged, as it is when
            // the first value is not a DateTime or the conversion throws.
            if (values.Length < 2)
            {
                return values;
            }

            DateTime dateTime;
            object result;
            try
            {
                result = values[0];
                if (result is DateTime)
                {
                    dateTime = (DateTime)result;
                    string line = string.Empty;
                    // values[1] is read as a zero-based index, and adding one turns it into the
                    // VariablePeriodType value. A result that matches none of Hour, Day or Monthly
                    // leaves line empty, so the output is only the prefix.
                    switch ((VariablePeriodType)(System.Convert.ToInt16(values[1]) + 1))
                    {
                        // The Replace puts " : " between the date and the hour, which gives output
                        // like "yyyy-MM-dd : HH".
                        case VariablePeriodType.Hour: line = dateTime.ToString("yyyy-MM-dd HH").Replace(" ", " : "); break;
                        case VariablePeriodType.Day: line = dateTime.ToString("yyyy-MM-dd"); break;
                        case VariablePeriodType.Monthly: line = dateTime.ToString("yyyy-MM"); break;
                    }
                    result = "Время: " + line;
                }
                else
                {
                    return values;
                }
            }
            catch
            {
                return values;
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { value };
        }
    }
}

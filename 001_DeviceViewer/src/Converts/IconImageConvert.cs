/*
 * Value converter that maps a DeviceFlashStatus to a pack URI string for its status icon, for use
 * in image bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DeviceViewer.Models;
using Convert = System.Convert;

namespace DeviceViewer.Converts
{
    public class IconImageConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are not a DeviceFlashStatus, and statuses with no case below, are
            // returned unchanged.
            if (value is DeviceFlashStatus)
            {
                switch ((DeviceFlashStatus)value)
                {
                    case DeviceFlashStatus.Error: return @"pack://application:,,,/Images/error.png";
                    case DeviceFlashStatus.Info: return @"pack://application:,,,/Images/info.png";
                    case DeviceFlashStatus.Synchronization: return @"pack://application:,,,/Images/running.png";
                    case DeviceFlashStatus.Success: return @"pack://application:,,,/Images/success.png";
                    case DeviceFlashStatus.Warring: return @"pack://application:,,,/Images/warring.png";
                }
            }
            return value;
        }

        /// <summary>
        /// ConvertBack passes the value through unchanged and does not map a URI back to a status.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}

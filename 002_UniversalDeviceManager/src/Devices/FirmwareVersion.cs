/*
 * A firmware version held as one decimal number and ordered by that number. The comparison
 * operators route through one helper, so null can sit on either side, and a null version sorts
 * below any real version.
 */
using System;

namespace UniversalDeviceManager.Devices
{
    /// <summary>
    /// Версия прошивки устройства. Compared as a decimal number, so 2.14 is below 2.2, as
    /// versions read as raw / 100 are.
    /// </summary>
    [Serializable]
    public class FirmwareVersion : IComparable<FirmwareVersion>
    {
        public readonly double Value;

        /// <summary>
        /// The constructor is private, so the static factory is the only way to build a version.
        /// </summary>
        private FirmwareVersion(double value)
        {
            Value = value;
        }

        /// <summary>
        /// Создает версию прошивки из её числового значения, например 2.14
        /// </summary>
        public static FirmwareVersion Version(double value)
        {
            return new FirmwareVersion(value);
        }

        public int CompareTo(FirmwareVersion other)
        {
            // A null argument sorts below this version.
            return other == null ? 1 : Value.CompareTo(other.Value);
        }

        public static bool operator >=(FirmwareVersion left, FirmwareVersion right) => Compare(left, right) >= 0;

        public static bool operator <=(FirmwareVersion left, FirmwareVersion right) => Compare(left, right) <= 0;

        public static bool operator >(FirmwareVersion left, FirmwareVersion right) => Compare(left, right) > 0;

        public static bool operator <(FirmwareVersion left, FirmwareVersion right) => Compare(left, right) < 0;

        /// <summary>
        /// A null left side makes a result without calling CompareTo on it. Two nulls compare
        /// equal, and null on the left alone gives -1.
        /// </summary>
        private static int Compare(FirmwareVersion left, FirmwareVersion right)
        {
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null) ? 0 : -1;
            return left.CompareTo(right);
        }

        public override string ToString()
        {
            // The invariant culture keeps the dot separator under any system locale, so 2.14
            // prints as "2.14".
            return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

/*
 * Enums for mobile-network settings, each member carrying a Description label. Range lists radio
 * bands as single-bit values that can be combined into one mask. TimeZones lists whole-hour UTC
 * offsets, and each value is itself the offset in hours.
 */
using UniversalDeviceManager.Devices;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.ComponentModel;
using System.Reactive;
using System.Security.Policy;
using static System.Collections.Specialized.BitVector32;
using UniversalDeviceManager;
using System.Reactive.Concurrency;
using Splat;

namespace DeviceViewer.Controls.NbIot
{
    /// <summary>
    /// Each member is a distinct power of two, so bands combine with bitwise OR: RANGE_3 | RANGE_20
    /// gives 0x4 | 0x800 = 0x804. Bit positions don't follow band numbers; RANGE_8 is bit 5.
    /// Without [Flags], ToString on a combined value yields the number, not the member names.
    /// </summary>
    public enum Range
    {
        [Description("Полоса 1")]
        RANGE_1 = 0x1,     /** < “Band-1, 2100 MHz” */
        [Description("Полоса 2")]
        RANGE_2 = 0x2,     /** < “Band-2, 1900 MHz” */
        [Description("Полоса 3")]
        RANGE_3 = 0x4,     /** < “Band-3, 1800 MHz” */
        [Description("Полоса 4")]
        RANGE_4 = 0x8,     /** < “Band-4, 1700 MHz” */
        [Description("Полоса 5")]
        RANGE_5 = 0x10,     /** < “Band-5, 850 MHz” */
        [Description("Полоса 8")]
        RANGE_8 = 0x20,     /** < “Band-8, 900 MHz” */
        [Description("Полоса 12")]
        RANGE_12 = 0x40,    /** < “Band-12, 700 MHz” */
        [Description("Полоса 13")]
        RANGE_13 = 0x80,    /** < “Band-13, 700 MHz” */
        [Description("Полоса 17")]
        RANGE_17 = 0x100,    /** < “Band-17, 700 MHz” */
        [Description("Полоса 18")]
        RANGE_18 = 0x200,    /** < “Band-18, 800 MHz” */
        [Description("Полоса 19")]
        RANGE_19 = 0x400,    /** < “Band-19, 800 MHz” */
        [Description("Полоса 20")]
        RANGE_20 = 0x800,    /** < “Band-20, 800 MHz” */
        [Description("Полоса 25")]
        RANGE_25 = 0x1000,   /** < “Band-25, 1900 MHz” */
        [Description("Полоса 28")]
        RANGE_28 = 0x2000,   /** < “Band-28, 700 MHz” */
        [Description("Полоса 66")]
        RANGE_66 = 0x4000,   /** < “Band-66, 1700 MHz” */
        [Description("Полоса 70")]
        RANGE_70 = 0x8000,   /** < “Band-70, 1700 MHz” */
        /// <summary>
        /// The highest bit used is 16, so a mask with all seventeen bands is 0x1FFFF.
        /// </summary>
        [Description("Полоса 85")]
        RANGE_85 = 0x10000  /** < “Band-85, 700 MHz” */
    }

    /// <summary>
    /// Таймзона
    /// </summary>
    public enum TimeZones
    {
        /// <summary>
        /// Each value equals its offset in whole hours, from -12 to 14, so casting to int gives the
        /// hours directly; for example, TIMEZONE_P3 is 3. Offsets with minutes, such as UTC+5:30,
        /// have no member.
        /// </summary>
        [Description("UTC-12")]
        TIMEZONE_N12 = -12,
        [Description("UTC-11")]
        TIMEZONE_N11 = -11,
        [Description("UTC-10")]
        TIMEZONE_N10 = -10,
        [Description("UTC-9")]
        TIMEZONE_N9 = -9,
        [Description("UTC-8")]
        TIMEZONE_N8 = -8,
        [Description("UTC-7")]
        TIMEZONE_N7 = -7,
        [Description("UTC-6")]
        TIMEZONE_N6 = -6,
        [Description("UTC-5")]
        TIMEZONE_N5 = -5,
        [Description("UTC-4")]
        TIMEZONE_N4 = -4,
        [Description("UTC-3")]
        TIMEZONE_N3 = -3,
        [Description("UTC-2")]
        TIMEZONE_N2 = -2,
        [Description("UTC-1")]
        TIMEZONE_N1 = -1,
        [Description("UTC")]
        TIMEZONE_UTC = 0,
        [Description("UTC+1")]
        TIMEZONE_P1 = 1,
        [Description("UTC+2")]
        TIMEZONE_P2 = 2,
        [Description("UTC+3")]
        TIMEZONE_P3 = 3,
        [Description("UTC+4")]
        TIMEZONE_P4 = 4,
        [Description("UTC+5")]
        TIMEZONE_P5 = 5,
        [Description("UTC+6")]
        TIMEZONE_P6 = 6,
        [Description("UTC+7")]
        TIMEZONE_P7 = 7,
        [Description("UTC+8")]
        TIMEZONE_P8 = 8,
        [Description("UTC+9")]
        TIMEZONE_P9 = 9,
        [Description("UTC+10")]
        TIMEZONE_P10 = 10,
        [Description("UTC+11")]
        TIMEZONE_P11 = 11,
        [Description("UTC+12")]
        TIMEZONE_P12 = 12,
        [Description("UTC+13")]
        TIMEZONE_P13 = 13,
        [Description("UTC+14")]
        TIMEZONE_P14 = 14

    }

}

/*
 * Thirteen reporting intervals numbered 0 to 12 in increasing length, from one minute to one
 * month, each with a Russian Description label. The values are positions in this list, not
 * durations: EVERY_10_MINUTES is 2 and ONCE_DAY is 10, so converting a value to time needs a
 * lookup.
 */
using System.ComponentModel;

namespace DeviceViewer.Controls.NbIot
{
    public enum MessageTransmissionPeriod
    {
        [Description("Раз в 1 мин")]
        EVERY_1_MINUTE = 0,
        [Description("Раз в 5 мин")]
        EVERY_5_MINUTES = 1,
        [Description("Раз в 10 мин")]
        EVERY_10_MINUTES = 2,
        [Description("Раз в полчаса")]
        ONCE_EVERY_HALF_HOUR = 3,
        [Description("Раз в час")]
        ONCE_AN_HOUR = 4,
        [Description("Раз в 2 часа")]
        EVERY_2_HOURS = 5,
        [Description("Раз в 4 часа")]
        EVERY_4_HOURS = 6,
        [Description("Раз в 6 часов")]
        EVERY_6_HOURS = 7,
        [Description("Раз в 8 часов")]
        EVERY_8_HOURS = 8,
        [Description("Раз в 12 часов")]
        EVERY_12_HOURS = 9,
        [Description("Раз в сутки")]
        ONCE_DAY = 10,
        [Description("Раз в неделю")]
        ONCE_WEEK = 11,
        [Description("Раз в месяц")]
        ONCE_MONTH = 12,
    }
}

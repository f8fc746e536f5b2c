/*
 * An auto-updating group with an update period, five seconds by default, and tick timestamps. All
 * timestamps start at zero, and only code in the same assembly can set them.
 */
using System;

namespace UniversalDeviceManager.Groups
{
    public class TimeUpdatingGroup : AutoUpdatingGroup
    { 
        public TimeSpan UpdatePeriod = TimeSpan.FromSeconds(5);

        public TimeSpan LastBeginUpdateTick { get; internal set; } = TimeSpan.FromSeconds(0);

        public TimeSpan LastUpdatedTick { get; internal set; } = TimeSpan.FromSeconds(0);

        public TimeSpan TickToNextUpdate { get; internal set; } = TimeSpan.FromSeconds(0);

        public TimeUpdatingGroup(string nameGroup) : base(nameGroup)
        {
        }
    }
}

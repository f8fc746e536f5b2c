/*
 * Holds the per-channel state a scheduler loop carries between passes, on top of the buffers,
 * watchers and IO channel it inherits.
 */
using System;
using System.Diagnostics;
using System.Threading;
using UniversalDeviceManager.IO;
using UniversalDeviceManager.IO.Settings;

namespace UniversalDeviceManager
{
    internal class ShedulerArgument : ThreadFunDataInfo
    {
        internal Stopwatch WatcherLocal;
        internal LinkChannelSettingsA ChannelSettings;
        internal CancellationToken CancellationToken;
        internal ConnectionStateEnum ConnectionState;
        internal bool IsFirstConnect;
        /// <summary>
        /// Starts at zero, so the first pass waits for nothing. Reopen attempts default to 1000 ms
        /// apart.
        /// </summary>
        internal TimeSpan MsTickToNextLoop = TimeSpan.Zero;
        internal int TryReopenIOChannnelDelayMS = 1000;
        internal ShedulerArgument(int bufferSize) : base(bufferSize)
        { }
    }
}

/*
 * Holds the state one network master shares between its worker task and other threads: a
 * concurrent command queue, its device list, a cancellation source and a wake-up event. Set ends a
 * pending Wait early, and Cansel cancels the token while holding SynchronizationUnit.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.IO.Settings;

namespace UniversalDeviceManager
{
    internal class SingleNetMasterWorkingSet
    {
        internal readonly object SynchronizationUnit = new object();
        public int LastLocalTakId = 0;
        private CancellationTokenSource _cancellationTokenSource;
        public CancellationToken CancellationToken => _cancellationTokenSource.Token;
        public LinkChannelSettingsA LinkChannelSettings;
        public Task WorkingTask = null;
        internal ConcurrentQueue<MasterDeviceCommand> TaskListOfCommands;
        internal List<SlaveDevice> Devices;
        private AutoResetEvent _resetWait;
        internal HandlerStatus Status;

        public SingleNetMasterWorkingSet(int maxDeviceNetworks)
        {
            _cancellationTokenSource = new CancellationTokenSource();
            // Created signalled, so the first Wait returns at once. Each later Wait blocks until
            // Set or the timeout, and one Set releases one waiter.
            _resetWait = new AutoResetEvent(true);
            TaskListOfCommands = new ConcurrentQueue<MasterDeviceCommand>();
            // The argument sets only the list's initial capacity, not a limit.
            Devices = new List<SlaveDevice>(maxDeviceNetworks);
        }

        public void Wait(int delayMS) => _resetWait.WaitOne(delayMS);
        public void Wait(System.TimeSpan timeSpan) => _resetWait.WaitOne(timeSpan);
        public void Set() => _resetWait.Set();
        public void Cansel() { lock (SynchronizationUnit) { _cancellationTokenSource.Cancel(); } }
    }
}

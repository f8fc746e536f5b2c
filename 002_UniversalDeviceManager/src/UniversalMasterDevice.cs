/*
 * Registers slave devices on network channels and runs one long-running scheduler task per
 * channel, with channels keyed by their link channel settings. AddDevice and RemoveDevice do not
 * touch a channel's device list directly. They put AddDevice or RemoveDevice service commands into
 * the working set's command queue while holding its SynchronizationUnit lock, then call Set on it.
 * Each scheduler task opens the IO channel and pushes the connection state to its devices. While
 * connected, it runs scheduled groups, auto-update groups and queued commands through the
 * transactions executor. When it ends, it clears the working set, removes it from the dictionary
 * and marks it Destroyed; AddDevice checks that mark under the same lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Exceptions;
using UniversalDeviceManager.IO;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Transactions;

namespace UniversalDeviceManager {

    /// <summary>
    /// Представляет многоканального системного диспетчера устройств
    /// </summary>
    public sealed class UniversalMasterDevice : IUniversalMasterDevice, IDisposable {

        /// <summary>
        /// Checked against the current number of working sets in CreateChannel before a new channel
        /// is created.
        /// </summary>
        internal static short MAX_NUMBER_NETWORKS = 128;
        /// <summary>
        /// Passed to the constructor of every new SingleNetMasterWorkingSet.
        /// </summary>
        internal static short MAX_NUMBER_DEVICES_NETWORKS = 255;
        /// <summary>
        /// Passed to every ShedulerArgument that CreateSheduler builds.
        /// </summary>
        internal static readonly short IO_BUFFERS_SIZE = 512;
        /// <summary>
        /// Used when no scheduled group is enabled: the next loop deadline becomes the current
        /// local elapsed time plus 5 seconds.
        /// </summary>
        private static TimeSpan MAX_RESCAN_SLAVEDEVICES_LIST = new TimeSpan(hours: 0, minutes: 0, seconds: 5);

        #region public EVENTS

        /// <summary>
        /// Событие события об обмене сообщений(для каждой из попыток обмена генерируется отдельное событие с однимже идентификатором) 
        /// </summary>
        public event EventHandler <ExchangeMessageArgs> ExchangeMessageEvent;

        #endregion public EVENTS

        #region private fields

        /// <summary>
        /// Хранилище рабочих групп(каждая отдельная рабочая группа обслуживает одну сетевую линию)
        /// </summary>
        private ConcurrentDictionary<LinkChannelSettingsA, SingleNetMasterWorkingSet> _mastersOfNets;

        /// <summary>
        /// Генератор тегов для каждого поступающего на регистрацию устройства
        /// </summary>
        private int _slaveDevicesLastId;

        /// <summary>
        /// Held for the whole of AddDevice, so assigning the id, looking up the channel and
        /// creating a channel happen as one step; two devices with new, equal settings cannot both
        /// create a channel.
        /// </summary>
        private readonly object _lockAddDevice = new object();
        /// <summary>
        /// Started in the constructor and stopped in Dispose; it is also given to the transactions
        /// executor.
        /// </summary>
        private IReportManager _reporter;
        /// <summary>
        /// Does the actual exchanges and runs queued commands for every scheduler task; it reports
        /// traffic back through OnExchangeMessageEvent.
        /// </summary>
        private ITransactionsExecutor _transactionsExecutor;

        #endregion private fields

        #region public methods

        /// <summary>
        /// Динамически регистрирует устройство в диспетчере - DeviceMasterID заполнено верно
        /// </summary>
        /// <param name="newDevice"></param>
        /// <returns></returns>
        public bool AddDevice(SlaveDevice newDevice) {

            // A device without connection info or link settings cannot be routed to any channel,
            // so it is rejected before it gets an id.
            var connectionInfo = newDevice.GetConnectionInfo();
            if (connectionInfo == null || connectionInfo.LinkChannelSettings == null) {
                return false;
            }
            lock (_lockAddDevice) {
                // The id is taken before registration is known to succeed, so a device that
                // CreateChannel rejects still uses up a number.
                newDevice.DeviceMasterId = Interlocked.Increment(ref _slaveDevicesLastId);
                // The lookup depends on the equality of LinkChannelSettingsA, so devices whose
                // settings compare equal share one channel and one scheduler task.
                if (_mastersOfNets.TryGetValue(connectionInfo.LinkChannelSettings, out
                    var workingSet)) {
                    try {
                        lock (workingSet.SynchronizationUnit) {
                            // The scheduler marks a set Destroyed under this same lock, so this
                            // check and the enqueue below cannot interleave with its removal.
                            if (workingSet.Status != HandlerStatus.Destroyed) {
                                newDevice.SetDeviceStatus(SlaveDeviceState.Connecting);
                                newDevice.ShedulerWorkingSet = workingSet;
                                workingSet.TaskListOfCommands.Enqueue(new
                                                                          MasterDeviceCommand(ServiceCommand.AddDevice, newDevice));
                                return true;
                            }
                            // Clearing the variable stops the finally block from signalling a
                            // destroyed set; a fresh channel is created while both locks are still
                            // held.
                            workingSet = null;
                            return CreateChannel(newDevice, connectionInfo);
                        }
                    }
                    finally {
                        // Runs after the SynchronizationUnit lock is released and wakes the
                        // scheduler of the set the command was queued to.
                        workingSet?.Set();
                    }
                }
                return CreateChannel(newDevice, connectionInfo);
            }
        }

        /// <summary>
        /// Динамически исключает устройство из диапетчера
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public bool RemoveDevice(SlaveDevice device) {
            // A null device counts as already removed, so the call reports success.
            if (device == null) {
                return true;
            }
            var connectionInfo = device.GetConnectionInfo();
            SingleNetMasterWorkingSet workingSet;
            // A device already marked Removed, or one whose channel is not registered, is not
            // queued again, and false is returned.
            if (device.DeviceState != SlaveDeviceState.Removed && _mastersOfNets.TryGetValue(connectionInfo.LinkChannelSettings, out workingSet)) {
                lock (workingSet.SynchronizationUnit) {
                    device.SetDeviceStatus(SlaveDeviceState.Removed);
                    workingSet.TaskListOfCommands.Enqueue(new
                                                  MasterDeviceCommand(ServiceCommand.RemoveDevice, device));
                    // The device is detached from the set at once, while its RemoveDevice command
                    // waits in the queue for the scheduler.
                    device.ShedulerWorkingSet = null;
                }
                // Signals the scheduler after the lock is released, as AddDevice does.
                workingSet.Set();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Динамически исключает устройство из диапетчера
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public bool RemoveDevice(Guid deviceId) {
            // Only the Devices lists are searched, so a device whose AddDevice command is still
            // queued is not found here and the method returns false.
            foreach (SingleNetMasterWorkingSet workingSet in _mastersOfNets.Values) {
                var existingDevice = workingSet.Devices.FirstOrDefault(r => r.DeviceId == deviceId);
                if (existingDevice != null && existingDevice.DeviceState != SlaveDeviceState.Removed) {
                    lock (workingSet.SynchronizationUnit) {
                        existingDevice.SetDeviceStatus(SlaveDeviceState.Removed);
                        workingSet.TaskListOfCommands.Enqueue(new MasterDeviceCommand(ServiceCommand.RemoveDevice, existingDevice));
                        existingDevice.ShedulerWorkingSet = null;
                    }
                    workingSet.Set();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Создает канал связи для устройства
        /// </summary>
        /// <param name="newDevice">Регистрируемое устройство</param>
        /// <param name="connectionInfo">Описание подключения устройства</param>
        private bool CreateChannel(SlaveDevice newDevice, SlaveDeviceConnectionInfo connectionInfo) {
            SingleNetMasterWorkingSet master;
            // With the check written as <=, a new set is still created when the count equals
            // MAX_NUMBER_NETWORKS.
            if (_mastersOfNets.Count() <= MAX_NUMBER_NETWORKS) {
                master = new SingleNetMasterWorkingSet(MAX_NUMBER_DEVICES_NETWORKS);
                // The task is only created here; it starts only after the set is added to the
                // dictionary.
                Task newChannelTask = new Task(
                    () => TaskIOChannelSheduler(master), TaskCreationOptions.LongRunning);
                newDevice.ShedulerWorkingSet = master;
                newDevice.SetDeviceStatus(SlaveDeviceState.Connecting);
                master.WorkingTask = newChannelTask;
                // The set keeps a clone of the settings, and the scheduler later removes its
                // dictionary entry with that clone, so the key's equality must treat a clone as
                // equal to the original.
                master.LinkChannelSettings = connectionInfo.LinkChannelSettings.Clone() as LinkChannelSettingsA;
                // The first device reaches the Devices list through the same queued command as
                // devices added to an existing set.
                master.TaskListOfCommands.Enqueue(new MasterDeviceCommand(ServiceCommand.AddDevice, newDevice));

                // If another set with equal settings got there first, the task never starts, and
                // the device is marked as failed.
                if (_mastersOfNets.TryAdd(connectionInfo.LinkChannelSettings, master)) {
                    newChannelTask.Start();
                } else {
                    newDevice.SetDeviceStatus(SlaveDeviceState.OnProcessingError);
                    return false;
                }
            } else {
                // Too many channels: the device is marked with a processing error and nothing is
                // queued.
                newDevice.SetDeviceStatus(SlaveDeviceState.OnProcessingError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Закрыть каналом с указанными параметрами
        /// </summary>
        /// <param name="channelSettings"></param>
        public void ClosedChannel(LinkChannelSettingsA channelSettings) {
            // Only calls Cansel on the set; the scheduler task's finally block clears the devices
            // and removes the dictionary entry.
            if (_mastersOfNets.TryGetValue(channelSettings, out var workingSet)) {
                workingSet.Cansel();
            }
        }

        /// <summary>
        /// Возвращает список зарегистрированных устройств
        /// </summary>
        /// <returns></returns>
        public IEnumerable<SlaveDevice> GetSlaveDevices() {
            // Lazy: each set's Devices list is copied when it is reached, and then the devices in
            // its pending add and remove commands follow. A device whose RemoveDevice command is
            // still queued can therefore be yielded twice.
            foreach (SingleNetMasterWorkingSet workingSet in _mastersOfNets.Values) {
                foreach (var device in workingSet.Devices.ToList()) {
                    yield return device;
                }
                foreach (var device in GetDevicesCommnadTurn(workingSet)) {
                    yield return device;
                }
            }
        }

        public SlaveDevice GetSlaveDeviceOrDefault(Guid deviceId) {
            foreach (SingleNetMasterWorkingSet workingSet in _mastersOfNets.Values) {
                var device = workingSet.Devices.FirstOrDefault(r => r.DeviceId == deviceId);
                if (device != null) {
                    return device;
                }
                // Devices still waiting in an AddDevice command are found as well, so a device can
                // be looked up before its scheduler has taken it in.
                device = workingSet.TaskListOfCommands.Where(r => r.Command == ServiceCommand.AddDevice).Select(r => r.Tag as SlaveDevice).FirstOrDefault(r => r.DeviceId == deviceId);
                if (device != null) {
                    return device;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches registered devices only; a device that is only queued for adding raises
        /// DeviceNotFoundException.
        /// </summary>
        public SlaveDeviceState GetDeviceState(Guid deviceId) {
            foreach (SingleNetMasterWorkingSet workingSet in _mastersOfNets.Values) {
                var device = workingSet.Devices.FirstOrDefault(r => r.DeviceId == deviceId);
                if (device != null) {
                    return device.DeviceState;
                }
            }
            throw new  DeviceNotFoundException($"Устройство с серийным идентификатором {deviceId} - не найдено!");
        }

        /// <summary>
        /// Lazy, and covers only devices already in the Devices lists, not those waiting in the
        /// command queues.
        /// </summary>
        public IEnumerable<Guid> GetAllDeviceIdentifications() {
            foreach (SingleNetMasterWorkingSet workingSet in _mastersOfNets.Values) {
                foreach (var device in workingSet.Devices.ToList()) {
                    yield return device.DeviceId;
                }
            }
        }
        #endregion public methods

        #region Private methods

        /// <summary>
        /// Активация и первичное соедниение с каналом
        /// </summary>
        /// <param name="sheduler"></param>
        private void ConnectIO(ShedulerArgument sheduler) {

            // The channel object is created only once per sheduler and then kept across reconnects
            // and scheduler restarts; IsFirstConnect marks that the next open is the first one.
            if (sheduler.IOChannel == null) {
                sheduler.IOChannel = sheduler.ChannelSettings.CreateIOChannel(sheduler.CancellationToken);
                sheduler.IsFirstConnect = true;
            }
            // Creation can yield null; the state becomes IOError, which GetDeviceStatus maps to
            // OnProcessingError, and the loop tries again on the next pass.
            if (sheduler.IOChannel == null) {
                sheduler.ConnectionState = ConnectionStateEnum.IOError;
                return;
            }
            if (!sheduler.IOChannel.IsConnected) {
                // The first open happens without delay and returns at once; the caller reads
                // IsConnected afterwards.
                if (sheduler.IsFirstConnect) {
                    sheduler.ConnectionState = ConnectionStateEnum.Connecting;
                    sheduler.IOChannel.Open();
                    sheduler.IsFirstConnect = false;
                    return;
                }
                sheduler.ConnectionState = ConnectionStateEnum.ReConnecting;
                // Every later attempt first waits TryReopenIOChannnelDelayMS on the working set,
                // so a dead line is retried at that pace rather than in a tight loop.
                sheduler.WorkingParam.Wait(sheduler.TryReopenIOChannnelDelayMS);
                sheduler.IOChannel.Open();
            }
        }
        /// <summary>
        /// All three stopwatches start here. WatcherLocal is the clock for group deadlines and
        /// MsTickToNextLoop, and HpetWatcherGlobal stamps exchange events.
        /// </summary>
        private ShedulerArgument CreateSheduler(SingleNetMasterWorkingSet workingParam)
            => new ShedulerArgument(IO_BUFFERS_SIZE) {
                WorkingParam=workingParam,
                WatcherLocal = System.Diagnostics.Stopwatch.StartNew(),
                HpetWatcherGlobal = System.Diagnostics.Stopwatch.StartNew(),
                HpetWatcherPacketToPacket = System.Diagnostics.Stopwatch.StartNew(),
                CancellationToken = workingParam.CancellationToken,
                ChannelSettings = workingParam.LinkChannelSettings
        };

        /// <summary>
        /// Runs for the life of one channel: connect, update device states, serve devices while
        /// connected, or hand the sheduler to DefaultCommadHandler while disconnected. It ends on
        /// token cancellation, on any other exception, or when no devices are left and no AddDevice
        /// command is pending.
        /// </summary>
        internal void TaskIOChannelSheduler(SingleNetMasterWorkingSet workingParam) {

            ShedulerArgument sheduler = CreateSheduler(workingParam);
            try {
                // A restart keeps the same sheduler, so the open IO channel and the stopwatches
                // carry over.
                restart:
                try {
                    while (!sheduler.CancellationToken.IsCancellationRequested) {
                        ConnectIO(sheduler);
                        // Every registered device gets the same state derived from the channel,
                        // e.g. a channel that reports IsConnected gives Connected.
                        SlaveDeviceState currentState = GetDeviceStatus(sheduler.ConnectionState, sheduler.IOChannel);
                        workingParam.Devices.ForEach(device => device.SetDeviceStatus(currentState));
                        // Devices in queued commands other than AddDevice get their status too;
                        // these are set to Connecting when the link is up.
                        if (sheduler.IOChannel != null && sheduler.IOChannel.IsConnected || sheduler.ConnectionState == ConnectionStateEnum.Connected) {
                            SetStatusDevicesCommnadTurn(workingParam, SlaveDeviceState.Connecting);
                        } else {
                            SetStatusDevicesCommnadTurn(workingParam, currentState);
                        }
                        // The device loop repeats while the channel stays connected; a dropped
                        // link falls through to the reconnect path on the next outer pass.
                        while (sheduler.IOChannel != null && sheduler.IOChannel.IsConnected) {
                            sheduler.CancellationToken.ThrowIfCancellationRequested();
                            workingParam.Status = HandlerStatus.Working;
                            MainWorkOfSlaveDevices(sheduler);
                            // An empty device list ends the task through the TaskCanceledException
                            // handler, which restarts instead if a device is waiting to be added.
                            if (!workingParam.Devices.Any()) {
                                throw new TaskCanceledException("Планировщик для канала завершил свою работу т.к отсутствуют устройства необходимые для этого канала!");
                            }
                        }
                        if (sheduler.IOChannel == null || !sheduler.IOChannel.IsConnected) {
                            _transactionsExecutor.DefaultCommadHandler(sheduler);
                            if (!workingParam.Devices.Any()) {
                                throw new TaskCanceledException("Планировщик для канала завершил свою работу т.к отсутствуют устройства необходимые для этого канала!");
                            }
                        }
                    }
                    // The outer loop only exits when cancellation was requested, so this throws
                    // and takes the OperationCanceledException path.
                    sheduler.CancellationToken.ThrowIfCancellationRequested();
                } catch (TaskCanceledException) {
                    // The lock is taken and, on return, left held on purpose: the finally block
                    // sees Monitor.IsEntered and destroys the set before releasing it, so
                    // AddDevice cannot queue into the set in between.
                    Monitor.Enter(sheduler.WorkingParam.SynchronizationUnit);
                    // If an AddDevice command is pending, the lock is released and the scheduler
                    // starts over, so the queued device is taken in.
                    if (!workingParam.TaskListOfCommands.Any(r => r.Command == ServiceCommand.AddDevice)) {
                        return;
                    }
                    Monitor.Exit(sheduler.WorkingParam.SynchronizationUnit);
                    goto restart;
                }
                catch (OperationCanceledException) {
                    // Token cancellation always ends the task; the lock is held into the finally
                    // block for the same reason as above.
                    Monitor.Enter(sheduler.WorkingParam.SynchronizationUnit);
                    return;
                }
            } catch (Exception) {
                //В любом случае обеспечиваем закрытие коммууникационного канала
                return;
            } finally {
                // Teardown: the channel is closed if still connected, every remaining device is
                // set to NotConnected, and the device list and command queue are emptied.
                if (sheduler.IOChannel != null && sheduler.IOChannel.IsConnected) {
                    sheduler.IOChannel.CloseChannelAndDispose();
                }
                workingParam.Devices.ForEach(dev => {
                    dev.SetDeviceStatus(SlaveDeviceState.NotConnected);
                });
                workingParam.Devices.Clear();
                while (workingParam.TaskListOfCommands.TryDequeue(out var _)) {
                }
                // True on both cancellation paths, where the lock was taken above; after any other
                // exception, the lock is taken here instead.
                if (Monitor.IsEntered(sheduler.WorkingParam.SynchronizationUnit)) {
                    try {
                        _mastersOfNets.TryRemove(workingParam.LinkChannelSettings, out var _);
                        workingParam.Status = HandlerStatus.Destroyed;
                    } finally {
                        Monitor.Exit(sheduler.WorkingParam.SynchronizationUnit);
                    }
                } else {
                    lock (sheduler.WorkingParam.SynchronizationUnit) {
                        _mastersOfNets.TryRemove(workingParam.LinkChannelSettings, out var _);
                        workingParam.Status = HandlerStatus.Destroyed;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the channel state to a device state: ReConnecting gives ReConnecting, IOError gives
        /// OnProcessingError, a connected channel or the Connected state gives Connected, and
        /// anything else gives NotConnected.
        /// </summary>
        private SlaveDeviceState GetDeviceStatus(ConnectionStateEnum status, IOChannelA ioChannel) {

            if (status == ConnectionStateEnum.ReConnecting) {
                return SlaveDeviceState.ReConnecting;
            }
            if (status == ConnectionStateEnum.IOError) {
                return SlaveDeviceState.OnProcessingError;
            }
            if (ioChannel != null && ioChannel.IsConnected || status == ConnectionStateEnum.Connected) {
                return SlaveDeviceState.Connected;
            }
            if (ioChannel != null && ioChannel.IsConnected && status == ConnectionStateEnum.ReConnecting) {
                return SlaveDeviceState.Reconnected;
            }
            return SlaveDeviceState.NotConnected;
        }

        /// <summary>
        /// Запускает выполнение всех назначенных команд "по расписанию" не выполняя при этом прочих действий, позволяет выполнить поочередное выполнение команд в соответствии с их очередностью
        /// </summary>
        /// <param name="sheduler"></param>
        private void SubWorkScheduledGroup(ShedulerArgument sheduler) {
            // Each due group is processed by the executor, which returns that group's next due
            // time; MsTickToNextLoop is lowered to the earliest one. After each group, one queued
            // command is run, so commands are not held back until every group is done.
            foreach (var device in sheduler.WorkingParam.Devices.ToList()) {
                var groupsForUpdate = device.TimeUpdateGroups.Where(r => r.UpdateEnabled && sheduler.WatcherLocal.Elapsed >= r.TickToNextUpdate).ToList();
                sheduler.CancellationToken.ThrowIfCancellationRequested();
                foreach (var gr in groupsForUpdate) {
                    sheduler.CancellationToken.ThrowIfCancellationRequested();
                    var nextTimeUpdate = _transactionsExecutor.ProcessTimeUpdateGroup(sheduler, device, gr);
                    if (sheduler.MsTickToNextLoop > nextTimeUpdate) {
                        sheduler.MsTickToNextLoop = nextTimeUpdate;
                    }
                    if (sheduler.WorkingParam.TaskListOfCommands.TryDequeue(out var cmnd)) {
                        _transactionsExecutor.RunCommand(cmnd, sheduler);
                    }
                }
            }
        }

        private void SubWorkGroupAutoUpdate(ShedulerArgument sheduler) {
            var devs = sheduler.WorkingParam.Devices;
            // Auto-update groups only fill idle time: the loops stop as soon as a command is
            // queued or the next scheduled deadline is reached.
            for (var i = 0; IsFreeTime(sheduler) && i < devs.Count; i++) {
                var device = devs[i];
                var autoGroups = device.AutoUpdateGroups.Where(r => r.UpdateEnabled).ToList();
                if (autoGroups.Any()) {
                    for (var j = 0; IsFreeTime(sheduler) && j < autoGroups.Count; j++) {
                        var gr = autoGroups[j];
                        _transactionsExecutor.ProcessAutoUpdateGroup(sheduler, device, gr);
                    }
                }
            }
        }

        private void MainWorkOfSlaveDevices(ShedulerArgument sheduler) {
            // No enabled scheduled groups: the next loop is set 5 seconds ahead, e.g. an elapsed
            // time of 12 s gives a deadline of 17 s.
            if (!sheduler.WorkingParam.Devices.Any(r=>r.TimeUpdateGroups.Any(i=> i.UpdateEnabled))) {
                sheduler.MsTickToNextLoop = sheduler.WatcherLocal.Elapsed.Add(MAX_RESCAN_SLAVEDEVICES_LIST);
            } else {
                SubWorkScheduledGroup(sheduler);
                // The next loop is due when the earliest scheduled group is (as above if the last
                // one was stopped meanwhile); auto-update groups get the time until then.
                sheduler.MsTickToNextLoop = sheduler.WorkingParam.Devices.SelectMany(r => r.TimeUpdateGroups).Where(r => r.UpdateEnabled).Select(r => r.TickToNextUpdate).DefaultIfEmpty(sheduler.WatcherLocal.Elapsed.Add(MAX_RESCAN_SLAVEDEVICES_LIST)).Min();
            }
            SubWorkGroupAutoUpdate(sheduler);
            var devs = sheduler.WorkingParam.Devices;
            // The thread sleeps only if the time is still free and no auto-update group is
            // enabled. With a deadline of 17 s and 12.3 s elapsed, it waits 4.7 s on the working
            // set, the same object that AddDevice and RemoveDevice call Set on.
            if (IsFreeTime(sheduler)) {
                if (!devs.SelectMany(r => r.AutoUpdateGroups).Any(r => r.UpdateEnabled)) {
                    sheduler.WorkingParam.Wait(sheduler.MsTickToNextLoop - sheduler.WatcherLocal.Elapsed);
                }
            }
            // Commands left in the queue are drained before the next pass, with cancellation
            // checked after each one.
            while (sheduler.WorkingParam.TaskListOfCommands.TryDequeue(out var cmnd)) {
                _transactionsExecutor.RunCommand(cmnd, sheduler);
                sheduler.CancellationToken.ThrowIfCancellationRequested();
            }
            sheduler.CancellationToken.ThrowIfCancellationRequested();
        }
        /// <summary>
        /// True only while the command queue is empty and the local clock has not reached
        /// MsTickToNextLoop.
        /// </summary>
        private bool IsFreeTime(ShedulerArgument sheduler) => !sheduler.WorkingParam.TaskListOfCommands.Any() && sheduler.MsTickToNextLoop > sheduler.WatcherLocal.Elapsed;


        /// <summary>
        /// Выполняются в очередности назначения комманд
        /// </summary>
        /// <param name="workingSet"></param>
        /// <returns></returns>
        private IEnumerable<SlaveDevice> GetDevicesCommnadTurn(SingleNetMasterWorkingSet workingSet) {
            // Evaluated lazily over the live queue, so the result reflects the queue at
            // enumeration time.
            return workingSet.TaskListOfCommands.Where(r => r.Command == ServiceCommand.AddDevice || r.Command == ServiceCommand.RemoveDevice).Select(r=>r.Tag as SlaveDevice);
        }
        private void SetStatusDevicesCommnadTurn(SingleNetMasterWorkingSet workingSet, SlaveDeviceState status) {
            // AddDevice commands are left out, so queued new devices keep the state AddDevice or
            // CreateChannel gave them.
            workingSet.TaskListOfCommands.Where(r => r.Command != ServiceCommand.AddDevice).Select(r => r.Tag as SlaveDevice).Where(r=>r!=null).ToList().ForEach(devices => devices.SetDeviceStatus(status));
        }

#endregion Private methods

        #region ehancement events

        private void OnExchangeMessageEvent(HighPriorityTask task, ShedulerArgument sheduler, int length, LogEventType logEventType) {
            // The handler is read once into a local, so unsubscribing between the null check and
            // the call cannot leave a null handler to be invoked.
            var _event = Volatile.Read(ref ExchangeMessageEvent);
            if (_event != null) {
                var args = new ExchangeMessageArgs();
                // For sent or received packets, the first length bytes of the matching buffer are
                // copied (BlockCopy throws if length exceeds it). For EndTransaction, the array
                // stays zero-filled and the transaction result is set instead.
                args.Message = new byte[length];
                switch (logEventType) {
                    case LogEventType.PacketSent: {
                        Buffer.BlockCopy(sheduler.SndBuf, 0, args.Message, 0, args.Message.Length);
                        break;
                    }
                    case LogEventType.PacketReceived: {
                        Buffer.BlockCopy(sheduler.RcvBuf, 0, args.Message, 0, args.Message.Length);
                        break;
                    }
                    case LogEventType.EndTransaction: {
                        args.TransactionResult = task.LastTransactionResult;
                        break;
                    }
                }
                args.Time = sheduler.HpetWatcherGlobal.Elapsed;
                args.TaskId = task.TaskID;
                args.TaskName = task.GetType().Name;
                args.LogType = logEventType;
                // The sender is the task's DeviceSource, not this manager.
                _event(task.DeviceSource, args);
            }
        }

        #endregion ehancement events

        /// <summary>
        /// Asks every channel to cancel and detaches its devices, then stops the reporter; it does
        /// not wait for the scheduler tasks to finish.
        /// </summary>
        public void Dispose() {
            foreach (var workingSet in _mastersOfNets.Values) {
                workingSet.Cansel();
                foreach (var device in workingSet.Devices) {
                    device.ShedulerWorkingSet = null;
                }
            }
            _reporter.StopReporter();
        }

        #region CTOR
        public UniversalMasterDevice() {
            // Registers the code page provider, so encodings not built into .NET Core can be
            // fetched by code page.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            _mastersOfNets = new ConcurrentDictionary<LinkChannelSettingsA, SingleNetMasterWorkingSet>();
            _reporter=new ReportManager();
            _transactionsExecutor = new TransactionsExecutor(_reporter, new ExchangeMessage(OnExchangeMessageEvent));
            // The reporter is started only after the executor has been given it.
            _reporter.StartReporter();
        } 
        #endregion
    }
}

/*
 * Runs device transactions over a channel owned by a scheduler and passes their results to a
 * background reporter. RunCommand and DefaultCommadHandler dispatch queued master commands. Both
 * add or remove slave devices in the scheduler's working list. RunCommand executes priority tasks
 * and sequences, while DefaultCommadHandler answers them at once with ChannelNotReady. Every task,
 * whether single, part of a sequence or built for an auto-update group, goes through
 * GetAndProcessHighPriorityTransaction: it checks the task's lifetime, loads the device's link
 * settings into the channel, exchanges packets with up to three attempts each and then reports the
 * result. ReportManager queues report callbacks and runs them on its own long-running worker task,
 * apart from the thread doing the exchange, while ReportManager.Null discards them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.IO;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Transactions;

namespace UniversalDeviceManager
{
    internal class TransactionsExecutor : ITransactionsExecutor
    {
        private IReportManager _reporter;
        /// <summary>
        /// Optional hook told of each sent packet, each received answer and each transaction end,
        /// with the byte count (0 for the end event); when null no events are raised.
        /// </summary>
        private ExchangeMessage _exchange; 
                
        internal TransactionsExecutor(IReportManager reporter, ExchangeMessage exchange = null)
        {
            // Replaced with ReportManager.Null when null, so every report call below can be made
            // without a null check.
            _reporter = reporter ?? ReportManager.Null;
            _exchange = exchange;
        }

        /// <summary>
        /// Handles one command from the scheduler: the Tag must hold the type matching Command,
        /// otherwise the command is ignored, as are commands of any other kind. Priority tasks and
        /// sequences run synchronously on the caller's thread, so this returns only after their
        /// exchange ends, and a requested cancellation comes out as OperationCanceledException.
        /// </summary>
        public void RunCommand(MasterDeviceCommand masterDeviceCommand, ShedulerArgument sheduler)
        {
            var listDevices = sheduler.WorkingParam.Devices;

            if (masterDeviceCommand.Command == ServiceCommand.PerformPriorityTask)
            {
                var task = masterDeviceCommand.Tag as HighPriorityTask;
                if (task != null)
                {
                    GetAndProcessHighPriorityTransaction(sheduler, task);
                }
            }
            else if (masterDeviceCommand.Command == ServiceCommand.AddDevice)
            {
                var device = masterDeviceCommand.Tag as SlaveDevice;
                if (device != null)
                {
                    // A device already marked Removed is dropped here instead of being added back.
                    if (device.DeviceState == SlaveDeviceState.Removed ) return;
                    // Reference comparison keeps the list free of duplicates; a device already
                    // present is not set to Connected again.
                    if (!listDevices.Any((r) => r == device))
                    {
                        listDevices.Add(device);
                        device.SetDeviceStatus(SlaveDeviceState.Connected);
                    }
                }
            }
            else if (masterDeviceCommand.Command == ServiceCommand.RemoveDevice)
            {
                var removeDevice = masterDeviceCommand.Tag as SlaveDevice;
                if (removeDevice != null)
                {
                    listDevices.Remove(removeDevice);
                }
            }
            else if (masterDeviceCommand.Command == ServiceCommand.SequentialTransactions)
            {
                var sequential = masterDeviceCommand.Tag as SequentialTransactions;
                if (sequential != null)
                {
                    SequentialTransactions(sheduler, sequential);
                }
            }
        }
        /// <summary>
        /// Runs the sequence's tasks in order on the shared channel, each restarted with
        /// StartInternal first. The optional IntermediateResult predicate gets the whole task list
        /// and the task just finished, and stops the chain when it returns true. lastResult ends as
        /// the result of the last task run, or Undefined if Tasks is empty, and that value goes to
        /// the completion report.
        /// </summary>
        public void SequentialTransactions(ShedulerArgument sheduler, SequentialTransactions transactions)
        {
            TransactionResult lastResult = TransactionResult.Undefined;

            foreach (var i in transactions.Tasks)
            {
                i.StartInternal();
                GetAndProcessHighPriorityTransaction(sheduler, i);
                lastResult = i.LastTransactionResult;
                if (transactions.IntermediateResult != null && transactions.IntermediateResult(transactions.Tasks, i))
                {
                    break;
                }

                //задвача отменена. прерываем цепочки заданий
                sheduler.CancellationToken.ThrowIfCancellationRequested();
            }

            // Reached only when no cancellation was thrown, so a cancelled chain gets no
            // completion report from here.
            _reporter.ReportSequentialTransactionsCompleted(lastResult, transactions);
        }

        /// <summary>
        /// Builds one read request for the group's auto-updating variables and runs it at once as a
        /// task of its own; nothing is read when the group has no such variables or the list comes
        /// back empty. Besides the task's own report from GetAndProcessHighPriorityTransaction, the
        /// result is also reported to the group.
        /// </summary>
        public void ProcessAutoUpdateGroup(ShedulerArgument sheduler, SlaveDevice device,  AutoUpdatingGroup updatingGroup)
        {
            //если для данного устройсва есть в опросном списке какие то периодически автообновляемые группы
            if (updatingGroup.IsVaruableAutoUpdate())
            {
                //создаем группу опроса только автообновляемых переменных (они передаются в CallBackUpdate())
                var varGroup = updatingGroup.GetAutoUpdateGroup();
                if (!varGroup.Any()) return;

                var sndRcvTask = new ReadListOfVariablesTask(device, varGroup);
                sndRcvTask.StartInternal();
                GetAndProcessHighPriorityTransaction(sheduler, sndRcvTask);

                _reporter.ReportTransactionUpdateGroup(device, sndRcvTask.LastTransactionResult, updatingGroup);
            }
        }
        /// <summary>
        /// Times one update on the scheduler's global stopwatch and returns when the next is due,
        /// counted from the end of this update, not its start. For example, an update ending at
        /// 10.2 s with a 5 s period gives 15.2 s, so a slow exchange moves the schedule later.
        /// </summary>
        public TimeSpan ProcessTimeUpdateGroup(ShedulerArgument sheduler, SlaveDevice device, TimeUpdatingGroup updatingGroup)
        {
            updatingGroup.LastBeginUpdateTick = sheduler.HpetWatcherGlobal.Elapsed;
            ProcessAutoUpdateGroup(sheduler, device, updatingGroup);
            updatingGroup.LastUpdatedTick = sheduler.HpetWatcherGlobal.Elapsed;
            updatingGroup.TickToNextUpdate = updatingGroup.LastUpdatedTick + updatingGroup.UpdatePeriod;
            return updatingGroup.TickToNextUpdate;
        }

        /// <summary>
        /// Drains the whole command queue without touching the channel: device additions and
        /// removals still take effect, while each queued priority task and sequence is answered at
        /// once with ChannelNotReady through the reporter. The tasks inside a sequence are not
        /// reported one by one here.
        /// </summary>
        public void DefaultCommadHandler(ShedulerArgument sheduler)
        {
            var listDevices = sheduler.WorkingParam.Devices;

            while (sheduler.WorkingParam.TaskListOfCommands.TryDequeue(out MasterDeviceCommand res))
            {
                if (res.Command == ServiceCommand.PerformPriorityTask)
                {
                    var task = res.Tag as HighPriorityTask;
                    if (task != null)
                    {
                        // Set on the task as well, so code reading LastTransactionResult later
                        // sees the same value that was reported.
                        task.LastTransactionResult = TransactionResult.ChannelNotReady;
                        _reporter.ReportTransaction(task.LastTransactionResult, task);
                    }
                }
                else if (res.Command == ServiceCommand.AddDevice)
                {
                    var device = res.Tag as SlaveDevice;
                    if (device != null)
                    {
                        if (device.DeviceState == SlaveDeviceState.Removed) continue;

                        if (!listDevices.Any((r) => r == device))
                        {
                            listDevices.Add(device);
                            device.SetDeviceStatus(SlaveDeviceState.Connected);
                        }
                    }
                }
                else if (res.Command == ServiceCommand.RemoveDevice)
                {
                    var removeDevice = res.Tag as SlaveDevice;
                    if (removeDevice != null)
                    {
                        listDevices.Remove(removeDevice);
                    }
                }
                else if (res.Command == ServiceCommand.SequentialTransactions)
                {
                    var sequential = res.Tag as SequentialTransactions;
                    if (sequential != null)
                    {
                        _reporter.ReportSequentialTransactionsCompleted(TransactionResult.ChannelNotReady, sequential);
                    }
                }
            }
        }


        /// <summary>
        /// Core exchange for one task. An expired task is not sent and keeps TaskLifeTimeout.
        /// Otherwise the outer loop asks the task for one packet at a time, and the inner loop
        /// sends it, reads the answer into the scheduler's receive buffer and hands it to
        /// ProcessAnswer. The outer loop goes on while the task keeps a nonzero trNumber and a Done
        /// result; failure, disconnection or cancellation ends it. The end steps below then update
        /// the device state, mark the task finished and report it, unless cancellation was
        /// requested.
        /// </summary>
        private void GetAndProcessHighPriorityTransaction(ShedulerArgument sheduler, HighPriorityTask task)
        {
            int bytesSent, bytesNeedRead, bytesNeedWrite;
            int trNumber = 0;

            //задвача отменена. прерываем
            sheduler.CancellationToken.ThrowIfCancellationRequested();

            // The lifetime check comes before any channel work, so an expired task skips the
            // exchange but still passes through the end steps and is reported.
            if (CheckTaskTime(task))
            {
                //прочитать хар-ки подключения (скорость, бит данных, четность, и тд)
                //запихнуть их в канал
                var chSettings = GetDeviceChannelSetting(task.DeviceSource);
                // Settings come from the task's own device, so each task reconfigures the shared
                // channel before its first packet.
                sheduler.IOChannel.UpdateSettingsWithoutSwitch(chSettings);

                // Cleared so that a run which never sets a result ends as Undefined rather than
                // with the outcome of an earlier run of the same task.
                task.LastTransactionResult = TransactionResult.Undefined;

                SlaveIOTimings ioTimings = task.DeviceSource.IOTimings;
                PreambleModel preamble = task.DeviceSource.PreambleModel;

                // Declared outside the packet loop, so a timeout change the task makes for one
                // packet stays in force for the following packets.
                var maxAwaitAnswerMS = ioTimings.MaxWaitAnswerMS; //сколько ждать ответа

                try
                {
                    do
                    {
                        int bytesReceived = 0;

                        task.IsTaskCancel();// отработать прерывание задачи
                        // The task sets the outgoing length, how many bytes to expect
                        // (bytesNeedRead) and may change the answer timeout. trNumber
                        // is task state carried across packets, and zero ends the exchange.
                        bytesNeedWrite = task.WriteCommandToSndBuf(ref trNumber, sheduler.SndBuf, ref maxAwaitAnswerMS, out bytesNeedRead);//запихнуть в драйвер команду протокола или часть её для отправки
                        // A length of zero means the task has nothing more to send; the outer loop
                        // then stops, and only a lost connection is recorded, as ChannelNotReady.
                        if (bytesNeedWrite > 0)
                        {
                            if (preamble.PreambleType == PreambleModel.PreambleEnum.INCLUDES)
                            {
                                // The packet grows by the preamble length, and that larger count
                                // is what gets sent and compared with bytesSent.
                                bytesNeedWrite = PreambleModel.InsertPreamble(preamble.Preamble, sheduler.SndBuf, bytesNeedWrite); //вставляет преамбулу перед пакетом для отправки в канал
                            }

                            // Keeps a minimum gap between packets on the line: the stopwatch is
                            // restarted after each answer or failed send, so with a 50 ms interval
                            // and 20 ms already passed the thread sleeps 30 ms; zero or less means
                            // no wait.
                            var waiTime = ioTimings.PacketToPacketIntervalMS - sheduler.HpetWatcherPacketToPacket.ElapsedMilliseconds;
                            if (waiTime > 0) Thread.Sleep((int)waiTime);

                            //делаем до трех попыток отправки пакета
                            int sendPacketCount = 3; //как только устройство ответит мы попытку прерываем. три попытки нужны на случай помех в линии
                            // Each retry must start from the same task state, because
                            // ProcessAnswer can change trNumber.
                            var savedTrNumber = trNumber; //запоминаем в локал переменную
                            do //диапаон отправки пакета
                            {
                                trNumber = savedTrNumber; //восстанавливаем из локал переменной

                                sheduler.IOChannel.SetTiming(ioTimings);
                                // When the channel is down nothing is sent in this attempt and the
                                // result keeps its earlier value; the echo check after this block
                                // decides whether another attempt follows.
                                if (sheduler.IOChannel.IsConnected)
                                {
                                    // Stale bytes from earlier traffic are dropped so the answer
                                    // read below belongs to this packet.
                                    sheduler.IOChannel.ClearRxBuffer();

                                    //после буферизации в IO-уровень - отправляем команду
                                    bytesSent = sheduler.IOChannel.Send(sheduler.SndBuf, 0, bytesNeedWrite, 0);
                                    // Stamped right after sending, whether or not the whole packet
                                    // went out.
                                    task.DeviceSource.TimeOfLastTransaction = Stopwatch.GetTimestamp();
                                    _exchange?.Invoke(task, sheduler, bytesSent, LogEventType.PacketSent);

                                    //если отправка выполнена успешно - читаем ответ устройства
                                    if (bytesSent == bytesNeedWrite)
                                    {
                                        //ждем ответ от устройства
                                        var bytesAvailable = sheduler.IOChannel.WaitAnswer(maxAwaitAnswerMS);

                                        //контроль задачи
                                        task.IsTaskCancel();

                                        //прочитать ответ
                                        if (bytesAvailable > 0)
                                        {
                                            //если в запрошенном пакете есть поле с кол-вом байт, которое необходимо дополнительно прочитать
                                            if (bytesNeedRead > 0)
                                            {
                                                task.IsTaskCancel();

                                                //догружаем фиксированный в запросе пакет байт
                                                int bytesRead = sheduler.IOChannel.ReceiveNext(sheduler.RcvBuf, 0, bytesNeedRead);

                                                if (bytesRead == bytesNeedRead) //если все байты прочитаны
                                                {
                                                    bytesReceived = bytesRead;
                                                    //проверяем необходимость дополнительного чтения пакета
                                                    int extra = task.GetLastDataBlockSize(savedTrNumber, sheduler.SndBuf, sheduler.RcvBuf, bytesRead);
                                                    if (extra > 0)
                                                    {
                                                        // догружаем из буфера еще нужного пути
                                                        bytesRead = sheduler.IOChannel.ReceiveNext(sheduler.RcvBuf, bytesRead, extra);
                                                        // Whatever the second read returns is added, so a
                                                        // short tail still gives a partial count for
                                                        // ProcessAnswer to judge.
                                                        bytesReceived += bytesRead;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // читаем ответ напрямую
                                                bytesReceived = sheduler.IOChannel.Receive(sheduler.RcvBuf, 0, maxAwaitAnswerMS);
                                            }
                                        }

                                        // Restarted after the answer phase, so the gap before the
                                        // next packet is counted from the end of this exchange,
                                        // not from the send.
                                        sheduler.HpetWatcherPacketToPacket.Restart();

                                        if (preamble.PreambleType == PreambleModel.PreambleEnum.INCLUDES)
                                        {
                                            // The preamble is taken out of the send buffer and out
                                            // of bytesSent, so ProcessAnswer sees the request as
                                            // the task wrote it.
                                            PreambleModel.RemovePreamble(preamble.Length, sheduler.SndBuf);
                                            bytesSent -= preamble.Length;
                                        }

                                        _exchange?.Invoke(task, sheduler, bytesReceived, LogEventType.PacketReceived);

                                        task.IsTaskCancel();// отработать прерывание задачи
                                        // The task's verdict becomes the result, but the channel
                                        // check just below can override it.
                                        task.LastTransactionResult = task.ProcessAnswer(ref trNumber, sheduler.SndBuf, bytesSent, sheduler.RcvBuf, bytesReceived);

                                        // A channel that dropped during the exchange overrides the
                                        // verdict, so a lost connection is not reported as Done
                                        // here.
                                        if (sheduler.IOChannel.ConnectionState != ConnectionStateEnum.Connected && task.LastTransactionResult != TransactionResult.ChannelNotReady)
                                        {
                                            task.LastTransactionResult = TransactionResult.ChannelNotReady;
                                        }

                                        // No answer or bad data spends one attempt. After the
                                        // third, trNumber becomes 0, so the outer
                                        // loop ends even though the inner loop condition still
                                        // holds.
                                        if (task.LastTransactionResult == TransactionResult.NoAnswer || task.LastTransactionResult == TransactionResult.DataError)
                                        {
                                            // Three NoAnswer results in a row give counts 2, 1 and
                                            // 0; only the last clears trNumber.
                                            sendPacketCount--;
                                            if (sendPacketCount == 0)
                                            {
                                                //попытки исчерпаны - прекращаем обмен
                                                trNumber = 0;
                                            }
                                            // In a do-while, continue jumps to the loop condition,
                                            // so the echo check and the device state update below
                                            // are skipped for a failed attempt.
                                            continue;
                                        }

                                        // Only a usable answer updates the device here; failed
                                        // attempts reach the device through the end steps instead.
                                        task.DeviceSource.UpdateDeviceState(task.LastTransactionResult, sheduler.IOChannel.ConnectionState == ConnectionStateEnum.Connected);
                                    }
                                    else
                                    {
                                        // A short send restarts the gap timer but does not call
                                        // ProcessAnswer or spend an attempt through the NoAnswer
                                        // path.
                                        sheduler.HpetWatcherPacketToPacket.Restart();
                                    }
                                }

                                //если SendEcho - считаем такую отправку неуспешной. проверка на SendEcho
                                if (chSettings.IsEcho && sheduler.RcvBuf.SequenceEqual(sheduler.SndBuf))
                                {
                                    // On a channel set for echo, a receive buffer equal to the
                                    // send buffer means only the echo came back, so another
                                    // attempt is made.
                                    sendPacketCount--;  //ушло на три попытки (при каждом опросе)
                                }
                                else
                                {
                                    // Any other outcome, an answered packet or a closed channel
                                    // among them, ends the attempts for this packet.
                                    sendPacketCount = 0;
                                }
                            }
                            while (sendPacketCount > 0 && !sheduler.CancellationToken.IsCancellationRequested);
                        }
                        else if (sheduler.IOChannel.ConnectionState != ConnectionStateEnum.Connected && task.LastTransactionResult != TransactionResult.ChannelNotReady)
                        {
                            // Covers the case where the task wrote nothing and the channel is
                            // gone; otherwise the previous result would stand.
                            task.LastTransactionResult = TransactionResult.ChannelNotReady;
                        }
                    } while (task.TaskWorkEnabled && trNumber > 0 && bytesNeedWrite > 0 && sheduler.IOChannel.IsConnected && task.LastTransactionResult == TransactionResult.Done && !sheduler.CancellationToken.IsCancellationRequested);
                }
                catch (NotImplementedException e)
                {
                    // A task lacking a protocol step ends with this result instead of letting the
                    // exception leave the method.
                    task.LastTransactionResult = TransactionResult.TaskNotImplementedException;
                }
                catch (OperationCanceledException e)
                {
                    task.LastTransactionResult = TransactionResult.Cancelled;
                    // Unlike the other catches, this one updates the device state at once;
                    // cancellation thrown outside this try is not caught here and skips the end
                    // steps.
                    task.DeviceSource.UpdateDeviceState(task.LastTransactionResult, sheduler.IOChannel.ConnectionState == ConnectionStateEnum.Connected);
                }
                catch (Exception e)
                {
                    // Any other failure, channel errors inside the loop included, ends the task
                    // with ProtocolException; the exception text and stack trace are kept in
                    // task.Message for the report.
                    task.LastTransactionResult = TransactionResult.ProtocolException;
                    task.Message = $"Message: {e.Message}, StackTrace: {e.StackTrace}";
                }
            }
            
            // Raised for every task that reaches this point, including expired ones that sent
            // nothing.
            _exchange?.Invoke(task, sheduler, 0, LogEventType.EndTransaction);

            //задвача отменена. прерываем
            sheduler.CancellationToken.ThrowIfCancellationRequested();

            // A closed channel replaces any earlier result, Done or TaskLifeTimeout included.
            if (!sheduler.IOChannel.IsConnected)
            {
                task.LastTransactionResult = TransactionResult.ChannelNotReady;
            }
            
            task.DeviceSource.UpdateDeviceState(task.LastTransactionResult, sheduler.IOChannel.ConnectionState == ConnectionStateEnum.Connected);
            // The running flag is cleared before the completion hook and the report, so their
            // handlers already see the task as finished.
            task.TaskIsRunning = false;
            task.TaskOnCompleted();
            _reporter.ReportTransaction(task.LastTransactionResult, task);
        }

        /// <summary>
        /// Reads the settings from the device's connection info each time it is called, so each
        /// task uses the device's current settings.
        /// </summary>
        private LinkChannelSettingsA GetDeviceChannelSetting(SlaveDevice device) //выглядит странно, но пусть будет тут для соблюдения концепции
        {
            return device.GetConnectionInfo().LinkChannelSettings;
        }
        /// <summary>
        /// Age in seconds is (now − CreateTaskTS) / Stopwatch.Frequency: with a frequency of
        /// 10,000,000 and 25,000,000 ticks elapsed the age is 2.5 s, which exceeds a 2.0 s
        /// lifetime, so the task gets TaskLifeTimeout and an explanatory text and is skipped. An
        /// age exactly equal to the lifetime still runs.
        /// </summary>
        private bool CheckTaskTime(HighPriorityTask task)
        {
            var curtime = Stopwatch.GetTimestamp(); //long
            var maxTimeSec = task.TaskMaxTimeToLifeSec; //double

            var difTimeSec = ((double)(curtime - task.CreateTaskTS)) / Stopwatch.Frequency;
            if (difTimeSec > maxTimeSec)
            {
                task.LastTrResultTxt = string.Format("Время жизни ({0:N3} сек) задания №{1} истекло", maxTimeSec, task.TaskID);
                task.LastTransactionResult = TransactionResult.TaskLifeTimeout;
                return false; // выполнения данной задачи является НЕ валидной и её лучше проигнорировать
            }
            return true; // выполнения данной задачи является валидной
        }
    }

    /// <summary>
    /// Moves result delivery off the exchange thread: report methods only enqueue an action and
    /// signal the event, and TaskReporter runs queued actions in order on its worker, passing the
    /// manager itself as the sender.
    /// </summary>
    internal class ReportManager : IReportManager
    {
        /// <summary>
        /// Shared no-op instance whose IsReporterEnabeled is always false, used wherever no
        /// reporter is supplied.
        /// </summary>
        public static IReportManager Null = new NullReportManager();

        private class NullReportManager : IReportManager
        {
            public bool IsReporterEnabeled => false;
            public void ReportSequentialTransactionsCompleted(TransactionResult transaction, SequentialTransactions transactions)
            { }
            public void ReportTransaction(TransactionResult trResult, HighPriorityTask trObj)
            { }
            public void ReportTransactionUpdateGroup(SlaveDevice target, TransactionResult trResult, AutoUpdatingGroup trObj)
            { }
            public void StartReporter()
            { }
            public void StopReporter()
            { }
        }

        #region Private Fields
        // разделяемый список коллекций генерируемых событий с ячейками коллекции - список параметров
        ConcurrentQueue<Action<object>> _sharedOutEventsList;
        /// <summary>
        /// Wakes the worker when something is queued or on stop; several Set calls before one wait
        /// release it once, which is enough because the worker drains the whole queue each time it
        /// wakes.
        /// </summary>
        AutoResetEvent _reportResetEvent;

        Task _taskReporter;//Задача просмотра и инициирования событий проводимых транзакций БД
        CancellationTokenSource _cancelTokenTaskReporter;  // отмена задач
        #endregion

        internal ReportManager()
        {
            _sharedOutEventsList = new ConcurrentQueue<Action<object>>();
            // Created signalled, so the worker's first WaitOne returns at once.
            _reportResetEvent = new AutoResetEvent(true);// сброс управляющего события 
        }

        /// <summary>
        /// True only while the worker loop runs; reports made before it starts or after it ends are
        /// dropped, not queued.
        /// </summary>
        public bool IsReporterEnabeled { get; private set; }

        /// <summary>
        /// Starts at most one worker; a second call while one exists does nothing. The flag turns
        /// true only once the worker begins, so reports made right after this call can still be
        /// dropped.
        /// </summary>
        public void StartReporter()
        {
            if (_taskReporter == null)
            {
                _cancelTokenTaskReporter = new CancellationTokenSource();
                var canselToken = _cancelTokenTaskReporter.Token;
                // LongRunning asks for a dedicated thread, since the worker spends most of its
                // life blocked in WaitOne.
                _taskReporter = new Task(() => TaskReporter(canselToken), canselToken, TaskCreationOptions.LongRunning);
                _taskReporter.Start();
            } 
        }
        public void StopReporter()
        {
            if (_taskReporter != null)
            {
                try
                {
                    _cancelTokenTaskReporter.Cancel();
                    // Set after cancelling, otherwise a worker blocked in WaitOne would not get to
                    // check the token.
                    _reportResetEvent.Set();
                    // Waits at most 500 ms; the reference is cleared even if the worker has not
                    // finished, so a later StartReporter creates a new worker.
                    _taskReporter.Wait(500);
                }
                catch (TaskCanceledException) { }
                finally
                {
                    _taskReporter = null;
                }
            }
        }

        public void ReportSequentialTransactionsCompleted(TransactionResult transaction, SequentialTransactions transactions)
        {
            if (IsReporterEnabeled) //работает репортер
            {
                // The result and the sequence are captured now; OnCompletedEvent runs later on the
                // worker thread.
                _sharedOutEventsList.Enqueue((obj) => transactions.OnCompletedEvent(transaction));
                _reportResetEvent.Set();
            }
        }
        public void ReportTransaction(TransactionResult trResult, HighPriorityTask trObj)
        {
            if (IsReporterEnabeled) //работает репортер
            {
                var eventData = new TransactionReport.HighPriorityTaskEventArgs(trObj.DeviceSource, trObj, trResult);

                // A task with Task set has it completed through SetResult and its callback is not
                // used; otherwise the callback, if any, is invoked. A task with neither gets
                // nothing queued.
                if (trObj.Task != null)
                {
                    _sharedOutEventsList.Enqueue((obj) => trObj.Task.SetResult(eventData));
                    _reportResetEvent.Set();
                }
                else if (trObj.CallBackReport != null)
                {
                    // The callback field is read when the action runs, so the handler attached at
                    // that moment is the one called.
                    _sharedOutEventsList.Enqueue((obj) => Volatile.Read(ref trObj.CallBackReport)?.Invoke(obj, eventData));
                    _reportResetEvent.Set();
                }
            }
        }
        public void ReportTransactionUpdateGroup(SlaveDevice target, TransactionResult trResult, AutoUpdatingGroup trObj)
        {
            // Nothing is queued when the group has no update callback at reporting time.
            if (IsReporterEnabeled && trObj.CallBackUpdate != null) //работает репортер
            {
                var eventData = new TransactionReport.AutoUpdatingGroupEventArg(target, trResult, trObj);
                _sharedOutEventsList.Enqueue((obj) => Volatile.Read(ref trObj.CallBackUpdate)?.Invoke(obj, eventData));
                _reportResetEvent.Set();
            }
        }

        /// <summary>
        /// Drains all queued actions, then blocks until signalled; an exception from one action is
        /// written to debug output and the loop goes on. After cancellation the loop ends on the
        /// next wake-up, and actions still queued then are not run.
        /// </summary>
        private void TaskReporter(CancellationToken canselToken)
        {
            try
            {
                IsReporterEnabeled = true; // пара
                do
                {
                    while (_sharedOutEventsList.TryDequeue(out Action<object> res))
                    {
                        try
                        {
                            res(this);
                        }
                        catch (Exception e)
                        {
                            Debug.WriteLine(e);
                        }
                    }
                    _reportResetEvent.WaitOne();
                }
                while (!canselToken.IsCancellationRequested);
            }
            finally
            {
                // Cleared in finally so the flag also drops if the worker ends through an
                // exception.
                IsReporterEnabeled = false; // пара
            }
        }
    }
}

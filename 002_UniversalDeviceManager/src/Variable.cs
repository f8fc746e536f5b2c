/*
 * Exposes blocking and awaitable calls that read, write and run commands on a slave device's
 * variables, by wrapping each request in a high-priority task. Blocking methods attach a
 * CallBackReport to the task, start it and wait on a ManualResetEventSlim for a number of seconds;
 * the callback copies TrResult and the variable's freshly filled value into locals, and a status
 * still at TaskLifeTimeout marks a wait that ran out. Awaitable methods await StartAsync with a
 * token and a millisecond limit from ToMilliseconds, and turn cancellation and timeout exceptions
 * into Cancelled and TaskLifeTimeout results. Typed setters first turn the value into bytes,
 * through BitConverter, the variable's own encoder or a date format, and then build a
 * WriteHighPriorityTask. The variable object is the shared state: the task fills it or sends it,
 * and the method reads Value from it only once completion has been reported.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.TransactionReport;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.Utilites;

namespace UniversalDeviceManager
{
    /// <summary>
    ///  Класс работы с переменными
    /// </summary>
    public static class Variable
    {
        #region GetStringValue

        /// <summary>
        /// Reads a variable of any type and returns its value as text, so the caller need not know
        /// the concrete variable class. The result holds the string, the transaction status and the
        /// task's message. A null string together with TaskLifeTimeout means no report arrived
        /// within the task's lifetime.
        /// </summary>
        public static VariableResult<string> GetValue(SlaveDevice device,ASlaveVariable variable)
        {
            string resultValue = null;
            // Preset to TaskLifeTimeout so that if the wait below expires before the callback
            // runs, the returned status already says so and no extra branch is needed.
            TransactionResult resultStatus= TransactionResult.TaskLifeTimeout;
            // A fresh event for each call. It starts unsignalled and only the callback below sets
            // it, so every call waits for its own task alone.
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();

            // Cleared before the task is built, so any true IsLoaded seen after the call was set
            // after this point and is not left over from an earlier read.
            variable.IsLoaded = false;
            ReadHighPriorityTask task = new ReadHighPriorityTask(device,variable);
            // The callback is attached before Start so that a task which completes at once still
            // finds it. The lambda captures the three locals above and writes them from whichever
            // thread raises the report.
            task.CallBackReport =(sender, arg) =>
            {
                resultStatus = arg.TrResult;
                // The text is taken inside the callback, at the moment of completion, so it
                // reflects what the task has just written into the variable.
                resultValue = variable.GetValueToString();
                resetEvent.Set();
            };
            task.Start();
            // The bool returned by Wait is not checked, so on expiry the locals keep their preset
            // values. With a TaskMaxTimeToLifeSec of 5 the caller blocks for at most 5 seconds,
            // and less if the report comes sooner.
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            // task.Message is read after the wait. On expiry it holds whatever the task had set up
            // to that moment.
            return new VariableResult<string>(resultValue, resultStatus, task.Message);
        }

        #endregion

        /// <summary>
        /// The overloads take the timeout in seconds, StartAsync waits in milliseconds; zero and
        /// -1 keep their meaning of no timeout.
        /// </summary>
        private static int ToMilliseconds(int secondsTimeout)
        {
            // Worked values: 30 becomes 30000, while 0 and -1 pass through unchanged, and so does
            // any other negative such as -5. Counts above 2,147,483 seconds no longer fit in an
            // int once multiplied by 1000.
            return secondsTimeout > 0 ? secondsTimeout * 1000 : secondsTimeout;
        }

        #region GetTask / GetSyncTask

        /// <summary>
        /// Hands back a read task for the caller to set up and run. Nothing here sets
        /// CallBackReport or calls Start, so the caller owns both the run and any waiting.
        /// </summary>
        public static HighPriorityTask GetReadTask(SlaveDevice device, ASlaveVariable variable)
        {
            // The same reset as the blocking GetValue, done before construction so the flag can
            // only turn true again through this task or later work.
            variable.IsLoaded = false;
            return new ReadHighPriorityTask(device, variable);
        }
        /// <summary>
        /// Clears the command variable's loaded flag so a later check can tell whether this run
        /// reloaded it.
        /// </summary>
        private static HighPriorityTask CreateCommandTask(SlaveDevice device, VariableCommandParam commandParam)
        {
            commandParam.VariableCommand.IsLoaded = false;
            // The task comes back unstarted and with no callback, to be driven by the caller in
            // the same way as with GetReadTask.
            return new RunningCommandTask(device, commandParam);

        }
        /// <summary>
        /// Wraps the bare command in a VariableCommandParam and goes through the shared helper, so
        /// both overloads reset the loaded flag in the same way.
        /// </summary>
        public static HighPriorityTask GetCommandTask(SlaveDevice device, SlaveVarCommand cmd)
        {
            return CreateCommandTask(device, new VariableCommandParam(cmd));
        }

        /// <summary>
        /// Uses the caller's parameter object as it is. The helper clears IsLoaded on its
        /// VariableCommand before the task is built.
        /// </summary>
        public static HighPriorityTask GetCommandTask(SlaveDevice device, VariableCommandParam commandParam)
        {
            return CreateCommandTask(device, commandParam);
        }
        #endregion

        #region GetGroupValues(SlaveVarArray)

        /// <summary>
        /// Shared body for the array reads. The public overloads differ only in how they build the
        /// read task; this method runs the task, waits for it and turns the array into a group. A
        /// null group in the result means no report arrived before the task's lifetime ran out.
        /// </summary>
        private static VariableResult<GroupOfVariables> GetVariables(SlaveVarArray variable, HighPriorityTask task)
        {
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            // Stays null unless the callback runs, unlike the typed getters, which fall back to a
            // zero-like value.
            GroupOfVariables resultGroup=null;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                resultStatus = arg.TrResult;
                // A new group named after the array is built each time the task reports, even when
                // TrResult is an error status. In that case the group holds whatever the array
                // elements contain at that moment.
                resultGroup = new GroupOfVariables(variable.Name);

                // Follows the array's own enumeration order, so the group lists its items in that
                // same order.
                foreach (var item in variable)
                {
                    // Entries of type SlaveVarReserve are left out, so the group can hold fewer
                    // items than the array enumerates. An array made only of reserve entries gives
                    // an empty group.
                    if (item is SlaveVarReserve)
                        continue;
                    resultGroup.Add(item);
                }

                // Signalled last, once the group is complete, so the waiting thread never sees a
                // half-filled group.
                resetEvent.Set();

            };
            task.Start();
            // Bounded by the task's lifetime in seconds. An expired wait returns the preset
            // TaskLifeTimeout with a null group.
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            return new VariableResult<GroupOfVariables>(resultGroup, resultStatus,task.Message);

        }

        /// <summary>
        /// A plain array read with no extra request bytes.
        /// </summary>
        public static VariableResult<GroupOfVariables> GetVariables(
            SlaveDevice device, SlaveVarArray variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device,variable);
           return GetVariables(variable, task);
        }
        public static VariableResult<GroupOfVariables> GetVariables(SlaveDevice device,
            SlaveVarArray variable, byte[] param)
        {

            // The caller's bytes go to the read task unchanged.
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable,param);
            return GetVariables(variable, task);
        }
        public static VariableResult<GroupOfVariables> GetVariables(SlaveDevice device,
           SlaveVarArray variable, byte param)
        {
            // A single byte is wrapped as a one-element array; for example, 7 becomes {0x07}.
            var p = new byte[] { param };
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, p);
            return GetVariables(variable, task);
        }
        public static VariableResult<GroupOfVariables> GetVariables(SlaveDevice device,
            SlaveVarArray variable,ushort param)
        {
           // BitConverter lays the ushort out in host byte order: 0x0102 gives {0x02, 0x01} on a
           // little-endian machine and {0x01, 0x02} on a big-endian one.
           var p = BitConverter.GetBytes(param);

            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, p);
            return GetVariables(variable, task);
        }


        #endregion

        #region SetValue(SlaveVarBinary)

        /// <summary>
        /// Blocking core for the typed setters and SetBytes. It starts the write task, waits for it
        /// and returns only a status and a message, since a write has no value to hand back. A
        /// nonzero secondsTimeout changes the wait length without changing the task itself.
        /// </summary>
        private static VariableResult SetValue(WriteHighPriorityTask task, int secondsTimeout=0)
        {
            // Preset so that a wait which expires before the report arrives returns
            // TaskLifeTimeout.
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;

            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                // Only the status is captured here; the bytes being written were handed to the
                // task when it was built.
                resultStatus = arg.TrResult;
                resetEvent.Set();
            };
            task.Start();
            // Zero selects the task's own TaskMaxTimeToLifeSec. The typed setters that take a
            // timeout store it there first, so they reach this branch and still wait the requested
            // seconds.
            if (secondsTimeout == 0)
                resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            else
            {
                // Reached only from the UInt64 setter that takes a timeout; for example, 10 waits
                // up to 10 seconds. A negative count here gives a TimeSpan below -1 ms, which
                // ManualResetEventSlim.Wait rejects with ArgumentOutOfRangeException.
                resetEvent.Wait(TimeSpan.FromSeconds(secondsTimeout));
            }

            // The result carries no value. Callers check its status, and the message for details.
            return new VariableResult(resultStatus, task.Message);
        }
        /// <summary>
        /// Awaitable core for the typed setters. The token and the seconds limit go straight to
        /// StartAsync, and the two expected ways of not finishing come back as result statuses
        /// instead of exceptions.
        /// </summary>
        private static async Task<VariableResult> SetValueAsync(WriteHighPriorityTask task, CancellationToken token,
                int secondsTimeout)
        {
            try
            {
                // The seconds value is converted first, so 0 and -1 reach StartAsync unchanged
                // while 5 reaches it as 5000.
                TransactionResult res = (await task.StartAsync(token, ToMilliseconds(secondsTimeout))).TrResult;
                return new VariableResult(res, task.Message);
            }
            catch (OperationCanceledException)
            {
                // Also catches TaskCanceledException, which derives from
                // OperationCanceledException. Exception types other than these two are not caught
                // and reach the caller.
                return new VariableResult(TransactionResult.Cancelled, task.Message);
            }
            catch (TimeoutException)
            {
                // A TimeoutException from StartAsync maps to the same TaskLifeTimeout status that
                // the blocking path reports when its wait expires, so results from both paths can
                // be checked in the same way.
                return new VariableResult(TransactionResult.TaskLifeTimeout, task.Message);
            }
        }
        /// <summary>
        /// Writes bytes to any variable type, in host order like the typed SetValue (Modbus puts
        /// them in the variable's byte order), using the task's default lifetime.
        /// </summary>
        public static VariableResult SetBytes(SlaveDevice device, ASlaveVariable variable, byte[] value)
        {
            return SetValue(new WriteHighPriorityTask(device, variable, value),0);
        }
        #endregion

        #region RunCommand(SlaveVarCommand)

        /// <summary>
        /// Blocking command run. It has the same wait-on-callback shape as SetValue, bounded by the
        /// task's TaskMaxTimeToLifeSec, and the caller cannot supply a limit.
        /// </summary>
        private static VariableResult RunCommand(RunningCommandTask task)
        {
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                // Only TrResult is kept, so the result carries a status and a message but no
                // value.
                resultStatus = arg.TrResult;
                resetEvent.Set();
            };
            task.Start();
            // The wait length comes from the task as constructed, and these overloads give no way
            // to change it.
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));

            return new VariableResult(resultStatus, task.Message);
        }
        /// <summary>
        /// Unlike GetCommandTask, this path builds the task directly and leaves IsLoaded on the
        /// command variable as it was.
        /// </summary>
        public static VariableResult RunCommand(SlaveDevice device, VariableCommandParam commandParam)
        {
            return RunCommand(new RunningCommandTask(device, commandParam));
        }
        /// <summary>
        /// The bare command goes straight to a RunningCommandTask constructor, without the
        /// VariableCommandParam wrapper that the matching GetCommandTask overload adds.
        /// </summary>
        public static VariableResult RunCommand(SlaveDevice device, SlaveVarCommand variable)
        {
            return RunCommand(new RunningCommandTask(device, variable));
        }
        /// <summary>
        /// StartAsync is called with no token and no limit, and nothing is caught here, so any
        /// exception it throws reaches the awaiting caller instead of becoming a status.
        /// </summary>
        private static async Task<VariableResult> RunCommandAsync(RunningCommandTask task)
        {
            TransactionResult res= (await task.StartAsync()).TrResult;
            return new VariableResult(res, task.Message);
        }
        /// <summary>
        /// Awaits the shared async body, so the VariableResult it builds is returned as it stands.
        /// </summary>
        public static async Task<VariableResult> RunCommandAsync(SlaveDevice device, VariableCommandParam commandParam)
        {
            return await RunCommandAsync(new RunningCommandTask(device, commandParam));
        }
        public static async Task<VariableResult> RunCommandAsync(SlaveDevice device, SlaveVarCommand variable)
        {
            return await RunCommandAsync(new RunningCommandTask(device, variable));
        }
        #endregion

        #region ReadGroup(GroupOfVariables)

        /// <summary>
        /// Reads several variables in one task built by DeviceTask. The values land in the group's
        /// own variable objects, so the result returns the very group instance the caller passed
        /// in.
        /// </summary>
        public static VariableResult<GroupOfVariables> ReadGroup(SlaveDevice slaveDevice, GroupOfVariables group)
        {
            // DeviceTask picks the concrete task from the device and the group, so it is held as
            // the base HighPriorityTask.
            HighPriorityTask task = DeviceTask.CreateTaskReadListOfVariables(slaveDevice, group);
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                // Only the status is recorded; the values themselves are already inside the
                // group's variables once the task reports.
                resultStatus = arg.TrResult;
                resetEvent.Set();
            };
            task.Start();
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            // The group is returned even when the wait has expired, so callers must check the
            // status before relying on its contents.
            return new VariableResult<GroupOfVariables>(group, resultStatus, task.Message);

        }

        /// <summary>
        /// Writes a whole group in one task, but only after every member holds a loaded value.
        /// </summary>
        public static VariableResult WriteGroup(SlaveDevice slaveDevice, GroupOfVariables group)
        {
            // Precondition: a single member with IsLoaded false stops the call before any task
            // exists, and the result is ParamMissingError with an empty message. An empty group
            // passes, because Any finds nothing, while a null group makes Any throw
            // ArgumentNullException.
            if (group.Any(r => r.IsLoaded == false))
                return new VariableResult(TransactionResult.ParamMissingError, string.Empty);
            // Built only after the check, so a rejected group never causes any traffic to the
            // device.
            HighPriorityTask task = DeviceTask.CreateTaskWriteListOfVariables(slaveDevice, group);
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                resultStatus = arg.TrResult;
                resetEvent.Set();
            };
            task.Start();
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            // Like the single-variable setters, the outcome is a status and a message only.
            return new VariableResult(resultStatus, task.Message);

        }

        #endregion

        #region SlaveVariableBool

        /// <summary>
        /// Blocking bool read. It starts the task, waits up to TaskMaxTimeToLifeSec seconds and
        /// returns the variable's Value as read inside the callback.
        /// </summary>
        private static VariableResult<bool> GetValue(SlaveVarBool variable, ReadHighPriorityTask task)
        {
            // This fallback false looks the same as a real false reading, so callers must check
            // the status to tell a timeout from an off value.
            bool resultValue = false;
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                resultStatus = arg.TrResult;
                // Read while the callback runs, straight after the task has filled the variable.
                resultValue = variable.Value;
                resetEvent.Set();
            };
            task.Start();
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            return new VariableResult<bool>(resultValue, resultStatus, task.Message);
        }

        /// <summary>
        /// Uses the task's default lifetime both as the task's own setting and as the wait limit.
        /// </summary>
        public static VariableResult<bool> GetValue(SlaveDevice device, SlaveVarBool variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return GetValue(variable, task);
        }

        /// <summary>
        /// The caller's seconds become the task's TaskMaxTimeToLifeSec, which the private helper
        /// then also uses as its wait limit.
        /// </summary>
        public static VariableResult<bool> GetValue(SlaveDevice device, SlaveVarBool variable,int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return GetValue(variable, task);
        }

        /// <summary>
        /// Awaitable bool read. The defaults mean no token and -1, which ToMilliseconds passes on
        /// unchanged. On success Value is read after the await, once the task has filled the
        /// variable; on cancellation or a StartAsync timeout the value is false.
        /// </summary>
        private static async Task<VariableResult<bool>> GetValueAsync(SlaveVarBool variable, ReadHighPriorityTask task,
                CancellationToken token = default, int secondsTimeout = -1)
        {
            try
            {
                HighPriorityTaskEventArgs res = await task.StartAsync(token, ToMilliseconds(secondsTimeout));
                // Value is read whatever TrResult says, so only the status tells a failed read
                // apart from a good one.
                return new VariableResult<bool>(variable.Value, res.TrResult, task.Message);
            }
            catch (OperationCanceledException)
            {
                // The cancellation result pairs false with Cancelled, so the status is the only
                // way to tell it from a real false reading.
                return new VariableResult<bool>(false, TransactionResult.Cancelled, task.Message);
            }
            catch (TimeoutException)
            {
                return new VariableResult<bool>(false, TransactionResult.TaskLifeTimeout, task.Message);
            }
        }
        /// <summary>
        /// No token and no limit are given, so StartAsync receives the defaults, -1 among them.
        /// </summary>
        public static async Task<VariableResult<bool>> GetValueAsync(SlaveDevice device, SlaveVarBool variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<bool>> GetValueAsync(SlaveDevice device, SlaveVarBool variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // The named argument keeps the token at its default and sets only the limit; for
            // example, 3 seconds reaches StartAsync as 3000 ms.
            return await GetValueAsync(variable, task, secondsTimeout: secondsTimeout);
        }

        public static async Task<VariableResult<bool>> GetValueAsync(SlaveDevice device, SlaveVarBool variable,CancellationToken token)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // Token only; the limit stays at -1.
            return await GetValueAsync(variable, task, token);
        }
        public static async Task<VariableResult<bool>> GetValueAsync(SlaveDevice device, SlaveVarBool variable,
            CancellationToken token, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // Both the token and the seconds limit, converted to milliseconds, are passed on to
            // StartAsync.
            return await GetValueAsync(variable, task, token, secondsTimeout);
        }
        /// <summary>
        /// BitConverter.GetBytes(bool) gives a single byte, {0x01} for true and {0x00} for false,
        /// which the write task sends as the variable's data.
        /// </summary>
        public static VariableResult SetValue(SlaveDevice device, SlaveVarBool slaveVariable,bool value)
        {
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            // The default argument 0 makes the helper wait for the task's own lifetime.
            return SetValue(task);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarBool slaveVariable, bool value,int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            // Storing the limit on the task is what changes the wait, because the helper, called
            // with 0, reads TaskMaxTimeToLifeSec.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return SetValue(task);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarBool variable,bool value)
        {
            byte[] p = BitConverter.GetBytes(value);
            // Passes -1 and the default token, so StartAsync receives -1 as its limit.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, -1);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarBool variable,bool value, int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            // The seconds are converted inside the async core; for example, 4 reaches StartAsync
            // as 4000.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, secondsTimeout);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarBool variable, bool value,
            CancellationToken token)
        {
            byte[] p = BitConverter.GetBytes(value);
            // Token only; -1 reaches StartAsync as the limit.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, -1);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarBool variable,bool value,
                CancellationToken token, int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            // Both the token and the converted limit go on to StartAsync.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, secondsTimeout);
        }

        #endregion

        #region SlaveVariableByte

        /// <summary>
        /// Blocking byte read with the same pattern as the bool read. An expired wait returns 0
        /// together with TaskLifeTimeout.
        /// </summary>
        private static VariableResult<byte> GetValue(SlaveVarByte variable, ReadHighPriorityTask task)
        {
            byte resultValue = 0;
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                resultStatus = arg.TrResult;
                // Read inside the callback, straight after the task has filled the variable.
                resultValue = variable.Value;
                resetEvent.Set();
            };
            task.Start();
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            return new VariableResult<byte>(resultValue, resultStatus, task.Message);
        }

        public static VariableResult<byte> GetValue(SlaveDevice device, SlaveVarByte variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return GetValue(variable, task);
        }

        /// <summary>
        /// Extra request bytes go to the read task unchanged, while the wait still uses the task's
        /// default lifetime.
        /// </summary>
        public static VariableResult<byte> GetValue(SlaveDevice device, SlaveVarByte variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return GetValue(variable, task);
        }

        public static VariableResult<byte> GetValue(SlaveDevice device, SlaveVarByte variable, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // The seconds are stored on the task, and the helper then waits that long.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return GetValue(variable, task);
        }

        private static async Task<VariableResult<byte>> GetValueAsync(SlaveVarByte variable, ReadHighPriorityTask task,
                CancellationToken cansel = default, int secondsTimeout = -1)
        {
            try
            {
                // The limit is converted before the call; for example, 2 seconds becomes 2000 ms.
                HighPriorityTaskEventArgs res = await task.StartAsync(cansel, ToMilliseconds(secondsTimeout));
                return new VariableResult<byte>(variable.Value, res.TrResult, task.Message);
            }
            catch (OperationCanceledException)
            {
                // Cancellation yields 0 with Cancelled, so a real zero reading is told apart only
                // by the status.
                return new VariableResult<byte>(0, TransactionResult.Cancelled, task.Message);
            }
            catch (TimeoutException)
            {
                return new VariableResult<byte>(0, TransactionResult.TaskLifeTimeout, task.Message);
            }
        }
        public static async Task<VariableResult<byte>> GetValueAsync(SlaveDevice device, SlaveVarByte variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<byte>> GetValueAsync(SlaveDevice device, SlaveVarByte variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // The named argument keeps the default token, so only the limit changes.
            return await GetValueAsync(variable, task, secondsTimeout: secondsTimeout);
        }

        public static async Task<VariableResult<byte>> GetValueAsync(SlaveDevice device, SlaveVarByte variable,
            CancellationToken cansel)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, cansel);
        }
        public static async Task<VariableResult<byte>> GetValueAsync(SlaveDevice device, SlaveVarByte variable,
            CancellationToken cansel, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, cansel, secondsTimeout);
        }
        /// <summary>
        /// Request bytes with no token; the limit stays at -1.
        /// </summary>
        public static async Task<VariableResult<byte>> GetValueAsync(SlaveDevice device, SlaveVarByte variable,
            byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable,param);
            return await GetValueAsync(variable, task);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarByte slaveVariable, byte value)
        {
            // The byte is widened to a short, so the write carries two bytes: 200 becomes {0xC8,
            // 0x00} on a little-endian host and {0x00, 0xC8} on a big-endian one.
            short p = value;
            byte[] arr = BitConverter.GetBytes(p);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, arr);
            return SetValue(task);
        }

        public static VariableResult SetValue(SlaveDevice device, SlaveVarByte slaveVariable, byte value, int secondsTimeout)
        {
            short p = value;
            byte[] arr = BitConverter.GetBytes(p);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, arr);
            // The limit is stored on the task, and the helper waits for it because it is called
            // with 0.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return SetValue(task);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarByte variable, byte value)
        {
            short p = value;
            byte[] arr = BitConverter.GetBytes(p);
            // Passes 0 as the limit, which reaches StartAsync as 0.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, arr), default, 0);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarByte variable, byte value, int secondsTimeout)
        {
            short p = value;
            byte[] arr = BitConverter.GetBytes(p);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, arr), default, secondsTimeout);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarByte variable, byte value,
            CancellationToken token)
        {
            short p = value;
            byte[] arr = BitConverter.GetBytes(p);
            // Token only; -1 reaches StartAsync as the limit.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, arr), token, -1);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarByte variable, byte value, CancellationToken token, int secondsTimeout)
        {
            short p = value;
            byte[] arr = BitConverter.GetBytes(p);
            // The same two-byte widening as in the blocking setter, with both the token and the
            // converted limit passed on.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, arr), token, secondsTimeout);
        }
        #endregion

        #region SlaveVariableBytes

        /// <summary>
        /// Blocking byte-array read. Its fallback is an empty array rather than null, so an expired
        /// wait yields a zero-length value with TaskLifeTimeout.
        /// </summary>
        private static VariableResult<byte[]> GetValue(SlaveVarBytes variable, ReadHighPriorityTask task)
        {
            byte[] resultValue = new byte[0];
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                resultStatus = arg.TrResult;
                // Takes the array that the variable exposes at the moment of completion.
                resultValue = variable.Value;
                resetEvent.Set();
            };
            task.Start();
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            return new VariableResult<byte[]>(resultValue, resultStatus, task.Message);
        }

        public static VariableResult<byte[]> GetValue(SlaveDevice device, SlaveVarBytes variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return GetValue(variable, task);
        }

        public static VariableResult<byte[]> GetValue(SlaveDevice device, SlaveVarBytes variable, byte[] param)
        {
            // Request bytes are passed unchanged and the default lifetime bounds the wait.
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return GetValue(variable, task);
        }

        public static VariableResult<byte[]> GetValue(SlaveDevice device, SlaveVarBytes variable, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return GetValue(variable, task);
        }

        private static async Task<VariableResult<byte[]>> GetValueAsync(SlaveVarBytes variable,
            ReadHighPriorityTask task, CancellationToken cansel = default, int secondsTimeout = -1)
        {
            try
            {
                // For example, 6 seconds reaches StartAsync as 6000 ms.
                HighPriorityTaskEventArgs res = await task.StartAsync(cansel, ToMilliseconds(secondsTimeout));
                return new VariableResult<byte[]>(variable.Value, res.TrResult, task.Message);
            }
            catch (OperationCanceledException)
            {
                // Unlike the blocking path's empty array, the awaitable path returns null on
                // cancellation and timeout, so a null check covers these two outcomes.
                return new VariableResult<byte[]>(null, TransactionResult.Cancelled, task.Message);
            }
            catch (TimeoutException)
            {
                return new VariableResult<byte[]>(null, TransactionResult.TaskLifeTimeout, task.Message);
            }
        }
        public static async Task<VariableResult<byte[]>> GetValueAsync(SlaveDevice device, SlaveVarBytes variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<byte[]>> GetValueAsync(SlaveDevice device, SlaveVarBytes variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, secondsTimeout: secondsTimeout);
        }

        public static async Task<VariableResult<byte[]>> GetValueAsync(SlaveDevice device, SlaveVarBytes variable,
            CancellationToken cansel)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, cansel);
        }
        public static async Task<VariableResult<byte[]>> GetValueAsync(SlaveDevice device, SlaveVarBytes variable,
            CancellationToken cansel, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, cansel, secondsTimeout);
        }
        /// <summary>
        /// Request bytes with no token, so the limit stays at -1.
        /// </summary>
        public static async Task<VariableResult<byte[]>> GetValueAsync(SlaveDevice device, SlaveVarBytes variable,
            byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return await GetValueAsync(variable, task);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarBytes slaveVariable, byte[] value)
        {
            // Passes the caller's array to the write task as given. With 0 the helper waits for
            // the task's default lifetime.
            return SetValue(new WriteHighPriorityTask(device, slaveVariable, value), 0);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarBytes slaveVariable, byte[] value,int secondsTimeout)
        {
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, value);
            // The lifetime stored on the task is what the helper then waits for.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return SetValue(task);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarBytes variable, byte[] value)
        {
            // Passes 0 as the limit, which reaches StartAsync as 0.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, value), default, 0);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarBytes variable, byte[] value,
            int secondsTimeout)
        {
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, value), default, secondsTimeout);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarBytes variable, byte[] value,
                                CancellationToken token)
        {
            // Token only; -1 reaches StartAsync.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, value), token, -1);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarBytes variable,
            byte[] value, CancellationToken token, int secondsTimeout)
        {
            // Both the token and the converted limit are passed on.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, value), token, secondsTimeout);
        }

        #endregion

        #region SlaveVariableDateTime

        /// <summary>
        /// Takes the base HighPriorityTask rather than ReadHighPriorityTask; both public callers
        /// hand it a read task. The fallback default(DateTime) equals DateTime.MinValue.
        /// </summary>
        private static VariableResult<DateTime> GetValue(SlaveVarDateTime variable, HighPriorityTask task)
        {
            DateTime resultValue = default;
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                resultStatus = arg.TrResult;
                // Read in the callback, once the task has filled the variable.
                resultValue = variable.Value;
                resetEvent.Set();
            };
            task.Start();
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            return new VariableResult<DateTime>(resultValue, resultStatus, task.Message);
        }

        public static VariableResult<DateTime> GetValue(SlaveDevice device, SlaveVarDateTime variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return GetValue(variable, task);
        }

        public static VariableResult<DateTime> GetValue(SlaveDevice device, SlaveVarDateTime variable, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // The seconds stored on the task set both its lifetime and the helper's wait.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return GetValue(variable, task);
        }

        /// <summary>
        /// Also typed on the base task class. The defaults mean no token and -1 as the limit.
        /// </summary>
        private static async Task<VariableResult<DateTime>> GetValueAsync(SlaveVarDateTime variable,
                HighPriorityTask task, CancellationToken token = default, int secondsTimeout = -1)
        {
            try
            {
                HighPriorityTaskEventArgs res = await task.StartAsync(token, ToMilliseconds(secondsTimeout));
                return new VariableResult<DateTime>(variable.Value, res.TrResult, task.Message);
            }
            catch (OperationCanceledException)
            {
                // Cancellation yields default(DateTime), that is DateTime.MinValue, with
                // Cancelled.
                return new VariableResult<DateTime>(default, TransactionResult.Cancelled, task.Message);
            }
            catch (TimeoutException)
            {
                return new VariableResult<DateTime>(default, TransactionResult.TaskLifeTimeout, task.Message);
            }
        }
        public static async Task<VariableResult<DateTime>> GetValueAsync(SlaveDevice device, SlaveVarDateTime variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<DateTime>> GetValueAsync(SlaveDevice device, SlaveVarDateTime variable,
             CancellationToken token)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, token);
        }
        public static async Task<VariableResult<DateTime>> GetValueAsync(SlaveDevice device, SlaveVarDateTime variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // The named argument keeps the token at its default, so only the limit changes.
            return await GetValueAsync(variable, task, secondsTimeout: secondsTimeout);
        }
        public static async Task<VariableResult<DateTime>> GetValueAsync(SlaveDevice device, SlaveVarDateTime variable,
            CancellationToken token, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, token, secondsTimeout);
        }

        /// <summary>
        /// DateTime write whose byte layout depends on the variable. Without a FormatByte the
        /// device's protocol encodes the value; with one, ParseVariableDateTime lays the bytes out
        /// by that format.
        /// </summary>
        public static VariableResult SetValue(SlaveDevice device, SlaveVarDateTime variable, DateTime value)
        {
            byte[] p;
            // The choice is made on every call, so changing FormatByte between two writes changes
            // the bytes sent for the same DateTime.
            if (string.IsNullOrEmpty(variable.FormatByte))
                p = device.GetProtocol().GetUsefulDataForSend(value);
            else
                p = ParseVariableDateTime.ConvertDateTimeToBytes(value, variable.FormatByte);

            // Uses the task's default lifetime, because the helper is called with 0.
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, variable, p);
            return SetValue(task);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarDateTime variable, DateTime value,
            int secondsTimeout)
        {
            byte[] p;
            if (string.IsNullOrEmpty(variable.FormatByte))
                p = device.GetProtocol().GetUsefulDataForSend(value);
            else
                p = ParseVariableDateTime.ConvertDateTimeToBytes(value, variable.FormatByte);

            WriteHighPriorityTask task = new WriteHighPriorityTask(device, variable, p);
            // The limit is stored on the task, and the helper then waits for it.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return SetValue(task);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarDateTime variable, DateTime value)
        {
            byte[] p;
            if (string.IsNullOrEmpty(variable.FormatByte))
                p = device.GetProtocol().GetUsefulDataForSend(value);
            else
                p = ParseVariableDateTime.ConvertDateTimeToBytes(value, variable.FormatByte);
            // Passes 0 as the limit, which reaches StartAsync as 0.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, 0);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarDateTime variable, DateTime value,
             int secondsTimeout)
        {
            byte[] p;
            if (string.IsNullOrEmpty(variable.FormatByte))
                p = device.GetProtocol().GetUsefulDataForSend(value);
            else
                p = ParseVariableDateTime.ConvertDateTimeToBytes(value, variable.FormatByte);
            // The encoding step is the same as in the blocking setter; the limit is converted
            // inside the async core.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, secondsTimeout);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarDateTime variable,
            DateTime value, CancellationToken token)
        {
            byte[] p;
            if (string.IsNullOrEmpty(variable.FormatByte))
                p = device.GetProtocol().GetUsefulDataForSend(value);
            else
                p = ParseVariableDateTime.ConvertDateTimeToBytes(value, variable.FormatByte);
            // With a token only, 0 is passed as the limit and reaches StartAsync as 0.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, 0);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarDateTime variable,
                                DateTime value, CancellationToken token, int secondsTimeout)
        {
            byte[] p;
            if (string.IsNullOrEmpty(variable.FormatByte))
                p = device.GetProtocol().GetUsefulDataForSend(value);
            else
                p = ParseVariableDateTime.ConvertDateTimeToBytes(value, variable.FormatByte);
            // Both the token and the converted limit are passed on after the same encoding step.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, secondsTimeout);
        }
        /// <summary>
        /// Takes ready-made bytes: they skip both FormatByte and protocol encoding and go to the
        /// task exactly as given.
        /// </summary>
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarDateTime variable,
                                byte[] value)
        {
           
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, value), default, 0);
        }
        #endregion

        #region SlaveVariableDouble

        /// <summary>
        /// Blocking double read. An expired wait returns 0.0 together with TaskLifeTimeout.
        /// </summary>
        private static VariableResult<double> GetValue(SlaveVarDouble variable, ReadHighPriorityTask task)
        {
            double resultValue = 0.0;
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                resultStatus = arg.TrResult;
                // Read in the callback, just after the task has filled the variable.
                resultValue = variable.Value;
                resetEvent.Set();
            };
            task.Start();
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            return new VariableResult<double>(resultValue, resultStatus, task.Message);
        }

        public static VariableResult<double> GetValue(SlaveDevice device, SlaveVarDouble variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return GetValue(variable, task);
        }

        /// <summary>
        /// Request bytes are passed unchanged, and the default lifetime bounds the wait.
        /// </summary>
        public static VariableResult<double> GetValue(SlaveDevice device, SlaveVarDouble variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return GetValue(variable, task);
        }

        public static VariableResult<double> GetValue(SlaveDevice device, SlaveVarDouble variable, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // The seconds stored on the task set the helper's wait limit.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return GetValue(variable, task);
        }

        private static async Task<VariableResult<double>> GetValueAsync(SlaveVarDouble variable,
            ReadHighPriorityTask task, CancellationToken token = default, int secondsTimeout = -1)
        {
            try
            {
                // For example, 1 second reaches StartAsync as 1000 ms.
                HighPriorityTaskEventArgs res = await task.StartAsync(token, ToMilliseconds(secondsTimeout));
                return new VariableResult<double>(variable.Value, res.TrResult, task.Message);
            }
            catch (OperationCanceledException)
            {
                return new VariableResult<double>(0.0, TransactionResult.Cancelled, task.Message);
            }
            catch (TimeoutException)
            {
                return new VariableResult<double>(0.0, TransactionResult.TaskLifeTimeout, task.Message);
            }
        }
        public static async Task<VariableResult<double>> GetValueAsync(SlaveDevice device, SlaveVarDouble variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task);
        }

        /// <summary>
        /// Request bytes with no token, so the limit stays at -1.
        /// </summary>
        public static async Task<VariableResult<double>> GetValueAsync(SlaveDevice device, SlaveVarDouble variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<double>> GetValueAsync(SlaveDevice device, SlaveVarDouble variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, secondsTimeout: secondsTimeout);
        }

        public static async Task<VariableResult<double>> GetValueAsync(SlaveDevice device, SlaveVarDouble variable,
            CancellationToken cansel)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, cansel);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarDouble slaveVariable, double value)
        {
            // BitConverter gives eight bytes in host order; 1.0 becomes {0x00, 0x00, 0x00, 0x00,
            // 0x00, 0x00, 0xF0, 0x3F} on a little-endian machine.
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            return SetValue(task);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarDouble slaveVariable, double value,int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            // The limit stored on the task is what the helper waits for.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return SetValue(task);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarDouble variable, double value)
        {
            byte[] p = BitConverter.GetBytes(value);
            // Passes 0 as the limit, which reaches StartAsync as 0.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, 0);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarDouble variable, double value,
            int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, secondsTimeout);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarDouble variable, double value,
                CancellationToken token)
        {
            byte[] p = BitConverter.GetBytes(value);
            // Token only; -1 reaches StartAsync as the limit.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, -1);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarDouble variable, double value,
                                CancellationToken token, int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, secondsTimeout);
        }
        #endregion

        #region SlaveVariableExpMan

        /// <summary>
        /// Blocking read of a SlaveVarExpMan whose Value is a float. An expired wait returns 0.0f
        /// with TaskLifeTimeout.
        /// </summary>
        private static VariableResult<float> GetValue(SlaveVarExpMan variable, ReadHighPriorityTask task)
        {
            float resultValue = 0.0f;
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                resultStatus = arg.TrResult;
                // Read in the callback, straight after the task has filled the variable.
                resultValue = variable.Value;
                resetEvent.Set();
            };
            task.Start();
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            return new VariableResult<float>(resultValue, resultStatus, task.Message);
        }

        public static VariableResult<float> GetValue(SlaveDevice device, SlaveVarExpMan variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return GetValue(variable, task);
        }

        public static VariableResult<float> GetValue(SlaveDevice device, SlaveVarExpMan variable, byte[] param)
        {
            // Request bytes go to the read task unchanged.
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return GetValue(variable, task);
        }

        public static VariableResult<float> GetValue(SlaveDevice device, SlaveVarExpMan variable, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // The seconds stored on the task set both its lifetime and the wait.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return GetValue(variable, task);
        }

        private static async Task<VariableResult<float>> GetValueAsync(SlaveVarExpMan variable,
            ReadHighPriorityTask task, CancellationToken token = default, int secondsTimeout = -1)
        {
            try
            {
                // The limit is converted first, so 0 and -1 pass through while 8 becomes 8000.
                HighPriorityTaskEventArgs res = await task.StartAsync(token, ToMilliseconds(secondsTimeout));
                return new VariableResult<float>(variable.Value, res.TrResult, task.Message);
            }
            catch (OperationCanceledException)
            {
                return new VariableResult<float>(0.0f, TransactionResult.Cancelled, task.Message);
            }
            catch (TimeoutException)
            {
                return new VariableResult<float>(0.0f, TransactionResult.TaskLifeTimeout, task.Message);
            }
        }
        public static async Task<VariableResult<float>> GetValueAsync(SlaveDevice device, SlaveVarExpMan variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<float>> GetValueAsync(SlaveDevice device, SlaveVarExpMan variable,
            byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<float>> GetValueAsync(SlaveDevice device, SlaveVarExpMan variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, secondsTimeout: secondsTimeout);
        }

        public static async Task<VariableResult<float>> GetValueAsync(SlaveDevice device, SlaveVarExpMan variable,
            CancellationToken cansel)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, cansel);
        }
        #endregion

        #region SlaveVariableFloat

        /// <summary>
        /// Blocking float read with the same pattern; an expired wait returns 0.0f with
        /// TaskLifeTimeout.
        /// </summary>
        private static VariableResult<float> GetValue(SlaveVarFloat variable, ReadHighPriorityTask task)
        {
            float resultValue = 0.0f;
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                resultStatus = arg.TrResult;
                // Read in the callback once the task has filled the variable.
                resultValue = variable.Value;
                resetEvent.Set();
            };
            task.Start();
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            return new VariableResult<float>(resultValue, resultStatus, task.Message);
        }

        public static VariableResult<float> GetValue(SlaveDevice device, SlaveVarFloat variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return GetValue(variable, task);
        }

        public static VariableResult<float> GetValue(SlaveDevice device, SlaveVarFloat variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return GetValue(variable, task);
        }
        /// <summary>
        /// Takes the request parameter as text and turns it into bytes before building the read
        /// task.
        /// </summary>
        public static VariableResult<float> GetValue(SlaveDevice device, SlaveVarFloat variable, string param)
        {
            // ASCII encoding gives one byte per character, so "12" becomes {0x31, 0x32}, and
            // characters outside ASCII become '?' (0x3F). A null param makes GetBytes throw
            // ArgumentNullException before any task exists.
            byte[] d = System.Text.Encoding.ASCII.GetBytes(param);
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, d);
            return GetValue(variable, task);
        }

        public static VariableResult<float> GetValue(SlaveDevice device, SlaveVarFloat variable, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // The seconds stored on the task set the helper's wait limit.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return GetValue(variable, task);
        }

        private static async Task<VariableResult<float>> GetValueAsync(SlaveVarFloat variable, ReadHighPriorityTask task,
                CancellationToken token = default, int secondsTimeout = -1)
        {
            try
            {
                // For example, 3 seconds reaches StartAsync as 3000 ms.
                HighPriorityTaskEventArgs res = await task.StartAsync(token, ToMilliseconds(secondsTimeout));
                return new VariableResult<float>(variable.Value, res.TrResult, task.Message);
            }
            catch (OperationCanceledException)
            {
                return new VariableResult<float>(0.0f, TransactionResult.Cancelled, task.Message);
            }
            catch (TimeoutException)
            {
                return new VariableResult<float>(0.0f, TransactionResult.TaskLifeTimeout, task.Message);
            }
        }
        public static async Task<VariableResult<float>> GetValueAsync(SlaveDevice device, SlaveVarFloat variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<float>> GetValueAsync(SlaveDevice device, SlaveVarFloat variable,
            byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<float>> GetValueAsync(SlaveDevice device, SlaveVarFloat variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, secondsTimeout: secondsTimeout);
        }

        public static async Task<VariableResult<float>> GetValueAsync(SlaveDevice device, SlaveVarFloat variable,
            CancellationToken cansel)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, cansel);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarFloat slaveVariable, float value)
        {
            // BitConverter gives four bytes in host order; 1.0f becomes {0x00, 0x00, 0x80, 0x3F}
            // on a little-endian machine.
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            return SetValue(task);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarFloat slaveVariable, float value,int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            // The limit stored on the task is what the helper waits for.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return SetValue(task);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarFloat variable, float value)
        {
            byte[] p = BitConverter.GetBytes(value);
            // Passes 0 as the limit, which reaches StartAsync as 0.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, 0);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarFloat variable, float value,
            int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, secondsTimeout);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarFloat variable, float value,
            CancellationToken token)
        {
            byte[] p = BitConverter.GetBytes(value);
            // Token only; -1 reaches StartAsync.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, -1);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarFloat variable, float value
            , CancellationToken token, int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, secondsTimeout);
        }

        #endregion

        #region SlaveVariableInt16

        /// <summary>
        /// Blocking Int16 read; an expired wait returns 0 with TaskLifeTimeout.
        /// </summary>
        private static VariableResult<short> GetValue(SlaveVarInt16 variable, ReadHighPriorityTask task)
        {
            short resultValue = 0;
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                resultStatus = arg.TrResult;
                // Read in the callback, right after the task has filled the variable.
                resultValue = variable.Value;
                resetEvent.Set();
            };
            task.Start();
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            return new VariableResult<short>(resultValue, resultStatus, task.Message);
        }

        public static VariableResult<short> GetValue(SlaveDevice device, SlaveVarInt16 variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return GetValue(variable, task);
        }

        public static VariableResult<short> GetValue(SlaveDevice device, SlaveVarInt16 variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return GetValue(variable, task);
        }

        public static VariableResult<short> GetValue(SlaveDevice device, SlaveVarInt16 variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // The seconds stored on the task set the helper's wait limit.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return GetValue(variable, task);
        }

        private static async Task<VariableResult<short>> GetValueAsync(SlaveVarInt16 variable, ReadHighPriorityTask task
                , CancellationToken token = default, int secondsTimeout = -1)
        {
            try
            {
                // The limit is converted first; for example, 2 becomes 2000.
                HighPriorityTaskEventArgs res = await task.StartAsync(token, ToMilliseconds(secondsTimeout));
                return new VariableResult<short>(variable.Value, res.TrResult, task.Message);
            }
            catch (OperationCanceledException)
            {
                return new VariableResult<short>(0, TransactionResult.Cancelled, task.Message);
            }
            catch (TimeoutException)
            {
                return new VariableResult<short>(0, TransactionResult.TaskLifeTimeout, task.Message);
            }
        }
        public static async Task<VariableResult<short>> GetValueAsync(SlaveDevice device, SlaveVarInt16 variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<short>> GetValueAsync(SlaveDevice device, SlaveVarInt16 variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, secondsTimeout: secondsTimeout);
        }

        public static async Task<VariableResult<short>> GetValueAsync(SlaveDevice device, SlaveVarInt16 variable,
            CancellationToken cansel)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, cansel);
        }
        public static async Task<VariableResult<short>> GetValueAsync(SlaveDevice device, SlaveVarInt16 variable,
            byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return await GetValueAsync(variable, task);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarInt16 slaveVariable, short value)
        {
            // BitConverter gives two bytes in host order; -2 becomes {0xFE, 0xFF} on a
            // little-endian machine.
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            return SetValue(task);
        }

        public static VariableResult SetValue(SlaveDevice device, SlaveVarInt16 slaveVariable, short value, int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            // The limit stored on the task is what the helper waits for.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return SetValue(task);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarInt16 variable, short value)
        {
            byte[] p = BitConverter.GetBytes(value);
            // Passes 0 as the limit, which reaches StartAsync as 0.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, 0);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarInt16 variable, short value,
            int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, secondsTimeout);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarInt16 variable, short value,
            CancellationToken token)
        {
            byte[] p = BitConverter.GetBytes(value);
            // Token only; -1 reaches StartAsync.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, -1);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarInt16 variable, short value,
                CancellationToken token, int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, secondsTimeout);
        }

        #endregion

        #region SlaveVariableInt32

        /// <summary>
        /// Blocking Int32 read; an expired wait returns 0 with TaskLifeTimeout.
        /// </summary>
        private static VariableResult<int> GetValue(SlaveVarInt32 variable, ReadHighPriorityTask task)
        {
            int resultValue = 0;
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                resultStatus = arg.TrResult;
                // Read in the callback once the task has filled the variable.
                resultValue = variable.Value;
                resetEvent.Set();
            };
            task.Start();
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            return new VariableResult<int>(resultValue, resultStatus, task.Message);
        }

        public static VariableResult<int> GetValue(SlaveDevice device, SlaveVarInt32 variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return GetValue(variable, task);
        }

        public static VariableResult<int> GetValue(SlaveDevice device, SlaveVarInt32 variable, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // The seconds stored on the task set the wait limit in the helper.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return GetValue(variable, task);
        }

        public static VariableResult<int> GetValue(SlaveDevice device, SlaveVarInt32 variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return GetValue(variable, task);
        }

        private static async Task<VariableResult<int>> GetValueAsync(SlaveVarInt32 variable, ReadHighPriorityTask task
                , CancellationToken token = default, int secondsTimeout = -1)
        {
            try
            {
                // For example, 5 seconds reaches StartAsync as 5000 ms.
                HighPriorityTaskEventArgs res = await task.StartAsync(token, ToMilliseconds(secondsTimeout));
                return new VariableResult<int>(variable.Value, res.TrResult, task.Message);
            }
            catch (OperationCanceledException)
            {
                return new VariableResult<int>(0, TransactionResult.Cancelled, task.Message);
            }
            catch (TimeoutException)
            {
                return new VariableResult<int>(0, TransactionResult.TaskLifeTimeout, task.Message);
            }
        }
        public static async Task<VariableResult<int>> GetValueAsync(SlaveDevice device, SlaveVarInt32 variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<int>> GetValueAsync(SlaveDevice device, SlaveVarInt32 variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<int>> GetValueAsync(SlaveDevice device, SlaveVarInt32 variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, secondsTimeout: secondsTimeout);
        }

        public static async Task<VariableResult<int>> GetValueAsync(SlaveDevice device, SlaveVarInt32 variable,
            CancellationToken token)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, token);
        }
        public static async Task<VariableResult<int>> GetValueAsync(SlaveDevice device, SlaveVarInt32 variable,
            CancellationToken token, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, token, secondsTimeout);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarInt32 slaveVariable, int value)
        {
            // BitConverter gives four bytes in host order; 258 becomes {0x02, 0x01, 0x00, 0x00} on
            // a little-endian machine.
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            return SetValue(task);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarInt32 slaveVariable, int value, int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            // The limit stored on the task is what the helper waits for.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return SetValue(task);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarInt32 variable, int value)
        {
            byte[] p = BitConverter.GetBytes(value);
            // Passes 0 as the limit, which reaches StartAsync as 0.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, 0);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarInt32 variable, int value,
            int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, secondsTimeout);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarInt32 variable, int value,
                                CancellationToken token)
        {
            byte[] p = BitConverter.GetBytes(value);
            // Token only; -1 reaches StartAsync.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, -1);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarInt32 variable, int value,
            CancellationToken token, int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, secondsTimeout);
        }

        #endregion

        #region SlaveVariableInt64

        /// <summary>
        /// Blocking Int64 read; an expired wait returns 0 with TaskLifeTimeout.
        /// </summary>
        private static VariableResult<long> GetValue(SlaveVarInt64 variable, ReadHighPriorityTask task)
        {
            long resultValue = 0;
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                resultStatus = arg.TrResult;
                resultValue = variable.Value;
                resetEvent.Set();
            };
            task.Start();
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            return new VariableResult<long>(resultValue, resultStatus, task.Message);
        }

        public static VariableResult<long> GetValue(SlaveDevice device, SlaveVarInt64 variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return GetValue(variable, task);
        }

        public static VariableResult<long> GetValue(SlaveDevice device, SlaveVarInt64 variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return GetValue(variable, task);
        }

        public static VariableResult<long> GetValue(SlaveDevice device, SlaveVarInt64 variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // The seconds stored on the task set the helper's wait limit.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return GetValue(variable, task);
        }

        private static async Task<VariableResult<long>> GetValueAsync(SlaveVarInt64 variable, ReadHighPriorityTask task
                , CancellationToken token = default, int secondsTimeout = -1)
        {
            try
            {
                // The limit is converted first; for example, 9 becomes 9000.
                HighPriorityTaskEventArgs res = await task.StartAsync(token, ToMilliseconds(secondsTimeout));
                return new VariableResult<long>(variable.Value, res.TrResult, task.Message);
            }
            catch (OperationCanceledException)
            {
                return new VariableResult<long>(0L, TransactionResult.Cancelled, task.Message);
            }
            catch (TimeoutException)
            {
                return new VariableResult<long>(0L, TransactionResult.TaskLifeTimeout, task.Message);
            }
        }
        public static async Task<VariableResult<long>> GetValueAsync(SlaveDevice device, SlaveVarInt64 variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<long>> GetValueAsync(SlaveDevice device, SlaveVarInt64 variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<long>> GetValueAsync(SlaveDevice device, SlaveVarInt64 variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, secondsTimeout: secondsTimeout);
        }

        public static async Task<VariableResult<long>> GetValueAsync(SlaveDevice device, SlaveVarInt64 variable,
            CancellationToken token)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, token);
        }
        public static async Task<VariableResult<long>> GetValueAsync(SlaveDevice device, SlaveVarInt64 variable,
            CancellationToken token, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, token, secondsTimeout);
        }

        public static VariableResult SetValue(SlaveDevice device, SlaveVarInt64 slaveVariable, long value)
        {
            // BitConverter gives eight bytes in host order; 1 becomes 0x01 followed by seven zero
            // bytes on a little-endian machine.
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            return SetValue(task);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarInt64 slaveVariable, long value,int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            // The limit stored on the task is what the helper waits for.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return SetValue(task);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarInt64 variable, long value)
        {
            byte[] p = BitConverter.GetBytes(value);
            // Passes 0 as the limit, which reaches StartAsync as 0.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, 0);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarInt64 variable, long value,
            int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, secondsTimeout);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarInt64 variable, long value,
            CancellationToken token)
        {
            byte[] p = BitConverter.GetBytes(value);
            // Token only; -1 reaches StartAsync.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, -1);
        }

        #endregion

        #region SlaveVariableSByte

        /// <summary>
        /// Blocking SByte read; an expired wait returns 0 with TaskLifeTimeout.
        /// </summary>
        private static VariableResult<sbyte> GetValue(SlaveVarSByte variable, ReadHighPriorityTask task)
        {
            sbyte resultValue = 0;
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                resultStatus = arg.TrResult;
                // Read in the callback once the task has filled the variable.
                resultValue = variable.Value;
                resetEvent.Set();
            };
            task.Start();
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            return new VariableResult<sbyte>(resultValue, resultStatus, task.Message);
        }

        public static VariableResult<sbyte> GetValue(SlaveDevice device, SlaveVarSByte variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return GetValue(variable, task);
        }

        public static VariableResult<sbyte> GetValue(SlaveDevice device, SlaveVarSByte variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return GetValue(variable, task);
        }

        public static VariableResult<sbyte> GetValue(SlaveDevice device, SlaveVarSByte variable, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // The seconds stored on the task set the wait limit.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return GetValue(variable, task);
        }

        private static async Task<VariableResult<sbyte>> GetValueAsync(SlaveVarSByte variable, ReadHighPriorityTask task
                , CancellationToken token = default, int secondsTimeout = -1)
        {
            try
            {
                // For example, 4 seconds reaches StartAsync as 4000 ms.
                HighPriorityTaskEventArgs res = await task.StartAsync(token, ToMilliseconds(secondsTimeout));
                return new VariableResult<sbyte>(variable.Value, res.TrResult, task.Message);
            }
            catch (OperationCanceledException)
            {
                return new VariableResult<sbyte>(0, TransactionResult.Cancelled, task.Message);
            }
            catch (TimeoutException)
            {
                return new VariableResult<sbyte>(0, TransactionResult.TaskLifeTimeout, task.Message);
            }
        }
        public static async Task<VariableResult<sbyte>> GetValueAsync(SlaveDevice device, SlaveVarSByte variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<sbyte>> GetValueAsync(SlaveDevice device, SlaveVarSByte variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<sbyte>> GetValueAsync(SlaveDevice device, SlaveVarSByte variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, secondsTimeout: secondsTimeout);
        }

        public static async Task<VariableResult<sbyte>> GetValueAsync(SlaveDevice device, SlaveVarSByte variable,
            CancellationToken token)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, token);
        }
        public static async Task<VariableResult<sbyte>> GetValueAsync(SlaveDevice device, SlaveVarSByte variable,
            CancellationToken token, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, token, secondsTimeout);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarSByte slaveVariable, sbyte value)
        {
            // The sbyte is widened to a short with its sign kept, so the write carries two bytes:
            // -1 becomes {0xFF, 0xFF} and 5 becomes {0x05, 0x00} on a little-endian host.
            short p = value;
            byte[] p2 = BitConverter.GetBytes(p);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p2);
            return SetValue(task);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarSByte slaveVariable, sbyte value, int secondsTimeout)
        {
            short p = value;
            byte[] p2 = BitConverter.GetBytes(p);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p2);
            // The limit stored on the task is what the helper waits for.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return SetValue(task);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarSByte variable, sbyte value)
        {
            short p = value;
            byte[] p2 = BitConverter.GetBytes(p);
            // Passes -1 as the limit, which ToMilliseconds hands to StartAsync unchanged.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p2), default, -1);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarSByte variable, sbyte value, int secondsTimeout)
        {
            short p = value;
            byte[] p2 = BitConverter.GetBytes(p);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p2), default, secondsTimeout);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarSByte variable, sbyte value,
            CancellationToken token)
        {
            short p = value;
            byte[] p2 = BitConverter.GetBytes(p);
            // Token only; -1 reaches StartAsync.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p2), token, -1);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarSByte variable, sbyte value,
                                 CancellationToken token, int secondsTimeout)
        {
            short p = value;
            byte[] p2 = BitConverter.GetBytes(p);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p2), token, secondsTimeout);
        }

        #endregion

        #region SlaveVariableString

        /// <summary>
        /// Blocking string read. The callback takes the text through GetValueToString, and an
        /// expired wait returns null with TaskLifeTimeout.
        /// </summary>
        private static VariableResult<string> GetValue(SlaveVarString variable, ReadHighPriorityTask task)
        {
            string resultValue = null;
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                resultStatus = arg.TrResult;
                // The text form is taken inside the callback, at completion.
                resultValue = variable.GetValueToString();
                resetEvent.Set();
            };
            task.Start();
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            return new VariableResult<string>(resultValue, resultStatus, task.Message);
        }

        public static VariableResult<string> GetValue(SlaveDevice device, SlaveVarString variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return GetValue(variable, task);
        }

        public static VariableResult<string> GetValue(SlaveDevice device, SlaveVarString variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return GetValue(variable, task);
        }

        public static VariableResult<string> GetValue(SlaveDevice device, SlaveVarString variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // The seconds stored on the task set the helper's wait limit.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return GetValue(variable, task);
        }

        private static async Task<VariableResult<string>> GetValueAsync(SlaveVarString variable, ReadHighPriorityTask task
                , CancellationToken token = default, int secondsTimeout = -1)
        {
            try
            {
                HighPriorityTaskEventArgs res = await task.StartAsync(token, ToMilliseconds(secondsTimeout));
                // The awaitable path returns Value, whereas the blocking path returns
                // GetValueToString.
                return new VariableResult<string>(variable.Value, res.TrResult, task.Message);
            }
            catch (OperationCanceledException)
            {
                // Cancellation and timeout both yield null, so the status tells them apart.
                return new VariableResult<string>(null, TransactionResult.Cancelled, task.Message);
            }
            catch (TimeoutException)
            {
                return new VariableResult<string>(null, TransactionResult.TaskLifeTimeout, task.Message);
            }
        }
        public static async Task<VariableResult<string>> GetValueAsync(SlaveDevice device, SlaveVarString variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<string>> GetValueAsync(SlaveDevice device, SlaveVarString variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, secondsTimeout: secondsTimeout);
        }

        public static async Task<VariableResult<string>> GetValueAsync(SlaveDevice device, SlaveVarString variable,
            CancellationToken token)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, token);
        }
        public static async Task<VariableResult<string>> GetValueAsync(SlaveDevice device, SlaveVarString variable,
            CancellationToken token, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, token, secondsTimeout);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarString slaveVariable, string value)
        {
            // A null value is rejected before any encoding, so no task is created for it.
            if (value == null) throw new ArgumentNullException(nameof(value));
            // The variable does its own text-to-bytes encoding, so the layout sent depends on that
            // variable.
            byte []arr=slaveVariable.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, arr);
            return SetValue(task);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarString slaveVariable, string value,int secondsTimeout)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            byte[] arr = slaveVariable.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, arr);
            // The limit stored on the task is what the helper waits for.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return SetValue(task);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarString variable, string value)
        {
            // Inside an async method this exception is placed on the returned Task, so a null
            // value shows up when the call is awaited and not when it is made.
            if (value == null) throw new ArgumentNullException(nameof(value));
            byte[] arr = variable.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, arr), default, 0);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarString variable, byte[] value)
        {
            // Ready-made bytes skip the variable's text encoding and go to the task as they are.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, value), default, 0);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarString variable, string value,
            int secondsTimeout)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            byte[] arr = variable.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, arr), default, secondsTimeout);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarString variable, string value,
            CancellationToken token)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            byte[] arr = variable.GetBytes(value);
            // Token only; -1 reaches StartAsync.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, arr), token, -1);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarString variable, string value,
                CancellationToken token, int secondsTimeout)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            byte[] arr = variable.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, arr), token, secondsTimeout);
        }
        #endregion

        #region SlaveVariableUInt16

        /// <summary>
        /// Blocking UInt16 read; an expired wait returns 0 with TaskLifeTimeout.
        /// </summary>
        private static VariableResult<ushort> GetValue(SlaveVarUInt16 variable, ReadHighPriorityTask task)
        {
            ushort resultValue = 0;
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                resultStatus = arg.TrResult;
                // Read in the callback once the task has filled the variable.
                resultValue = variable.Value;
                resetEvent.Set();
            };
            task.Start();
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            return new VariableResult<ushort>(resultValue, resultStatus, task.Message);
        }

        public static VariableResult<ushort> GetValue(SlaveDevice device, SlaveVarUInt16 variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return GetValue(variable, task);
        }

        public static VariableResult<ushort> GetValue(SlaveDevice device, SlaveVarUInt16 variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return GetValue(variable, task);
        }

        public static VariableResult<ushort> GetValue(SlaveDevice device, SlaveVarUInt16 variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // The seconds stored on the task set the wait limit.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return GetValue(variable, task);
        }

        private static async Task<VariableResult<ushort>> GetValueAsync(SlaveVarUInt16 variable, ReadHighPriorityTask task
                , CancellationToken token = default, int secondsTimeout = -1)
        {
            try
            {
                // For example, 7 seconds reaches StartAsync as 7000 ms.
                HighPriorityTaskEventArgs res = await task.StartAsync(token, ToMilliseconds(secondsTimeout));
                return new VariableResult<ushort>(variable.Value, res.TrResult, task.Message);
            }
            catch (OperationCanceledException)
            {
                return new VariableResult<ushort>(0, TransactionResult.Cancelled, task.Message);
            }
            catch (TimeoutException)
            {
                return new VariableResult<ushort>(0, TransactionResult.TaskLifeTimeout, task.Message);
            }
        }
        public static async Task<VariableResult<ushort>> GetValueAsync(SlaveDevice device, SlaveVarUInt16 variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<ushort>> GetValueAsync(SlaveDevice device, SlaveVarUInt16 variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<ushort>> GetValueAsync(SlaveDevice device, SlaveVarUInt16 variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, secondsTimeout: secondsTimeout);
        }

        public static async Task<VariableResult<ushort>> GetValueAsync(SlaveDevice device, SlaveVarUInt16 variable,
            CancellationToken token)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, token);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarUInt16 slaveVariable, ushort value)
        {
            // BitConverter gives two bytes in host order; 0x1234 becomes {0x34, 0x12} on a
            // little-endian machine.
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            return SetValue(task);
        }

        public static VariableResult SetValue(SlaveDevice device, SlaveVarUInt16 slaveVariable, ushort value, int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            // The limit stored on the task is what the helper waits for.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return SetValue(task);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt16 variable, ushort value)
        {
            byte[] p = BitConverter.GetBytes(value);
            // Passes 0 as the limit, which reaches StartAsync as 0.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, 0);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt16 variable, ushort value, int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, secondsTimeout);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt16 variable,ushort value,
            CancellationToken token)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, -1);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt16 variable, ushort value,
            CancellationToken token, int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, secondsTimeout);
        }

        #endregion

        #region SlaveVariableUInt24

        /// <summary>
        /// Blocking read of a SlaveVarUInt24 whose Value is a uint; an expired wait returns 0 with
        /// TaskLifeTimeout.
        /// </summary>
        private static VariableResult<uint> GetValue(SlaveVarUInt24 variable, ReadHighPriorityTask task)
        {
            uint resultValue = 0;
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                resultStatus = arg.TrResult;
                resultValue = variable.Value;
                resetEvent.Set();
            };
            task.Start();
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            return new VariableResult<uint>(resultValue, resultStatus, task.Message);
        }

        public static VariableResult<uint> GetValue(SlaveDevice device, SlaveVarUInt24 variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return GetValue(variable, task);
        }

        public static VariableResult<uint> GetValue(SlaveDevice device, SlaveVarUInt24 variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // The seconds stored on the task set the wait limit.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return GetValue(variable, task);
        }

        public static VariableResult<uint> GetValue(SlaveDevice device, SlaveVarUInt24 variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return GetValue(variable, task);
        }
        private static async Task<VariableResult<uint>> GetValueAsync(SlaveVarUInt24 variable, ReadHighPriorityTask task
                , CancellationToken token = default, int secondsTimeout = -1)
        {
            try
            {
                // The limit is converted first; for example, 2 becomes 2000.
                HighPriorityTaskEventArgs res = await task.StartAsync(token, ToMilliseconds(secondsTimeout));
                return new VariableResult<uint>(variable.Value, res.TrResult, task.Message);
            }
            catch (OperationCanceledException)
            {
                return new VariableResult<uint>(0, TransactionResult.Cancelled, task.Message);
            }
            catch (TimeoutException)
            {
                return new VariableResult<uint>(0, TransactionResult.TaskLifeTimeout, task.Message);
            }
        }
        public static async Task<VariableResult<uint>> GetValueAsync(SlaveDevice device, SlaveVarUInt24 variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<uint>> GetValueAsync(SlaveDevice device, SlaveVarUInt24 variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<uint>> GetValueAsync(SlaveDevice device, SlaveVarUInt24 variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, secondsTimeout: secondsTimeout);
        }

        public static async Task<VariableResult<uint>> GetValueAsync(SlaveDevice device, SlaveVarUInt24 variable,
            CancellationToken token)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, token);
        }
        public static async Task<VariableResult<uint>> GetValueAsync(SlaveDevice device, SlaveVarUInt24 variable,
            CancellationToken token, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, token, secondsTimeout);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarUInt24 slaveVariable, uint value)
        {
            // BitConverter gives all four bytes of the uint in host order; 0x00123456 becomes
            // {0x56, 0x34, 0x12, 0x00} on a little-endian machine.
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            return SetValue(task);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarUInt24 slaveVariable, uint value,int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            // The limit stored on the task is what the helper waits for.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return SetValue(task);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt24 variable, uint value)
        {
            byte[] p = BitConverter.GetBytes(value);
            // Passes 0 as the limit, which reaches StartAsync as 0.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, 0);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt24 variable, uint value,
            int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, secondsTimeout);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt24 variable, uint value,
             CancellationToken token)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, -1);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt24 variable, uint value,
                CancellationToken token, int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, secondsTimeout);
        }

        #endregion

        #region SlaveVariableUInt32

        /// <summary>
        /// Delegates with the task's lifetime cast to int, so by default the wait matches the other
        /// getters; the cast drops any fractional part.
        /// </summary>
        private static VariableResult<uint> GetValue(SlaveVarUInt32 variable, ReadHighPriorityTask task)
        {
            return GetValue(variable, task, (int)task.TaskMaxTimeToLifeSec);
        }

        /// <summary>
        /// Unlike the other typed getters, here the limit bounds only the wait and is never stored
        /// on the task.
        /// </summary>
        private static VariableResult<uint> GetValue(SlaveVarUInt32 variable, ReadHighPriorityTask task, int secondsTimeout)
        {
            uint resultValue = 0;
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                resultStatus = arg.TrResult;
                resultValue = variable.Value;
                resetEvent.Set();
            };
            task.Start();
            // A negative seconds count gives a TimeSpan below -1 ms, which Wait rejects with
            // ArgumentOutOfRangeException. Zero returns at once, so the result is TaskLifeTimeout
            // unless the report has already arrived.
            resetEvent.Wait(TimeSpan.FromSeconds(secondsTimeout));
            return new VariableResult<uint>(resultValue, resultStatus, task.Message);
        }

        public static VariableResult<uint> GetValue(SlaveDevice device, SlaveVarUInt32 variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return GetValue(variable, task);
        }

        public static VariableResult<uint> GetValue(SlaveDevice device, SlaveVarUInt32 variable, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // The task's TaskMaxTimeToLifeSec stays unchanged; for example, 2 makes the caller
            // stop waiting after 2 seconds.
            return GetValue(variable, task, secondsTimeout);
        }

        public static VariableResult<uint> GetValue(SlaveDevice device, SlaveVarUInt32 variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return GetValue(variable, task);
        }

        private static async Task<VariableResult<uint>> GetValueAsync(SlaveVarUInt32 variable, ReadHighPriorityTask task
                , CancellationToken token = default, int secondsTimeout = -1)
        {
            try
            {
                // For example, 3 seconds reaches StartAsync as 3000 ms.
                HighPriorityTaskEventArgs res = await task.StartAsync(token, ToMilliseconds(secondsTimeout));
                return new VariableResult<uint>(variable.Value, res.TrResult, task.Message);
            }
            catch (OperationCanceledException)
            {
                return new VariableResult<uint>(0, TransactionResult.Cancelled, task.Message);
            }
            catch (TimeoutException)
            {
                return new VariableResult<uint>(0, TransactionResult.TaskLifeTimeout, task.Message);
            }
        }
        public static async Task<VariableResult<uint>> GetValueAsync(SlaveDevice device, SlaveVarUInt32 variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<uint>> GetValueAsync(SlaveDevice device, SlaveVarUInt32 variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<uint>> GetValueAsync(SlaveDevice device, SlaveVarUInt32 variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, secondsTimeout: secondsTimeout);
        }

        public static async Task<VariableResult<uint>> GetValueAsync(SlaveDevice device, SlaveVarUInt32 variable,
            CancellationToken token)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, token);
        }

        public static async Task<VariableResult<uint>> GetValueAsync(SlaveDevice device, SlaveVarUInt32 variable,
            CancellationToken token, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, token, secondsTimeout);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarUInt32 slaveVariable, uint value)
        {
            // BitConverter gives four bytes in host order; 1 becomes {0x01, 0x00, 0x00, 0x00} on a
            // little-endian machine.
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            return SetValue(task);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarUInt32 slaveVariable, uint value,int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            // The limit stored on the task is what the helper waits for.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return SetValue(task);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt32 variable, uint value)
        {
            byte[] p = BitConverter.GetBytes(value);
            // Passes 0 as the limit, which reaches StartAsync as 0.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, 0);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt32 variable, uint value, int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, secondsTimeout);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt32 variable, uint value,
            CancellationToken token)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, -1);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt32 variable, uint value,
            CancellationToken token, int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, secondsTimeout);
        }

        #endregion

        #region SlaveVariableUInt48

        /// <summary>
        /// Blocking read of a SlaveVarUInt48 whose Value is a ulong; an expired wait returns 0 with
        /// TaskLifeTimeout.
        /// </summary>
        private static VariableResult<ulong> GetValue(SlaveVarUInt48 variable, ReadHighPriorityTask task)
        {
            ulong resultValue = 0;
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                resultStatus = arg.TrResult;
                resultValue = variable.Value;
                resetEvent.Set();
            };
            task.Start();
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            return new VariableResult<ulong>(resultValue, resultStatus, task.Message);
        }

        public static VariableResult<ulong> GetValue(SlaveDevice device, SlaveVarUInt48 variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return GetValue(variable, task);
        }

        public static VariableResult<ulong> GetValue(SlaveDevice device, SlaveVarUInt48 variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return GetValue(variable, task);
        }

        public static VariableResult<ulong> GetValue(SlaveDevice device, SlaveVarUInt48 variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // The seconds stored on the task set the wait limit.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return GetValue(variable, task);
        }

        private static async Task<VariableResult<ulong>> GetValueAsync(SlaveVarUInt48 variable, ReadHighPriorityTask task
                , CancellationToken token = default, int secondsTimeout = -1)
        {
            try
            {
                // The limit is converted first; for example, 6 becomes 6000.
                HighPriorityTaskEventArgs res = await task.StartAsync(token, ToMilliseconds(secondsTimeout));
                return new VariableResult<ulong>(variable.Value, res.TrResult, task.Message);
            }
            catch (OperationCanceledException)
            {
                return new VariableResult<ulong>(0, TransactionResult.Cancelled, task.Message);
            }
            catch (TimeoutException)
            {
                return new VariableResult<ulong>(0, TransactionResult.TaskLifeTimeout, task.Message);
            }
        }
        public static async Task<VariableResult<ulong>> GetValueAsync(SlaveDevice device, SlaveVarUInt48 variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<ulong>> GetValueAsync(SlaveDevice device, SlaveVarUInt48 variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<ulong>> GetValueAsync(SlaveDevice device, SlaveVarUInt48 variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, secondsTimeout: secondsTimeout);
        }

        public static async Task<VariableResult<ulong>> GetValueAsync(SlaveDevice device, SlaveVarUInt48 variable,
            CancellationToken token)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, token);
        }
        public static async Task<VariableResult<ulong>> GetValueAsync(SlaveDevice device, SlaveVarUInt48 variable,
            CancellationToken token, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, token, secondsTimeout);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarUInt48 slaveVariable, ulong value)
        {
            // BitConverter gives all eight bytes of the ulong in host order, so 0x010203040506
            // becomes {0x06, 0x05, 0x04, 0x03, 0x02, 0x01, 0x00, 0x00} on a little-endian machine.
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            return SetValue(task);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarUInt48 slaveVariable, ulong value, int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            // The limit stored on the task is what the helper waits for.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return SetValue(task);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt48 variable, ulong value)
        {
            byte[] p = BitConverter.GetBytes(value);
            // Passes 0 as the limit, which reaches StartAsync as 0.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, 0);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt48 variable, ulong value,
            int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, secondsTimeout);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt48 variable, ulong value,
            CancellationToken token)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, -1);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt48 variable, ulong value,
                CancellationToken token, int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, secondsTimeout);
        }

        #endregion

        #region SlaveVariableUInt64

        /// <summary>
        /// Blocking UInt64 read; an expired wait returns 0 with TaskLifeTimeout.
        /// </summary>
        private static VariableResult<ulong> GetValue(SlaveVarUInt64 variable, ReadHighPriorityTask task)
        {
            ulong resultValue = 0;
            TransactionResult resultStatus = TransactionResult.TaskLifeTimeout;
            ManualResetEventSlim resetEvent = new ManualResetEventSlim();
            task.CallBackReport = (sender, arg) =>
            {
                resultStatus = arg.TrResult;
                resultValue = variable.Value;
                resetEvent.Set();
            };
            task.Start();
            resetEvent.Wait(TimeSpan.FromSeconds(task.TaskMaxTimeToLifeSec));
            return new VariableResult<ulong>(resultValue, resultStatus, task.Message);
        }

        public static VariableResult<ulong> GetValue(SlaveDevice device, SlaveVarUInt64 variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return GetValue(variable, task);
        }

        public static VariableResult<ulong> GetValue(SlaveDevice device, SlaveVarUInt64 variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return GetValue(variable, task);
        }
        public static VariableResult<ulong> GetValue(SlaveDevice device, SlaveVarUInt64 variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            // The seconds stored on the task set the wait limit.
            task.TaskMaxTimeToLifeSec = secondsTimeout;
            return GetValue(variable, task);
        }

        private static async Task<VariableResult<ulong>> GetValueAsync(SlaveVarUInt64 variable, ReadHighPriorityTask task
                , CancellationToken token = default, int secondsTimeout = -1)
        {
            try
            {
                // For example, 10 seconds reaches StartAsync as 10000 ms.
                HighPriorityTaskEventArgs res = await task.StartAsync(token, ToMilliseconds(secondsTimeout));
                return new VariableResult<ulong>(variable.Value, res.TrResult, task.Message);
            }
            catch (OperationCanceledException)
            {
                return new VariableResult<ulong>(0, TransactionResult.Cancelled, task.Message);
            }
            catch (TimeoutException)
            {
                return new VariableResult<ulong>(0, TransactionResult.TaskLifeTimeout, task.Message);
            }
        }
        public static async Task<VariableResult<ulong>> GetValueAsync(SlaveDevice device, SlaveVarUInt64 variable)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<ulong>> GetValueAsync(SlaveDevice device, SlaveVarUInt64 variable, byte[] param)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable, param);
            return await GetValueAsync(variable, task);
        }

        public static async Task<VariableResult<ulong>> GetValueAsync(SlaveDevice device, SlaveVarUInt64 variable,
            int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, secondsTimeout: secondsTimeout);
        }

        public static async Task<VariableResult<ulong>> GetValueAsync(SlaveDevice device, SlaveVarUInt64 variable,
            CancellationToken token)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, token);
        }
        public static async Task<VariableResult<ulong>> GetValueAsync(SlaveDevice device, SlaveVarUInt64 variable,
            CancellationToken token, int secondsTimeout)
        {
            ReadHighPriorityTask task = new ReadHighPriorityTask(device, variable);
            return await GetValueAsync(variable, task, token, secondsTimeout);
        }

        public static VariableResult SetValue(SlaveDevice device, SlaveVarUInt64 slaveVariable, ulong value)
        {
            // BitConverter gives eight bytes in host order, least significant first on a
            // little-endian machine.
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            return SetValue(task);
        }
        public static VariableResult SetValue(SlaveDevice device, SlaveVarUInt64 slaveVariable, ulong value, int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            WriteHighPriorityTask task = new WriteHighPriorityTask(device, slaveVariable, p);
            // Passes the limit to the helper instead of to the task, so the task's
            // TaskMaxTimeToLifeSec keeps its default; a limit of 0 falls back to that default.
            return SetValue(task,secondsTimeout);
        }
        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt64 variable, ulong value)
        {
            byte[] p = BitConverter.GetBytes(value);
            // Passes 0 as the limit, which reaches StartAsync as 0.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, 0);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt64 variable, ulong value,
            int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), default, secondsTimeout);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt64 variable, ulong value,
                                CancellationToken token)
        {
            byte[] p = BitConverter.GetBytes(value);
            // Token only; -1 reaches StartAsync.
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, -1);
        }

        public static async Task<VariableResult> SetValueAsync(SlaveDevice device, SlaveVarUInt64 variable,
            ulong value, CancellationToken token, int secondsTimeout)
        {
            byte[] p = BitConverter.GetBytes(value);
            return await SetValueAsync(new WriteHighPriorityTask(device, variable, p), token, secondsTimeout);
        }

        #endregion
    }
}

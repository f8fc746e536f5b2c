/*
 * Runs the Modbus RTU drivers against StandInLine. Helper builders fill StandInDevice tables with
 * holding registers, coils, archives and BKT7 elements. Each test attaches drivers and checks the
 * TransactionResult together with the values read or the table afterwards. Single reads, group
 * reads and writes go through the Variable helpers and DeviceTask. The polling tests instead hand
 * devices to line.Master and wait on TaskCompletionSource or SemaphoreSlim signals that group
 * callbacks raise. The line-lifecycle tests hook ExchangeMessageEvent or first-chance exceptions
 * to add, remove or stop work at a precise point of the scheduler's cycle, and tables edited while
 * the line runs are changed under a lock on line.StandIn.Table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using DeviceStandIn;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Extensions;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.TransactionReport;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;
using Xunit;

namespace UniversalDeviceManager.Tests
{
    /// <summary>
    /// The Modbus RTU jobs (registers and coils, groups, polling, the TB7 and BKT7 archives
    /// and BKT7's vendor registers), through the library's public calls against the stand-in.
    /// </summary>
    public class ModbusJobTests
    {
        /// <summary>TB7 float: host bytes b0 b1 b2 b3 go on the wire as b1 b0 b3 b2 (LE_21436587).</summary>
        private static string Tb7Float(float value)
        {
            // Worked example on a little-endian host: 65.5f is 0x42830000, GetBytes gives 00 00 83
            // 42, and the reorder yields "00004283".
            byte[] b = BitConverter.GetBytes(value);
            return Convert.ToHexString(new[] { b[1], b[0], b[3], b[2] });
        }

        /// <summary>A TB7 at network number 5: its device type and its current values from 3543.</summary>
        private static StandInDevice Tb7()
        {
            var device = new StandInDevice { Protocol = "TB7", NetworkNumber = 5 };
            // 41 floats from 3543, the pipes' NS block (not in the group), then НС ТВ1, ТВ2, ДП.
            var current = new List<float> { 65.5f, 40.25f };
            // Only the first two floats are non-zero, 65.5 and 40.25, which the tests read as
            // temperatures 1 and 2; the other 39 fill out the block.
            current.AddRange(Enumerable.Repeat(0f, 39));
            // The 41 floats take 164 bytes or 82 registers, so the two 6-byte tails start at 3625
            // and 3628; the first register of the last tail, 0x0011, is the 17 R_NS_Input1 reads.
            device.HoldingRegisters["3543"] = string.Concat(current.Select(Tb7Float)) + "010203040506" + "001100220033";
            device.HoldingRegisters["0"] = "0007"; // R_DeviceType, 7
            return device;
        }

        [Fact]
        public void RegistersAndCoilsReadOneByOneAndAsAGroupOneFramePerRunOfAddresses()
        {
            // Coils 0-15 are all present so every address in a read finds a value; only 6, 9 and
            // 11 are on.
            var drive = new StandInDevice { Protocol = "ModbusRTU", NetworkNumber = 6 };
            for (int i = 0; i < 16; i++)
                drive.Coils[i.ToString()] = i == 6 || i == 9 || i == 11;
            // Only the registers of ModuleMainDevice's polling group: 0, 3-5, 47-49.
            var main = new StandInDevice { Protocol = "ModbusRTU", NetworkNumber = 3 };
            main.HoldingRegisters["0"] = "0003";
            main.HoldingRegisters["3"] = "006400C80009";
            main.HoldingRegisters["47"] = "000600230007";
            // One line serves three tables, and each driver reaches its own by network number: 5,
            // 6 or 3.
            using (var line = new StandInLine(Tb7(), drive, main))
            {
                var frames = new List<ExchangeMessageArgs>();
                // The list is locked both when frames are added and when they are counted, since
                // the event can fire on another thread.
                line.Master.ExchangeMessageEvent += (sender, arg) => { lock (frames) frames.Add(arg); };
                var tb7 = line.Add<TB7Device>("5");
                var vlt = line.Add<VLTAquaFC202Device>("6");
                var module = line.Add<ModuleMainDevice>("3");

                // This single read precedes the group reads, so its request is among those counted
                // at the end.
                var t1 = Variable.GetValue(tb7, tb7.R_Temperature1);
                var current = Variable.ReadGroup(tb7, tb7.G_CurrentVariableGroup);
                var coils = Variable.ReadGroup(vlt, vlt.OfVariables);
                var polled = Variable.ReadGroup(module, module.G_AutoUpdating);

                Assert.Equal(TransactionResult.Done, t1.ResultStatus);
                Assert.Equal(65.5f, t1.Value);
                Assert.Equal(TransactionResult.Done, current.ResultStatus);
                Assert.Equal(40.25f, tb7.R_Temperature2.Value);
                Assert.Equal(17, tb7.R_NS_Input1.Value);
                Assert.Equal(TransactionResult.Done, coils.ResultStatus);
                Assert.True(vlt.R_StopStart.Value);
                Assert.False(vlt.R_Reset.Value);
                Assert.False(vlt.R_Data.Value);
                Assert.True(vlt.R_Relay1.Value);
                Assert.Equal(TransactionResult.Done, polled.ResultStatus);
                // The seven values are the group's registers in address order, 0, then 3-5, then
                // 47-49; for example 0x0064 at register 3 reads 100.
                Assert.Equal(new short[] { 3, 100, 200, 9, 6, 35, 7 }, module.G_AutoUpdating.Select(v => ((SlaveVarInt16)v).Value));
                lock (frames)
                    Assert.Equal(8, frames.Count(f => f.LogType == LogEventType.PacketSent));
            }
        }

        [Fact]
        public async Task WritesOfARegisterACoilAndGroupsChangeTheTable()
        {
            var main = new StandInDevice { Protocol = "ModbusRTU", NetworkNumber = 3 };
            main.HoldingRegisters["3"] = "0064";          // R_UnitDuration, 100
            var outputs = new StandInDevice { Protocol = "ModbusRTU", NetworkNumber = 4 };
            outputs.HoldingRegisters["16"] = "000A000B000C"; // R_AlarmValueOutput 1-3: 10, 11, 12
            var drive = new StandInDevice { Protocol = "ModbusRTU", NetworkNumber = 6 };
            drive.Coils["7"] = false;                     // R_Reset
            for (int i = 11; i < 15; i++)
                drive.Coils[i.ToString()] = i % 2 == 1;   // R_Relay1 - R_HighBitSetting: on, off, on, off
            using (var line = new StandInLine(main, outputs, drive))
            {
                var module = line.Add<ModuleMainDevice>("3");
                var my110 = line.Add<MY110_224_16PDevice>("4");
                var vlt = line.Add<VLTAquaFC202Device>("6");
                // The group starts at register 16 and uses Modbus function 3 to read and 16 to
                // write several registers; only three outputs are added, matching the three
                // registers in the table.
                var alarms = new GroupOfVariables(16, "Аварийные значения 1-3") { FunctionCodeRead = 3, FunctionCodeWrite = 16 };
                foreach (var output in my110.R_AlarmValueOutput.Take(3))
                    alarms.Add(output);
                // The relay group starts at coil 11 and writes with function 15, write multiple
                // coils; it has no read code because it is only written.
                var relays = new GroupOfVariables(11, "Реле и биты установки") { FunctionCodeWrite = 15 };
                relays.AddRange(new List<ASlaveVariable> { vlt.R_Relay1, vlt.R_Relay2, vlt.R_LowBitSetting, vlt.R_HighBitSetting });

                // 250 is 0x00FA, which register 3 must hold afterwards.
                Assert.Equal(TransactionResult.Done, Variable.SetValue(module, module.R_UnitDuration, (short)250).ResultStatus);
                Assert.Equal(TransactionResult.Done, Variable.SetValue(vlt, vlt.R_Reset, true).ResultStatus);
                // Reading the group first loads all three outputs, so the group write sends 10 and
                // 12 back unchanged around the edited middle one.
                Assert.Equal(TransactionResult.Done, Variable.ReadGroup(my110, alarms).ResultStatus);
                // The buffer is the host's little-endian bytes of 500, and the register lands in
                // the table as 0x01F4, hence "000A01F4000C".
                my110.R_AlarmValueOutput[1].LoadBytesFromBuffer(BitConverter.GetBytes((ushort)500));
                Assert.Equal(TransactionResult.Done, Variable.WriteGroup(my110, alarms).ResultStatus);
                // Relay2 and HighBitSetting get 1 and the other two 0, the reverse of the table's
                // on, off, on, off.
                foreach (var relay in relays)
                    relay.LoadBytesFromBuffer(new[] { (byte)(relay == vlt.R_Relay2 || relay == vlt.R_HighBitSetting ? 1 : 0) });
                // Variable.WriteGroup takes a false coil for an unloaded one; the task writes it.
                Assert.Equal(TransactionResult.Done, (await DeviceTask.CreateTaskWriteListOfVariables(vlt, relays).StartAsync()).TrResult);

                Assert.Equal("00FA", main.HoldingRegisters["3"]);
                // Reading back through the driver confirms the written register decodes as 250.
                Assert.Equal(250, Variable.GetValue(module, module.R_UnitDuration).Value);
                Assert.True(drive.Coils["7"]);
                Assert.Equal(new[] { false, true, false, true }, Enumerable.Range(11, 4).Select(i => drive.Coils[i.ToString()]));
                Assert.Equal("000A01F4000C", outputs.HoldingRegisters["16"]);
            }
        }

        [Fact]
        public async Task GroupsArePolledByThemselvesAndAConditionFiresOnAPolledValue()
        {
            var table = Tb7();
            using (var line = new StandInLine(table))
            {
                // The device is created unattached and given to the master only after its
                // condition, groups and callbacks are in place.
                var device = Device.Create<TB7Device>("5", line.Port);
                // RunContinuationsAsynchronously keeps the awaiting test code from running inline
                // on the thread that calls TrySetResult from a callback.
                var above = new TaskCompletionSource<ushort>(TaskCreationOptions.RunContinuationsAsynchronously);
                // The condition compares R_DeviceType with 8 using More, so it stays quiet on the
                // first value 7 and fires once the table turns to 9.
                var condition = device.AddConditional(device.R_DeviceType, (ushort)8, IdentityOperator.More);
                condition.ExpressionEvent += (s, e) => above.TrySetResult(device.R_DeviceType.Value);
                condition.Start();
                // Groups without a read code are read from their first member with its code.
                var auto = new AutoUpdatingGroup("Тип устройства") { UpdateEnabled = true };
                auto.Add(device.R_DeviceType);
                var timed = new TimeUpdatingGroup("Температура 1") { UpdateEnabled = true, UpdatePeriod = TimeSpan.FromSeconds(1) };
                timed.Add(device.R_Temperature1);
                device.R_Temperature1.AutoUpdateEnabled = true;
                var seven = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                var nine = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                var warm = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                // TrySetResult tolerates later polls, so only the first poll reading 7 and the
                // first reading anything else are recorded.
                auto.CallBackUpdate = (s, e) => (device.R_DeviceType.Value == 7 ? seven : nine).TrySetResult(e.IsSuccessfully);
                // warm completes only on a successful poll reading 70, which needs the edited
                // table.
                timed.CallBackUpdate = (s, e) => { if (e.IsSuccessfully && device.R_Temperature1.Value == 70f) warm.TrySetResult(true); };
                device.AutoUpdateGroups.Add(auto);
                device.TimeUpdateGroups.Add(timed);
                line.Master.AddDevice(device);

                // The condition's group comes first, so 7 has been polled for it too by now.
                Assert.True(await seven.Task.WaitAsync(TimeSpan.FromSeconds(10)));
                lock (line.StandIn.Table)
                {
                    // 0x0009 makes the next device-type poll complete nine and satisfy the
                    // condition.
                    table.HoldingRegisters["0"] = "0009";
                    // Substring(8) drops the first float, 8 hex digits or two registers, so only
                    // temperature 1 becomes 70 and the rest of the block is kept.
                    table.HoldingRegisters["3543"] = Tb7Float(70f) + table.HoldingRegisters["3543"].Substring(8);
                }

                Assert.True(await nine.Task.WaitAsync(TimeSpan.FromSeconds(10)));
                // Its result isn't asserted; WaitAsync throws on timeout, so getting past it shows
                // the timed group read 70.
                await warm.Task.WaitAsync(TimeSpan.FromSeconds(10));
                // The handler captures R_DeviceType when the condition fires, so 9 shows it fired
                // on the polled value above 8.
                Assert.Equal(9, await above.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            }
        }

        /// <summary>A ModuleMainDevice at the given number whose outputs' register is polled every 100 ms; each good poll releases polled.</summary>
        private static TimeUpdatingGroup OutputsPolled(StandInLine line, string number, SemaphoreSlim polled, out ModuleMainDevice device)
        {
            // The device is created but not attached; the caller decides when the master gets it.
            device = Device.Create<ModuleMainDevice>(number, line.Port);
            var timed = new TimeUpdatingGroup("Выходы") { UpdateEnabled = true, UpdatePeriod = TimeSpan.FromMilliseconds(100) };
            timed.Add(device.R_OutputStatus);
            device.R_OutputStatus.AutoUpdateEnabled = true;
            // Each successful poll releases one count, so waits count polls and unconsumed counts
            // pile up between waits.
            timed.CallBackUpdate = (s, e) => { if (e.IsSuccessfully) polled.Release(); };
            device.TimeUpdateGroups.Add(timed);
            return timed;
        }

        /// <summary>
        /// A table holding 5 at register 5, the only register these tests read.
        /// </summary>
        private static StandInDevice Outputs(byte number) => new StandInDevice { Protocol = "ModbusRTU", NetworkNumber = number, HoldingRegisters = { ["5"] = "0005" } };

        [Fact]
        public async Task DevicesAddedAndRemovedWhileATimedGroupIsPolledLeaveTheLinePolling()
        {
            using (var line = new StandInLine(Outputs(35), Outputs(36)))
            {
                var firstPolled = new SemaphoreSlim(0);
                var secondPolled = new SemaphoreSlim(0);
                // Both devices get their own 100 ms timed group and semaphore, but only the first
                // is handed to the master at first.
                OutputsPolled(line, "35", firstPolled, out var first);
                OutputsPolled(line, "36", secondPolled, out var second);
                // The command is queued while a group's frame is on the line, so it runs between two scheduled groups.
                Action duringPoll = null;
                line.Master.ExchangeMessageEvent += (sender, arg) =>
                {
                    // Interlocked.Exchange takes the pending action and clears it in one step, so
                    // it runs once and only while a request is on the line.
                    if (arg.LogType == LogEventType.PacketSent) Interlocked.Exchange(ref duringPoll, null)?.Invoke();
                };
                line.Master.AddDevice(first);
                Assert.True(await firstPolled.WaitAsync(TimeSpan.FromSeconds(10)));

                // A device added from inside a poll must still get polled.
                duringPoll = () => line.Master.AddDevice(second);
                Assert.True(await secondPolled.WaitAsync(TimeSpan.FromSeconds(10)));
                duringPoll = () => line.Master.RemoveDevice(second);
                // duringPoll back to null means the removal has been issued; what it did is
                // checked by the line carrying on.
                Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref duringPoll) == null, TimeSpan.FromSeconds(10)));

                Assert.Equal(TransactionResult.Done, Variable.GetValue(first, first.R_OutputStatus).ResultStatus);
                // Counts left from earlier polls are drained, so the next wait succeeds only on a
                // poll made after the removal.
                while (firstPolled.Wait(0)) { }
                Assert.True(await firstPolled.WaitAsync(TimeSpan.FromSeconds(10)));
            }
        }

        [Fact]
        public void StoppingTheLastTimedGroupWhileItIsPolledLeavesTheDeviceReadable()
        {
            using (var line = new StandInLine(Outputs(35)))
            {
                // The semaphore is never awaited; the test only needs the timed group running.
                var timed = OutputsPolled(line, "35", new SemaphoreSlim(0), out var device);
                var stopped = new ManualResetEventSlim();
                line.Master.ExchangeMessageEvent += (sender, arg) =>
                {
                    // On the first request sent, the group is switched off while its frame is on
                    // the line; stopped.IsSet makes this happen once.
                    if (arg.LogType == LogEventType.PacketSent && !stopped.IsSet) { timed.UpdateEnabled = false; stopped.Set(); }
                };
                line.Master.AddDevice(device);
                Assert.True(stopped.Wait(TimeSpan.FromSeconds(10)));

                // The first read may run right after the stopped group, the second after the next loop is set.
                Assert.Equal(TransactionResult.Done, Variable.GetValue(device, device.R_OutputStatus).ResultStatus);
                Assert.Equal(TransactionResult.Done, Variable.GetValue(device, device.R_OutputStatus).ResultStatus);
            }
        }

        [Fact]
        public void ADeviceAddedAsTheLastOneIsRemovedIsTakenIn()
        {
            using (var line = new StandInLine(Outputs(35)))
            {
                // Both devices use address 35, the only table on the line; the second is created
                // unattached.
                var first = line.Add<ModuleMainDevice>("35");
                var second = Device.Create<ModuleMainDevice>("35", line.Port);
                int schedulerThread = 0;
                // Every exchange message records its thread, so the handler below can tell the
                // scheduler's thread.
                line.Master.ExchangeMessageEvent += (sender, arg) => schedulerThread = Environment.CurrentManagedThreadId;
                Assert.Equal(TransactionResult.Done, Variable.GetValue(first, first.R_OutputStatus).ResultStatus);
                // The add is queued as the scheduler, left without devices, throws to end its work.
                EventHandler<FirstChanceExceptionEventArgs> onThrow = (sender, e) =>
                {
                    // Only a TaskCanceledException thrown on that thread counts, and
                    // Interlocked.Exchange to 0 makes the add happen once even if more follow.
                    if (e.Exception is TaskCanceledException && Environment.CurrentManagedThreadId == schedulerThread && Interlocked.Exchange(ref schedulerThread, 0) != 0)
                        line.Master.AddDevice(second);
                };
                // FirstChanceException is process-wide and sees every thrown exception, so the
                // handler is removed in finally whatever the asserts do.
                AppDomain.CurrentDomain.FirstChanceException += onThrow;
                try
                {
                    // Removing the only device leaves the scheduler without work, the moment the
                    // handler adds the second.
                    line.Master.RemoveDevice(first);

                    // The second's DeviceId showing up in the master's list shows the add was not
                    // lost as the scheduler ended its work.
                    Assert.True(SpinWait.SpinUntil(() => line.Master.GetAllDeviceIdentifications().Contains(second.DeviceId), TimeSpan.FromSeconds(10)));
                    Assert.Equal(TransactionResult.Done, Variable.GetValue(second, second.R_OutputStatus).ResultStatus);
                }
                finally
                {
                    AppDomain.CurrentDomain.FirstChanceException -= onThrow;
                }
            }
        }

        [Fact]
        public void ModulStTimesReadAsTheirCountTimesFiftyThousandths()
        {
            var table = new StandInDevice { Protocol = "ModbusRTU", NetworkNumber = 8 };
            // 50-51, R_MeasurementTime 50000, 54-58, R_TimeMeasStopTime 100000, 61
            table.HoldingRegisters["50"] = "00010002" + "0000C350" + "00050006000700080009" + "000186A0" + "000A";
            using (var line = new StandInLine(table))
            {
                var device = line.Add<ModulSTDevice>("8");

                // Times are scaled by 0.00002, so R_TimeMeasStopTime's 100000 reads as 2 and
                // R_MeasurementTime's 50000 as 1.
                Assert.Equal(TransactionResult.Done, Variable.GetValue(device, device.R_TimeMeasStopTime).ResultStatus);
                Assert.Equal("2", device.R_TimeMeasStopTime.GetMathValueToString());
                // The group read also covers R_AntiBounce, 0x0009 at register 58.
                Assert.Equal(TransactionResult.Done, Variable.ReadGroup(device, device.G_AutoUpdating).ResultStatus);
                Assert.Equal("1", device.R_MeasurementTime.GetMathValueToString());
                Assert.Equal(9, device.R_AntiBounce.Value);
            }
        }

        /// <summary>A TB7 hour record: its date MM dd hh YY, t1 of input 1, then zeros to the record's 94 registers.</summary>
        private static string Tb7Record(DateTime time, float t1) =>
            Convert.ToHexString(new[] { (byte)time.Month, (byte)time.Day, (byte)time.Hour, (byte)(time.Year - 2000) })
            + Tb7Float(t1) + new string('0', 4 * 90);

        [Fact]
        public async Task Tb7ArchiveSelectsEachHourBlockThenReadsItsRecord()
        {
            var table = Tb7();
            var start = new DateTime(2026, 1, 2, 3, 0, 0);
            // Archive "0" holds only 03:00 and 05:00, while the requested range also spans 04:00;
            // each record is 2 date, 2 float and 90 zero registers, 94 in all.
            table.Tb7Archive["0"] = new Dictionary<string, string>
            {
                ["2026-01-02T03:00"] = Tb7Record(start, 50.5f),
                ["2026-01-02T05:00"] = Tb7Record(start.AddHours(2), 52.5f),
            };
            using (var line = new StandInLine(table))
            {
                var device = line.Add<TB7Device>("5");
                // The arg is both request and result: the task fills its ArchiveDataBlock.
                var archive = new ArchiveArgForTask(VariablePeriodType.Hour, start, start.AddHours(2));

                var result = await DeviceTask.CreateTaskReadingArchives(device, archive).StartAsync();

                Assert.Equal(TransactionResult.Done, result.TrResult);
                // 04:00 is not in the device: its record reads as zeros and is skipped.
                Assert.Equal(new[] { start, start.AddHours(2) }, archive.ArchiveDataBlock.Select(r => r.DateTime));
                // In each record, Variables[0] is the record's date and Variables[1] t1 of input
                // 1.
                Assert.Equal(new[] { 50.5f, 52.5f }, archive.ArchiveDataBlock.Select(r => ((SlaveVarFloat)r.Variables[1]).Value));
                Assert.Equal(start.AddHours(2), ((SlaveVarDateTime)archive.ArchiveDataBlock[1].Variables[0]).Value);
            }
        }

        /// <summary>
        /// A BKT7 at network number 7: temperature 1 and volume 1 of circuit 1 with their units and
        /// decimals, measurement schemes 3 and 2, an hour archive from 03:00 to 05:00.
        /// </summary>
        private static StandInDevice Bkt7()
        {
            var device = new StandInDevice { Protocol = "BKT7", NetworkNumber = 7 };
            device.Bkt7Elements["0x40000000"] = "6608";     // t1, Int16 2150
            device.Bkt7Elements["0x40000003"] = "40E20100"; // V1, Int32 123456
            device.Bkt7Qualities["0x40000000"] = "40";      // t1 uncertain, V1 good
            device.Bkt7Properties["0x400000AC"] = "0200F843"; // t unit "°C" (cp866)
            device.Bkt7Properties["0x400000B9"] = "02";       // t decimals
            device.Bkt7Properties["0x400000AE"] = "0200AC33"; // V unit "м3" (cp866)
            device.Bkt7Properties["0x400000BB"] = "00";       // V decimals: none
            // Device info from 16377: version, schemes 0x0600 and 0x0400 (LE), 8 reserved, net number, report day, model.
            device.HoldingRegisters["16377"] = "21" + "0006" + "0004" + "0000000000000000" + "07" + "01" + "02";
            device.Bkt7ArchiveStartHour = "2026-01-01T00:00";
            device.Bkt7ArchiveEnd = "2026-01-02T06:00";
            device.Bkt7ArchiveStartMonthly = "2025-01-01T00:00";
            // Hour h from 3 to 5 stores t1 as 2000 + h and V1 as 100000 + h in host byte order, so
            // 05:00 holds t1 2005.
            for (int h = 3; h <= 5; h++)
                device.Bkt7Archive[$"2026-01-02T0{h}:00"] = new Dictionary<string, string>
                {
                    ["0x40000000"] = Convert.ToHexString(BitConverter.GetBytes((short)(2000 + h))),
                    ["0x40000003"] = Convert.ToHexString(BitConverter.GetBytes(100000 + h)),
                };
            return device;
        }

        [Fact]
        public async Task Bkt7InitialisesItsPropertiesThenReadsCurrentValuesAsAChain()
        {
            using (var line = new StandInLine(Bkt7()))
            {
                var device = line.Add<BKT7Device>("7");

                // Initialization runs first and must be Done; the unit and the decimal scaling
                // checked below come from the properties it reads.
                Assert.Equal(TransactionResult.Done, device.Initialization());

                var values = new TaskCompletionSource<List<ASlaveVariable>>(TaskCreationOptions.RunContinuationsAsynchronously);
                var done = new TaskCompletionSource<SequentialTransactionsArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
                ((BKT7DeviceReadCurrentVariableTask)device.TaskReadCurrentValue.Tasks[0]).Completed += (s, list) => values.TrySetResult(list.ToList());
                device.TaskReadCurrentValue.CompletedEvent += (s, e) => done.TrySetResult(e);
                // Start runs the chain without blocking; each completion below is awaited for at
                // most 15 s.
                device.TaskReadCurrentValue.Start();

                var read = await values.Task.WaitAsync(TimeSpan.FromSeconds(15));
                Assert.Equal(TransactionResult.Done, (await done.Task.WaitAsync(TimeSpan.FromSeconds(15))).TrResult);
                var t1 = read.Single(v => v.Mask == 0x40000000);
                Assert.Equal("°C", t1.MeasUnitStr);
                // 2150 with 2 decimals is 21.50, shown as "21.5".
                Assert.Equal("21.5", t1.GetMathValueToString());
                // V1 has no decimals, so 123456 is shown as stored.
                Assert.Equal("123456", read.Single(v => v.Mask == 0x40000003).GetMathValueToString());
            }
        }

        [Fact]
        public async Task Bkt7ArchiveWalksBackFromTheEndOfTheRange()
        {
            using (var line = new StandInLine(Bkt7()))
            {
                var device = line.Add<BKT7Device>("7");
                var start = new DateTime(2026, 1, 2, 3, 0, 0);
                var archive = new ArchiveArgForTask(VariablePeriodType.Hour, start, start.AddHours(2));

                var result = await DeviceTask.CreateTaskReadingArchives(device, archive).StartAsync();

                Assert.Equal(TransactionResult.Done, result.TrResult);
                // Records come newest first, from 05:00 back to 03:00, each t1 being 2000 plus its
                // hour.
                Assert.Equal(new[] { start.AddHours(2), start.AddHours(1), start }, archive.ArchiveDataBlock.Select(r => r.DateTime));
                Assert.Equal(new short[] { 2005, 2004, 2003 }, archive.ArchiveDataBlock.Select(r => ((SlaveVarInt16)r.Variables[0]).Value));
            }
        }

        [Fact]
        public void AnAbsentRegisterASilentDeviceAndAGroupOfTheWrongLengthAreRefused()
        {
            using (var line = new StandInLine(Tb7()))
            {
                var device = line.Add<TB7Device>("5");
                var absent = line.Add<TB7Device>("9");
                // The short answer timeout keeps the wait for the missing device at 300 ms.
                absent.IOTimings.MaxWaitAnswerMS = 300;
                // One register holds 2 bytes; the group expects 1.
                var bytes = new GroupOfVariables(0, "Тип устройства байтом") { FunctionCodeRead = 3 };
                bytes.Add(new SlaveVarByte(0, "Тип устройства"));

                // The register R_DeviceModel asks for is absent from the Tb7 table, and that
                // refusal comes back as RequestBitmaskError.
                Assert.Equal(TransactionResult.RequestBitmaskError, Variable.GetValue(device, device.R_DeviceModel).ResultStatus);
                // Nothing on this line answers network number 9.
                Assert.Equal(TransactionResult.NoAnswer, Variable.GetValue(absent, absent.R_DeviceType).ResultStatus);
                // A register's two bytes against the group's one byte give a ProtocolError.
                Assert.Equal(TransactionResult.ProtocolError, Variable.ReadGroup(device, bytes).ResultStatus);
            }
        }
    }
}

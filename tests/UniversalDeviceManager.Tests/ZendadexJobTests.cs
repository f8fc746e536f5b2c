using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;
using Xunit;

namespace UniversalDeviceManager.Tests
{
    /// <summary>
    /// The Zendadex NEO jobs, through the library's public calls against the stand-in.
    /// </summary>
    public class ZendadexJobTests
    {
        [Fact]
        public void DeviceOnTheMasterGetsReadyShowsItsFramesAndLeavesTheChannel()
        {
            using (var line = new StandInLine(StandInLine.Zendadex()))
            {
                var frames = new List<ExchangeMessageArgs>();
                // The handler and the check below both lock the list, because frames can be added
                // while the assertions enumerate it.
                line.Master.ExchangeMessageEvent += (sender, arg) => { lock (frames) frames.Add(arg); };
                var device = line.Add<IWanRSDevice>("12345678");

                // The state and the frame checks come after this read has completed with Done.
                Assert.Equal(TransactionResult.Done, Variable.GetValue(device, device.R_WaterValue).ResultStatus);
                Assert.Equal(SlaveDeviceState.ReadyAllOK, line.Master.GetDeviceState(device.DeviceId));
                Assert.Same(device, line.Master.GetSlaveDeviceOrDefault(device.DeviceId));
                lock (frames)
                {
                    Assert.Contains(frames, f => f.LogType == LogEventType.PacketSent);
                    Assert.Contains(frames, f => f.LogType == LogEventType.PacketReceived);
                }

                Assert.True(line.Master.RemoveDevice(device.DeviceId));
                // The device does not leave the master at once, so the loop polls up to 50 × 20
                // ms, about one second, before the emptiness checks.
                for (int i = 0; i < 50 && line.Master.GetSlaveDevices().Any(); i++)
                    System.Threading.Thread.Sleep(20);
                Assert.Empty(line.Master.GetSlaveDevices());
                Assert.Null(line.Master.GetSlaveDeviceOrDefault(device.DeviceId));
            }
        }

        [Fact]
        public void DeviceCreatedByClassNameReadsTheTable()
        {
            using (var line = new StandInLine(StandInLine.Zendadex()))
            {
                // The device is built empty from its class name, then given its serial number and
                // port.
                SlaveDevice device = Device.CreateDeviceOrNull("IWanRSDevice");
                Device.Create(device, "12345678", line.Port);
                line.Master.AddDevice(device);

                var result = Variable.GetValue(device, ((IWanRSDevice)device).R_InstantFlow);

                Assert.Equal(TransactionResult.Done, result.ResultStatus);
                // 0.25f is the float whose little-endian bytes 00 00 80 3E the table holds under
                // current mask 0x100.
                Assert.Equal(0.25f, result.Value);
                // An unknown class name yields null rather than throwing.
                Assert.Null(Device.CreateDeviceOrNull("NoSuchDevice"));
            }
        }

        [Fact]
        public void AddressBroadcastFindsTheSerialNumber()
        {
            using (var line = new StandInLine(StandInLine.Zendadex(87654321)))
            {
                var device = line.Add<BasicDevice>("0");

                Assert.True(NetworkUtilities.TryReadDeviceAddress(device, out uint serialNumber));
                Assert.Equal(87654321u, serialNumber);
            }
        }

        [Fact]
        public async Task CurrentValueParameterAndClockReadFromTheTable()
        {
            using (var line = new StandInLine(StandInLine.Zendadex()))
            {
                var device = line.Add<IWanNBIotDevice>("12345678");
                // A report callback that throws leaves the later reports coming.
                var reported = new ManualResetEventSlim();
                new ReadHighPriorityTask(device, device.R_TimeZone) { CallBackReport = (sender, arg) => { reported.Set(); throw new InvalidOperationException(); } }.Start();
                // The wait is bounded at 10 s, so a report that never arrives fails the test
                // instead of hanging it.
                Assert.True(reported.Wait(TimeSpan.FromSeconds(10)));

                var water = await Variable.GetValueAsync(device, device.R_WaterValue, 10);
                var zone = Variable.GetValue(device, device.R_TimeZone);
                var clock = Variable.GetValue(device, device.R_DateTime);

                Assert.Equal(TransactionResult.Done, water.ResultStatus);
                Assert.Equal(12.5f, water.Value);
                // Parameter 67 holds 03 00 00 00, which is 3 read little-endian.
                Assert.Equal(3, zone.Value);
                Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), clock.Value);
            }
        }

        [Fact]
        public async Task WritesWaitForTheServicePassword()
        {
            var table = StandInLine.Zendadex();
            using (var line = new StandInLine(table))
            {
                var device = line.Add<IWanNBIotDevice>("12345678");

                // The order matters: the first write is refused as protected, a wrong password is
                // refused as out of range, and only after the table's password succeeds does the
                // same write go through.
                Assert.Equal(TransactionResult.WrProtectedError, Variable.SetValue(device, device.R_TimeZone, 5).ResultStatus);
                Assert.Equal(TransactionResult.ParamIntervalError, (await Variable.SetValueAsync(device, device.R_PasswordIot, "9999")).ResultStatus);
                Assert.Equal(TransactionResult.Done, (await Variable.SetValueAsync(device, device.R_PasswordIot, "1234")).ResultStatus);
                Assert.Equal(TransactionResult.Done, Variable.SetValue(device, device.R_TimeZone, 5).ResultStatus);

                // The value 5 reaches the table as the little-endian string 05000000.
                Assert.Equal("05000000", table.Parameters["67"]);
                Assert.Equal(5, Variable.GetValue(device, device.R_TimeZone).Value);
            }
        }

        [Fact]
        public void UnknownMaskIsRefusedAndSilentDeviceGivesNoAnswer()
        {
            using (var line = new StandInLine(StandInLine.Zendadex()))
            {
                var device = line.Add<IWanRSDevice>("12345678");
                var absent = line.Add<IWanRSDevice>("11111111");

                Assert.Equal(TransactionResult.RequestBitmaskError, Variable.GetValue(device, device.R_DeviceTemperature).ResultStatus);
                Assert.Equal(TransactionResult.NoAnswer, Variable.GetValue(absent, absent.R_WaterValue).ResultStatus);
            }
        }

        [Fact]
        public async Task DeviceTypeParameterIdentifiesTheModel()
        {
            using (var line = new StandInLine(StandInLine.Zendadex()))
            {
                var device = line.Add<BasicDevice>("12345678");

                var type = await Variable.GetValueAsync(device, ZendadexVariable.CreateDeviceTypeParam());

                Assert.Equal(TransactionResult.Done, type.ResultStatus);
                // Parameter 64 holds 04 00 00 00, which is 4 read little-endian.
                Assert.Equal(4u, type.Value);
            }
        }

        [Fact]
        public void DynamicDeviceReadsItsVariable()
        {
            var dto = new DynamicDeviceDto { Name = "Счетчик" };
            var group = new DynamicVariableGroupDto { Name = "Текущие значения", FunctionCodeRead = 1 };
            // Both variables use mask 0x80, so they decode the same table bytes in two ways.
            group.Variable.Add(new DynamicVariableDto { Mask = 0x80, Name = "Объем", Type = VariableDeviceType.FLOAT, IsReadable = true });
            group.Variable.Add(new DynamicVariableDto { Mask = 0x80, Name = "Объем байтами", Type = VariableDeviceType.UINT32, BytesOrder = VariableBytesOrder.BE_4321, IsReadable = true });
            dto.Groups.Add(group);

            using (var line = new StandInLine(StandInLine.Zendadex()))
            {
                var device = DynamicSlaveDevice.Create(dto);
                Device.Create(device, "12345678", line.Port);
                line.Master.AddDevice(device);

                // The test treats First as the float and Last as the UINT32, which relies on the
                // group keeping the order the DTO lists them in.
                var variable = device.GroupOfVariables["Текущие значения"].First();
                var result = Variable.GetValue(device, variable);
                var reversed = (SlaveVarUInt32)device.GroupOfVariables["Текущие значения"].Last();

                Assert.Equal(TransactionResult.Done, result.ResultStatus);
                Assert.Equal(12.5f, ((SlaveVarFloat)variable).Value);
                // 12.5f is 00 00 48 41 on the wire.
                Assert.Equal(TransactionResult.Done, Variable.GetValue(device, reversed).ResultStatus);
                // Read in BE_4321 order, the same bytes 00 00 48 41 give 0x00004841, not the
                // float's bit pattern 0x41480000.
                Assert.Equal(0x00004841u, reversed.Value);
            }
        }
    }
}

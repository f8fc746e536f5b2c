using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DeviceStandIn;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;
using Xunit;

namespace UniversalDeviceManager.Tests
{
    /// <summary>
    /// The KM5 and VisT (BelnoVex) heat meter jobs, through the library's public calls
    /// against the stand-in.
    /// </summary>
    public class HeatMeterJobTests
    {
        /// <summary>
        /// Four hourly rows listed oldest first, the last one stamped 03:00; the archive test reads
        /// the 13th column (1233.0 to 1234.5) as Variables[12].
        /// </summary>
        private static StandInDevice Km5() => StandInTable.Parse(@"{
            ""protocol"": ""KM5"", ""serial"": 12345678, ""clock"": ""2026-01-02T03:04:05"",
            ""km5"": {
                ""display"": ""Т1=70.5 Т2=40.1"", ""version"": ""2.10"",
                ""values"": { ""1"": 1234.5, ""5"": [2.5, 2.45, 6.0, 4.0, 70.5, 40.1] },
                ""functions"": { ""94"": [2.5, 2.4, 0.1, 3.5, 40.0, 5.0, 0.8, 2.0] },
                ""archive"": { ""hour"": { ""last"": ""2026-01-02T03:00:00"", ""rows"": [
                    [-5.0, 6, 4, 3.5, 70.0, 40.0, 5, 5670, 5592, 10, 5700, 5620, 1233.0, 8757],
                    [-5.5, 6, 4, 3.5, 70.2, 40.0, 5, 5672, 5594, 10, 5702, 5622, 1233.5, 8758],
                    [-6.0, 6, 4, 3.5, 70.4, 40.1, 5, 5675, 5597, 10, 5705, 5625, 1234.0, 8759],
                    [-6.5, 6, 4, 3.5, 70.5, 40.1, 5, 5678, 5600, 10, 5708, 5628, 1234.5, 8760] ] } }
            } }").Devices[0];

        /// <summary>
        /// The hourly rows are listed newest first from 03:00, and their second field is the
        /// counter: 0x1E240 is 123456, 0x1E1DC is 123356, 0x1E178 is 123256.
        /// </summary>
        private static StandInDevice VisT() => StandInTable.Parse(@"{
            ""protocol"": ""BelnoVex"", ""serial"": 5, ""clock"": ""2026-01-02T03:04:05"",
            ""belnoVex"": { ""version"": 215, ""channels"": [ {
                ""mon"": { ""C"": { ""0x01"": ""000004E2 03"", ""0x40"": ""1B8A 02"", ""0x200"": ""F830 02"", ""0x400"": ""3C 01"" } },
                ""archive"": { ""type"": ""hour"", ""mask"": ""0x4003"", ""newest"": ""2026-01-02T03:00:00"", ""rows"": [
                    ""01 0001E240 00000064"", ""01 0001E1DC 00000063"", ""01 0001E178 00000062"", ""01 0001E114 00000061"" ] }
            } ] } }").Devices[0];

        [Fact]
        public async Task Km5ReadsDisplayClockValuesTheMapOfItsVersionAndTheArchive()
        {
            using (var line = new StandInLine(Km5()))
            {
                var device = line.Add<KM5Device>("12345678");

                // The expected text has one trailing space more than the table's display string.
                Assert.Equal("Т1=70.5 Т2=40.1 ", Variable.GetValue(device, device.R_DisplayContents).Value);
                Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), Variable.GetValue(device, device.R_DateTime).Value);
                Assert.Equal(1234.5f, Variable.GetValue(device, device.R_Q1).Value);
                var group1 = Variable.GetVariables(device, device.R_CurrentValueGroup1);
                Assert.Equal(TransactionResult.Done, group1.ResultStatus);
                // ElementAt(4) is the fifth of value 5's six numbers, 70.5.
                Assert.Equal(70.5f, ((SlaveVarFloat)group1.Value.ElementAt(4)).Value);

                var version = Variable.GetValue(device, device.R_VeraionOS).Value;
                // The version text 2.10 is parsed with the invariant culture, so a comma-decimal
                // locale cannot break it; the eight values expected afterwards are the list of
                // function 94.
                device.LoadMap(FirmwareVersion.Version(double.Parse(version, CultureInfo.InvariantCulture)));
                var current = Variable.GetVariables(device, device.R_CurrentValues);
                Assert.Equal(TransactionResult.Done, current.ResultStatus);
                Assert.Equal(new[] { 2.5f, 2.4f, 0.1f, 3.5f, 40.0f, 5.0f, 0.8f, 2.0f }, current.Value.Cast<SlaveVarFloat>().Select(v => v.Value));

                // 01:00 to 03:00 inclusive lies within the four stored rows.
                var archive = new ArchiveArgForTask(VariablePeriodType.Hour, new DateTime(2026, 1, 2, 1, 0, 0), new DateTime(2026, 1, 2, 3, 0, 0), device.G_ArchiveVariable);
                var report = await DeviceTask.CreateTaskReadingArchives(device, archive).StartAsync();
                Assert.Equal(TransactionResult.Done, report.TrResult);
                // Records come back newest first: 03, 02, 01, each carrying its row's 13th column.
                Assert.Equal(new[] { 3, 2, 1 }, archive.ArchiveDataBlock.Select(r => r.DateTime.Hour));
                Assert.Equal(new[] { 1234.5f, 1234.0f, 1233.5f }, archive.ArchiveDataBlock.Select(r => ((SlaveVarFloat)r.Variables[12]).Value));
            }
        }

        [Fact]
        public async Task VisTSessionReadsVersionTimeDateMonitorGroupAndArchive()
        {
            var table = VisT();
            using (var line = new StandInLine(table))
            {
                var device = line.Add<VisTDevice>("5");

                // VisT reads only work inside a session: C_OpenConnect comes first and
                // C_ClosedConnect last, and the last test shows that a read after closing gets no
                // answer.
                Assert.Equal(TransactionResult.Done, Variable.RunCommand(device, device.C_OpenConnect).ResultStatus);
                Assert.Equal(215u, Variable.GetValue(device, device.R_DeviceVersion).Value);
                Assert.Equal(new TimeSpan(3, 4, 5), Variable.GetValue(device, device.R_Time).Value.TimeOfDay);
                Assert.Equal(new DateTime(2026, 1, 2), Variable.GetValue(device, device.R_Date).Value);

                Assert.Equal(TransactionResult.Done, Variable.ReadGroup(device, device.G_CurrentGroup).ResultStatus);
                Assert.Equal(1250, ((SlaveVarInt32)device.R_VolumetricServingRate[0]).Value);
                Assert.Equal(1000, device.R_VolumetricServingRate[0].MathСoefficient);
                Assert.Equal(7050, ((SlaveVarInt16)device.R_FlowTemperature[0]).Value);
                Assert.Equal(-2000, ((SlaveVarInt16)device.R_AmbientTemperature[0]).Value);
                // 0x4E2 is 1250, 0x1B8A is 7050, 0xF830 read as signed 16-bit is 63536 - 65536 =
                // -2000, and 0x3C is 60.
                Assert.Equal((byte)60, ((SlaveVarByte)device.R_SupplyPressure[0]).Value);

                // 01:00 to 02:00 takes two of the four rows, the second and third in the table.
                var archive = new ArchiveArgForTask(VariablePeriodType.Hour, new DateTime(2026, 1, 2, 1, 0, 0), new DateTime(2026, 1, 2, 2, 0, 0), device.G_ArchiveGroup);
                var report = await DeviceTask.CreateTaskReadingArchives(device, archive).StartAsync();
                Assert.Equal(TransactionResult.Done, report.TrResult);
                Assert.Equal(new[] { 2, 1 }, archive.ArchiveDataBlock.Select(r => r.DateTime.Hour));
                Assert.Equal(new[] { 123356, 123256 }, archive.ArchiveDataBlock.Select(r => ((SlaveVarInt32)r.Variables[1]).Value));

                Assert.Equal(TransactionResult.Done, Variable.RunCommand(device, device.C_ClosedConnect).ResultStatus);
                Assert.False(table.BelnoVex.Called);
            }
        }

        [Fact]
        public async Task Km5ErrorStatusGivesTheLibraryResult()
        {
            using (var line = new StandInLine(Km5()))
            {
                var device = line.Add<KM5Device>("12345678");

                // Each of these reads is answered with an error status, and the test pins the
                // TransactionResult each one turns into.
                Assert.Equal(TransactionResult.ParamIntervalError, Variable.GetValue(device, device.R_M1).ResultStatus);
                Assert.Equal(TransactionResult.ParamMissingError, Variable.GetVariables(device, device.R_CumulativeValues).ResultStatus);
                var dayArchive = new ArchiveArgForTask(VariablePeriodType.Day, new DateTime(2026, 1, 1), new DateTime(2026, 1, 2), device.G_ArchiveVariable);
                Assert.Equal(TransactionResult.ParamMissingError, (await DeviceTask.CreateTaskReadingArchives(device, dayArchive).StartAsync()).TrResult);
            }
        }

        [Fact]
        public void VisTErrorInBracesAndSilenceOutsideTheSession()
        {
            using (var line = new StandInLine(VisT()))
            {
                var device = line.Add<VisTDevice>("5");

                Assert.Equal(TransactionResult.Done, Variable.RunCommand(device, device.C_OpenConnect).ResultStatus);
                // The table holds a single channel, so selecting channel 3 fails with
                // ParamIntervalError, while the session stays open for C_ClosedConnect.
                Assert.Equal(TransactionResult.ParamIntervalError,
                    Variable.RunCommand(device, new VariableCommandParam(device.C_SelectChannel, (byte)3)).ResultStatus);
                Assert.Equal(TransactionResult.Done, Variable.RunCommand(device, device.C_ClosedConnect).ResultStatus);
                Assert.Equal(TransactionResult.NoAnswer, Variable.GetValue(device, device.R_DeviceVersion).ResultStatus);
            }
        }
    }
}

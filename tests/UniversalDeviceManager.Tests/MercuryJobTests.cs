using System;
using System.Linq;
using System.Threading.Tasks;
using DeviceStandIn;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;
using Xunit;

namespace UniversalDeviceManager.Tests
{
    /// <summary>
    /// The Mercury one-phase and three-phase meters, through the library's public calls
    /// against the stand-in.
    /// </summary>
    public class MercuryJobTests
    {
        private static readonly DateTime Clock = new DateTime(2026, 1, 5, 16, 34, 56);

        private static StandInDevice OnePhase()
        {
            var device = new StandInDevice { Protocol = "MercuryOnePhase", Serial = 12345678, Clock = "2026-01-05T16:34:56" };
            device.Mercury1Reads["0x63"] = "2305 0512 110075";
            device.Mercury1Reads["0x27"] = "00123456 00078901 00000000 00000000";
            device.Mercury1EnergyArchive["2026-01-03"] = "00120000 00070000 00000000 00000000";
            device.Mercury1EnergyArchive["2026-01-04"] = "00121000 00070500 00000000 00000000";
            device.Mercury1EnergyArchive["2026-01-05"] = "00122000 00071000 00000000 00000000";
            for (int i = 0; i < 6; i++)
                device.Mercury1PowerArchive[new DateTime(2026, 1, 5, 2, 30, 0).AddMinutes(30 * i).ToString("yyyy-MM-ddTHH:mm")] = (10 + i).ToString("X2") + "00";
            return device;
        }

        private static StandInDevice ThreePhase()
        {
            var device = new StandInDevice { Protocol = "MercuryThreePhase", Serial = 12345678, Password = "010101010101", Clock = "2026-01-05T16:34:56" };
            device.Mercury3Answers["0803"] = "090102";
            device.Mercury3Answers["050000"] = "BC004E6100000000230080CA00000000";
            device.Mercury3EnergyArchive["2025-12"] = Energy("A700C0D8000000001E00808400000000");
            device.Mercury3EnergyArchive["2026-01"] = Energy("AF00E079000000002000200B00000000");
            device.Mercury3EnergyArchive["2026-01-04"] = Energy("AC00A06C000000001F00E06E00000000");
            device.Mercury3EnergyArchive["2026-01-05"] = Energy("AD0040F3000000001F0000BD00000000");
            device.Mercury3Profile["2026-01-05T11:00"] = "6400000014000000";
            device.Mercury3Profile["2026-01-05T11:30"] = "6E00000016000000";
            device.Mercury3Profile["2026-01-05T12:00"] = "7800000018000000";
            device.Mercury3Profile["2026-01-05T12:30"] = "820000001A000000";
            return device;
        }

        /// <summary>All tariffs as given, tariffs 1-4 empty.</summary>
        private static string[] Energy(string total) =>
            new[] { total }.Concat(Enumerable.Repeat(new string('0', 32), 4)).ToArray();

        private static readonly byte[] UserPassword = { 1, 1, 1, 1, 1, 1 };

        /// <summary>
        /// Runs an archive read through the public task factory with a 60 s timeout. The test fails
        /// if no task is made or if the transaction ends other than Done. The returned object is
        /// the one passed in, now carrying the rows that were read.
        /// </summary>
        private static async Task<ArchiveArgForTask> ReadArchive(SlaveDevice device, ArchiveArgForTask archive)
        {
            var task = DeviceTask.CreateTaskReadingArchives(device, archive);
            Assert.NotNull(task);
            Assert.Equal(TransactionResult.Done, (await task.StartAsync(timeoutMs: 60000)).TrResult);
            return archive;
        }

        [Fact]
        public void OnePhaseMeterReadsItsValues()
        {
            using (var line = new StandInLine(OnePhase()))
            {
                var device = line.Add<MercuryOnePhaseDevice>("12345678");

                // Three separate transactions on one device, issued one after another. Each result
                // carries its own status, and the variables keep their decoded values afterwards.
                var instant = Variable.GetValue(device, device.R_InstantReadings);
                var energy = Variable.GetValue(device, device.R_ContentsTariffBatteriesEnergy);
                var clock = Variable.GetValue(device, device.R_DateTime);

                Assert.Equal(TransactionResult.Done, instant.ResultStatus);
                Assert.Equal(2305, ((SlaveVarUInt16)device.R_InstantReadings[0]).Value);
                Assert.Equal(512, ((SlaveVarUInt16)device.R_InstantReadings[1]).Value);
                Assert.Equal(1175u, ((SlaveVarUInt24)device.R_InstantReadings[2]).Value);
                Assert.Equal(TransactionResult.Done, energy.ResultStatus);
                // The first two energy values match the first two decimal words of the "0x27"
                // answer; the zero words after them are not checked.
                Assert.Equal(123456u, ((SlaveVarUInt32)device.R_ContentsTariffBatteriesEnergy[0]).Value);
                Assert.Equal(78901u, ((SlaveVarUInt32)device.R_ContentsTariffBatteriesEnergy[1]).Value);
                Assert.Equal(Clock, device.R_DateTime.Value);
                // Its format NN-hh-mm-ss-dd-MM-yy: the afternoon hour prints as held.
                Assert.Equal("05.01.2026 16-34-56", device.R_DateTime.GetMathValueToString());
                Assert.Equal(TransactionResult.Done, clock.ResultStatus);
            }
        }

        [Fact]
        public async Task OnePhaseEnergyArchiveForADayRange()
        {
            using (var line = new StandInLine(OnePhase()))
            {
                var device = line.Add<MercuryOnePhaseDevice>("12345678");

                var archive = await ReadArchive(device, new ArchiveArgForTask(VariablePeriodType.Day,
                    new DateTime(2026, 1, 3), new DateTime(2026, 1, 5), device.G_GroupOfArchiveValue, NumberOfArchiveTasks.NUMBER_ARCHIVE_2));

                Assert.Equal(new[] { new DateTime(2026, 1, 5), new DateTime(2026, 1, 4), new DateTime(2026, 1, 3) },
                    archive.ArchiveDataBlock.Select(r => r.DateTime));
                Assert.Equal(new[] { 122000u, 121000u, 120000u }, archive.ArchiveDataBlock.Select(r => ((SlaveVarUInt32)r.Variables[0]).Value));
                Assert.Equal(new[] { 71000u, 70500u, 70000u }, archive.ArchiveDataBlock.Select(r => ((SlaveVarUInt32)r.Variables[1]).Value));
            }
        }

        [Fact]
        public async Task OnePhasePowerArchiveAcrossTwoBlocks()
        {
            using (var line = new StandInLine(OnePhase()))
            {
                var device = line.Add<MercuryOnePhaseDevice>("12345678");

                var archive = await ReadArchive(device, new ArchiveArgForTask(VariablePeriodType.HalfAnHour,
                    new DateTime(2026, 1, 5, 2, 30, 0), new DateTime(2026, 1, 5, 5, 30, 0), device.G_GroupOfArchiveHalfAnHourValue));

                Assert.Equal(Enumerable.Range(0, 7).Select(i => new DateTime(2026, 1, 5, 2, 30, 0).AddMinutes(30 * i)),
                    archive.ArchiveDataBlock.Select(r => r.DateTime));
                // Each row holds one signed 16-bit value; the missing 05:30 slot gives a row with
                // 0 instead of being dropped.
                Assert.Equal(new short[] { 10, 11, 12, 13, 14, 15, 0 }, archive.ArchiveDataBlock.Select(r => ((SlaveVarInt16)r.Variables.Single()).Value));
                // 05:30 holds no power: it reads 0 kW, and a raw 15 reads 0.2 * 15 / 0.5.
                Assert.Equal(new[] { "6", "0" }, archive.ArchiveDataBlock.Skip(5).Select(r => r.Variables.Single().GetMathValueToString()));
            }
        }

        [Fact]
        public void ThreePhaseMeterOpensTheChannelReadsAndClosesIt()
        {
            using (var line = new StandInLine(ThreePhase()))
            {
                var device = line.Add<MercuryThreePhaseDevice>("12345678");

                // The channel is opened first, because every later read in this test depends on
                // it.
                var open = Variable.RunCommand(device, new VariableCommandParam(device.R_OpenReadingChannel, UserPassword));
                var clock = Variable.GetValue(device, device.R_DateTime);
                var energy = Variable.GetValue(device, device.R_SumAllEnergy);
                var version = Variable.GetValue(device, device.R_VersionOS);
                var close = Variable.RunCommand(device, device.R_CloseChannel);
                var afterClose = Variable.GetValue(device, device.R_SumAllEnergy);

                Assert.Equal(TransactionResult.Done, open.ResultStatus);
                Assert.Equal(TransactionResult.Done, clock.ResultStatus);
                Assert.Equal(Clock, device.R_DateTime.Value);
                Assert.Equal(TransactionResult.Done, energy.ResultStatus);
                Assert.Equal(new[] { 12345678, 0, 2345600, 0 }, device.R_SumAllEnergy.Select(v => ((SlaveVarInt32)v).Value));
                Assert.Equal("9.1.2", device.R_VersionOS.GetMathValueToString());
                Assert.Equal(TransactionResult.Done, version.ResultStatus);
                Assert.Equal(TransactionResult.Done, close.ResultStatus);
                Assert.Equal(TransactionResult.WrProtectedError, afterClose.ResultStatus);
            }
        }

        [Fact]
        public async Task ThreePhaseMonthAndDayEnergyArchives()
        {
            using (var line = new StandInLine(ThreePhase()))
            {
                var device = line.Add<MercuryThreePhaseDevice>("12345678");
                // The archive reads below need an open channel; this assertion stops the test
                // early if opening fails.
                Assert.Equal(TransactionResult.Done, Variable.RunCommand(device, new VariableCommandParam(device.R_OpenReadingChannel, UserPassword)).ResultStatus);
                // A separate group with the same variables as G_ArchiveEnergyValue but its own
                // FunctionCodeRead. It is used for the day read, while the month read keeps the
                // device's own group.
                var days = new GroupOfVariables("Энергия за сутки") { FunctionCodeRead = 0x18 };
                foreach (var variable in device.G_ArchiveEnergyValue)
                    days.Add(variable);

                // Two month starts, read with the device's own archive group.
                var monthly = await ReadArchive(device, new ArchiveArgForTask(VariablePeriodType.Monthly,
                    new DateTime(2025, 12, 1), new DateTime(2026, 1, 1), device.G_ArchiveEnergyValue, NumberOfArchiveTasks.NUMBER_ARCHIVE_2));
                var daily = await ReadArchive(device, new ArchiveArgForTask(VariablePeriodType.Day,
                    new DateTime(2026, 1, 4), new DateTime(2026, 1, 5), days, NumberOfArchiveTasks.NUMBER_ARCHIVE_2));

                // As with the one-phase day archive, rows run from the newest period back.
                Assert.Equal(new[] { new DateTime(2026, 1, 1), new DateTime(2025, 12, 1) }, monthly.ArchiveDataBlock.Select(r => r.DateTime));
                Assert.Equal(new[] { 11500000, 11000000 }, monthly.ArchiveDataBlock.Select(r => ((SlaveVarInt32)r.Variables[0]).Value));
                // Every month row carries all 20 variables of the group, not only the first one
                // checked above.
                Assert.All(monthly.ArchiveDataBlock, r => Assert.Equal(20, r.Variables.Count));
                Assert.Equal(new[] { new DateTime(2026, 1, 5), new DateTime(2026, 1, 4) }, daily.ArchiveDataBlock.Select(r => r.DateTime));
                // The day check looks at the third variable of each row, not the first.
                Assert.Equal(new[] { 2080000, 2060000 }, daily.ArchiveDataBlock.Select(r => ((SlaveVarInt32)r.Variables[2]).Value));
            }
        }

        [Fact]
        public async Task ThreePhasePowerProfileStepsBackThroughMemory()
        {
            using (var line = new StandInLine(ThreePhase()))
            {
                var device = line.Add<MercuryThreePhaseDevice>("12345678");
                Assert.Equal(TransactionResult.Done, Variable.RunCommand(device, new VariableCommandParam(device.R_OpenReadingChannel, UserPassword)).ResultStatus);

                var archive = await ReadArchive(device, new ArchiveArgForTask(VariablePeriodType.HalfAnHour,
                    new DateTime(2026, 1, 5, 11, 30, 0), new DateTime(2026, 1, 5, 12, 0, 0), device.G_ArchiveEnergyPowerValue));

                // Two rows, newest first, as in the energy archives.
                Assert.Equal(new[] { new DateTime(2026, 1, 5, 12, 0, 0), new DateTime(2026, 1, 5, 11, 30, 0) }, archive.ArchiveDataBlock.Select(r => r.DateTime));
                Assert.Equal(new short[] { 120, 110 }, archive.ArchiveDataBlock.Select(r => ((SlaveVarInt16)r.Variables[0]).Value));
                Assert.Equal(new short[] { 24, 22 }, archive.ArchiveDataBlock.Select(r => ((SlaveVarInt16)r.Variables[2]).Value));
                // Each profile row reports a 30-minute period.
                Assert.All(archive.ArchiveDataBlock, r => Assert.Equal(30u, r.Period));
            }
        }

        [Fact]
        public void CrcFaultAndWrongLengthAreRefused()
        {
            var noisy = OnePhase();
            noisy.Mercury1BadCrc = true;
            var shortAnswer = OnePhase();
            shortAnswer.Serial = 87654321;
            shortAnswer.Mercury1Reads["0x63"] = "2305 0512 1100";
            using (var line = new StandInLine(noisy, shortAnswer))
            {
                var device = line.Add<MercuryOnePhaseDevice>("12345678");
                var other = line.Add<MercuryOnePhaseDevice>("87654321");

                // A CRC fault surfaces as DataError, while an answer of the wrong length surfaces
                // as ProtocolError, so the two faults stay distinct.
                Assert.Equal(TransactionResult.DataError, Variable.GetValue(device, device.R_InstantReadings).ResultStatus);
                Assert.Equal(TransactionResult.ProtocolError, Variable.GetValue(other, other.R_InstantReadings).ResultStatus);
            }
        }

        [Fact]
        public void RefusedPasswordLeavesTheChannelClosed()
        {
            using (var line = new StandInLine(ThreePhase()))
            {
                var device = line.Add<MercuryThreePhaseDevice>("12345678");

                // The library does not look at the open answer's status: the refusal shows in the read.
                Variable.RunCommand(device, new VariableCommandParam(device.R_OpenReadingChannel, new byte[] { 2, 2, 2, 2, 2, 2 }));
                var energy = Variable.GetValue(device, device.R_SumAllEnergy);

                // The read gets WrProtectedError, the same status a read gets after the channel is
                // closed.
                Assert.Equal(TransactionResult.WrProtectedError, energy.ResultStatus);
            }
        }
    }
}

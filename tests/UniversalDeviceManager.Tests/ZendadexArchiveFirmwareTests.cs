using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DeviceStandIn;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;
using Xunit;

namespace UniversalDeviceManager.Tests
{
    /// <summary>
    /// The Zendadex NEO archive and firmware update, through the library's public calls
    /// against the stand-in.
    /// </summary>
    public class ZendadexArchiveFirmwareTests
    {
        private static readonly DateTime ArchiveStart = new DateTime(2026, 1, 1);

        /// <summary>
        /// An iWAN RS with an hour archive of 48 records for each variable of its archive group,
        /// and a bootloader behind the service password "1234".
        /// </summary>
        private static StandInDevice IWanRS()
        {
            var device = StandInLine.Zendadex();
            // Overrides parameter 64 of the shared table and adds parameters 52 and 54, each given
            // as a hex string of its stored bytes.
            device.Parameters["64"] = "03000000";
            device.Parameters["52"] = "0000";
            device.Parameters["54"] = "0000";
            var hour = new StandInArchive { Start = "2026-01-01T00:00:00" };
            // Each mask gets 48 hourly records, stored as hex of the value's BitConverter bytes.
            // The values are the floats 100 + i, i × 0.5 and 20 + i mod 5, and the index i itself
            // as a uint.
            hour.Records["0x80"] = Enumerable.Range(0, 48).Select(i => Hex(BitConverter.GetBytes(100f + i))).ToList();
            hour.Records["0x100"] = Enumerable.Range(0, 48).Select(i => Hex(BitConverter.GetBytes(i * 0.5f))).ToList();
            hour.Records["0x800"] = Enumerable.Range(0, 48).Select(i => Hex(BitConverter.GetBytes(20f + i % 5))).ToList();
            hour.Records["0x1000"] = Enumerable.Range(0, 48).Select(i => Hex(BitConverter.GetBytes((uint)i))).ToList();
            device.Archives["hour"] = hour;
            return device;
        }

        private static string Hex(byte[] bytes) => Convert.ToHexString(bytes);

        [Fact]
        public async Task HourArchiveOverThreeSlicesGivesTheTableRecords()
        {
            var table = IWanRS();
            using (var line = new StandInLine(table))
            {
                var device = line.Add<IWanRSDevice>("12345678");
                var group = SlaveDeviceUtilites.GetGroupOfVariables(MainGroupsOfVariables.ArchiveValue, device);
                // The range runs from 00:10 to 40:00 after the start. The rows asserted below
                // begin at 00:00, so 41 hourly records, 0 through 40, are expected.
                var archive = new ArchiveArgForTask(VariablePeriodType.Hour, ArchiveStart.AddMinutes(10), ArchiveStart.AddHours(40), group);
                var slices = new List<int>();
                List<ArchiveDataModel> completed = null;
                // Records how many rows each slice reports, and keeps the list handed over on
                // completion.
                archive.IntermediateResultEvent += (sender, e) => slices.Add(e.Archives.Count);
                archive.CompletedEvent += (sender, e) => completed = e.Archives;

                // The range is split before any read. Three slices are expected, and 17 + 16 + 8 =
                // 41 rows arrive through them.
                Assert.Equal(3, archive.ArchiveSplitPeriods().Count);
                var report = await DeviceTask.CreateTaskReadingArchives(device, archive).StartAsync();

                Assert.Equal(TransactionResult.Done, report.TrResult);
                Assert.Equal(new[] { 17, 16, 8 }, slices);
                // The completion event hands over the same list as ArchiveDataBlock, not a copy.
                Assert.Same(archive.ArchiveDataBlock, completed);
                Assert.Equal(41, completed.Count);
                for (int i = 0; i < completed.Count; i++)
                {
                    var row = completed[i];
                    Assert.Equal(ArchiveStart.AddHours(i), row.DateTime);
                    Assert.Equal(4, row.Variables.Count);
                    foreach (var variable in row.Variables)
                    {
                        // Finds the table record by the variable's mask written as "0x" plus
                        // upper-case hex, the same form as the keys above. It then takes the
                        // record at the row's index.
                        var record = Convert.FromHexString(table.Archives["hour"].Records["0x" + variable.Mask.Value.ToString("X")][i]);
                        // Float variables are compared as singles and every other variable as a
                        // 32-bit unsigned value, each decoded from the raw table bytes.
                        object expected = variable is SlaveVarFloat ? BitConverter.ToSingle(record) : BitConverter.ToUInt32(record);
                        object actual = variable is SlaveVarFloat f ? f.Value : ((SlaveVarUInt32)variable).Value;
                        Assert.Equal(expected, actual);
                    }
                }
            }
        }

        [Fact]
        public async Task ArchiveOfATypeTheDeviceLacksIsRefused()
        {
            using (var line = new StandInLine(IWanRS()))
            {
                var device = line.Add<IWanRSDevice>("12345678");
                var group = SlaveDeviceUtilites.GetGroupOfVariables(MainGroupsOfVariables.ArchiveValue, device);
                // The table holds only an hour archive, so a month read ends with
                // ArchTypeMissingError and leaves ArchiveDataBlock empty.
                var archive = new ArchiveArgForTask(VariablePeriodType.Monthly, ArchiveStart, ArchiveStart.AddMonths(2), group);

                var report = await DeviceTask.CreateTaskReadingArchives(device, archive).StartAsync();

                Assert.Equal(TransactionResult.ArchTypeMissingError, report.TrResult);
                Assert.Empty(archive.ArchiveDataBlock);
            }
        }

        /// <summary>
        /// A firmware file as ZendadexUpdatingFirmwareTask reads it: "text"(4) file version(1)
        /// device id(1) firmware version(2 LE) CRC(2 LE), 16-byte blocks, 2 closing bytes.
        /// </summary>
        private static byte[] FirmwareFile(int blocks)
        {
            // Uses 16 bytes per block with a byte pattern that changes along the image, so
            // misplaced blocks show up in the comparison.
            var image = Enumerable.Range(0, blocks * 16).Select(i => (byte)(i * 7 + 3)).ToArray();
            // Ten header bytes: four text bytes, file version 1, device id 3, firmware version
            // 0x010B and CRC 0x1234, the last two low byte first. The later assertions expect this
            // id and CRC.
            var file = new List<byte>(new byte[] { (byte)'Z', (byte)'F', (byte)'W', (byte)'1', 1, 3, 0x0B, 0x01, 0x34, 0x12 });
            file.AddRange(image);
            file.AddRange(new byte[] { 0xAA, 0x55 });
            return file.ToArray();
        }

        [Fact]
        public async Task FirmwareUpdateLeavesTheFileBlocksInTheDevice()
        {
            var table = IWanRS();
            table.BlockWriteMs = 500;
            var file = FirmwareFile(30);
            using (var line = new StandInLine(table))
            {
                var device = line.Add<IWanRSDevice>("12345678");
                // A longer configured wait must not shorten the 5.5 s a block write gets (the
                // stand-in takes 0.5 s to store each block packet).
                device.IOTimings.MaxWaitAnswerMS = 5400;
                var progress = new TaskProgress();
                int max = 0;
                var steps = new List<int>();
                progress.MaxProgressEvent += (sender, e) => max = e.ProgressMax;
                progress.ValueProgressEvent += (sender, e) => steps.Add(e.Progress);

                // The service password matches the table's Password, so the bootloader accepts the
                // update.
                var result = await DeviceTask.UpdateFremwareAsync(device, file, "1234", progress);

                Assert.Equal(TransactionResult.Done, result.ResultStatus);
                // 30 blocks give a progress maximum of 30.
                Assert.Equal(30, max);
                // Progress is reported once per packet of up to 12 blocks: 12, then 24, then the
                // last 6 blocks finish at 30.
                Assert.Equal(new[] { 12, 24, 30 }, steps);
                // The device holds the image bytes after the 10-byte header, without the two
                // closing bytes.
                Assert.Equal(file.Skip(10).Take(30 * 16), table.Firmware);
                Assert.Equal((byte)3, table.FirmwareDeviceId);
                Assert.Equal((ushort)0x1234, table.FirmwareCrc);
            }
        }

        [Fact]
        public async Task ACancelledFirmwareUpdateWritesNoMoreBlocks()
        {
            var table = IWanRS();
            var file = FirmwareFile(30);
            using (var line = new StandInLine(table))
            {
                var device = line.Add<IWanRSDevice>("12345678");
                var cancel = new CancellationTokenSource();
                var progress = new TaskProgress();
                // Cancelled as the first packet of 12 blocks is reported.
                progress.ValueProgressEvent += (sender, e) => cancel.Cancel();

                var result = await DeviceTask.UpdateFremwareAsync(device, file, "1234", progress, cancel.Token);
                // Gives any packet still being stored time to land before the table is inspected.
                await Task.Delay(1000);

                Assert.Equal(TransactionResult.Cancelled, result.ResultStatus);
                // Only the first 12-block packet was stored; the other 18 blocks of the device
                // buffer stay zero. No CRC is recorded, which shows the update never finished.
                Assert.Equal(file.Skip(10).Take(12 * 16).Concat(new byte[18 * 16]), table.Firmware);
                Assert.Null(table.FirmwareCrc);
            }
        }

        [Fact]
        public async Task FirmwareUpdateWithAWrongPasswordIsRefused()
        {
            var table = IWanRS();
            using (var line = new StandInLine(table))
            {
                var device = line.Add<IWanRSDevice>("12345678");

                // "9999" does not match the table's password, so the update ends with
                // InvalidPassword and nothing is written.
                var result = await DeviceTask.UpdateFremwareAsync(device, FirmwareFile(2), "9999");

                Assert.Equal(TransactionResult.InvalidPassword, result.ResultStatus);
                Assert.Null(table.Firmware);
            }
        }
    }
}

/*
 * Tests four meter drivers end to end. Each test fills a StandInDevice table with the raw answers
 * for a protocol, opens a StandInLine over it and attaches a driver with line.Add. It then calls
 * the Variable helpers and checks both the result status and the decoded values. Some tests also
 * read the table back to see what a command changed. The failure tests edit the table mid-test
 * under a lock on line.StandIn.Table. The MBus tests share one table builder, and a group read
 * needs C_DeviceSelect to have run first.
 */
using System;
using System.Linq;
using DeviceStandIn;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Devices.Rigol;
using UniversalDeviceManager.Extensions.Variable;
using UniversalDeviceManager.Variables;
using Xunit;

namespace UniversalDeviceManager.Tests
{
    /// <summary>
    /// The CE2727A meter, the M-Bus heat meter, the weighing scale and the
    /// multimeter, through the library's public calls against the stand-in.
    /// </summary>
    public class MeterJobTests
    {
        [Fact]
        public void Ce2727aValuesAndJournalReadFromTheTable()
        {
            // Each ZipIdentifiers entry holds the raw answer the table gives for that key, and the
            // asserts below fix what those bytes must decode to.
            var table = new StandInDevice { Protocol = "CE2727A", Serial = 12345678 };
            table.ZipIdentifiers["1"] = "050403020126";
            table.ZipIdentifiers["3"] = "0140E20100A0860100A05B00000000000000000000";
            table.ZipIdentifiers["0x0B00"] = "0504030201260059230101260100" + string.Concat(Enumerable.Repeat("00", 42));
            using (var line = new StandInLine(table))
            {
                var meter = line.Add<CE2727A_Device>("12345678");

                // GetValue reads one variable and GetVariables one that holds a list; the status
                // comes from the returned result, and values come from the meter's variables or
                // the returned list.
                var clock = Variable.GetValue(meter, meter.R_DateTime);
                var energy = Variable.GetVariables(meter, meter.R_EnergyForTraffic);
                var journal = Variable.GetVariables(meter, meter.R_PowerOnOffJurnal);

                Assert.Equal(TransactionResult.Done, clock.ResultStatus);
                Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), meter.R_DateTime.Value);
                Assert.Equal(TransactionResult.Done, energy.ResultStatus);
                // Replace turns a comma decimal separator into a point, so the comparison passes
                // under any culture.
                Assert.Equal("123.456", energy.Value[1].GetMathValueToString().Replace(',', '.'));
                Assert.Equal(TransactionResult.Done, journal.ResultStatus);
                // The journal's first two entries are SlaveVarDateTime and are cast to read their
                // time; the third is compared through its text.
                Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), ((SlaveVarDateTime)journal.Value[0]).Value);
                Assert.Equal(new DateTime(2026, 1, 1, 23, 59, 0), ((SlaveVarDateTime)journal.Value[1]).Value);
                Assert.Equal("1", journal.Value[2].GetValueToString());
                // The firmware version is packed in two bytes: 3, 25.
                var info = new byte[meter.R_DeviceInfo.DataSize];
                // The rest of the DataSize-long buffer stays zero, and SetBytes decodes it
                // straight into the variable, with no call through the meter.
                info[0] = 3;
                info[1] = 25;
                Assert.True(meter.R_DeviceInfo.SetBytes(info));
                // Bytes 3 and 25 read back as 3.25: the first byte is the whole part and the
                // second the hundredths.
                Assert.Equal(3.25f, ((SlaveVarExpMan)meter.R_DeviceInfo.First()).Value);
            }
        }

        [Fact]
        public void MeterBusMeterIsSelectedThenReadsAllValuesInOneTelegram()
        {
            using (var line = new StandInLine(MeterBus()))
            {
                var meter = line.Add<MarsSTKYDevice>("12345678");

                // The select has to come first; MeterBusMeterNotSelectedGivesNoAnswer shows the
                // same group read without it gets NoAnswer.
                Assert.Equal(TransactionResult.Done, Variable.RunCommand(meter, meter.C_DeviceSelect).ResultStatus);
                var read = Variable.ReadGroup(meter, meter.GroupOfCurrentVariables);

                Assert.Equal(TransactionResult.Done, read.ResultStatus);
                Assert.Equal(12345, meter.R_EnergyWh.Value);
                Assert.Equal(5678, meter.R_Volume.Value);
                Assert.Equal(125, meter.R_PowerW.Value);
                Assert.Equal(1500, meter.R_VolumeFlow.Value);
                Assert.Equal(6550, meter.R_Temperature.Value);
                Assert.Equal(4325, meter.R_ReturnTemperature.Value);
                // The time point matches the Clock that MeterBus gives the table.
                Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 0), meter.R_DateTimePoint.Value);
            }
        }

        [Fact]
        public void ScaleWeighsInGramsAndKilogramsAndRunsZeroUnitAndCalibrate()
        {
            // ScaleGrams is the weight the table reports; the kilogram variable is expected to be
            // it over 1000, so 1234.5 g gives 1.2345 kg.
            var table = new StandInDevice { Protocol = "AndScale", ScaleGrams = 1234.5 };
            using (var line = new StandInLine(table))
            {
                var scale = line.Add<GP30KDevice>("0");

                var grams = Variable.GetValue(scale, scale.R_GetValueInGramms);
                // Only this read's value is checked, not its status.
                Variable.GetValue(scale, scale.R_GetValueInKilogramm);
                Assert.Equal(TransactionResult.Done, grams.ResultStatus);
                Assert.Equal(1234.5f, scale.R_GetValueInGramms.Value);
                Assert.Equal(1.2345f, scale.R_GetValueInKilogramm.Value);

                // R_ModeCommand switches the unit, which the table shows as "kg"; afterwards
                // R_GetValue reads in kilograms while R_GetValueInGramms still gives grams.
                Assert.Equal(TransactionResult.Done, Variable.RunCommand(scale, scale.R_ModeCommand).ResultStatus);
                Assert.Equal("kg", table.ScaleUnit);
                Variable.GetValue(scale, scale.R_GetValue);
                Variable.GetValue(scale, scale.R_GetValueInGramms);
                Assert.Equal(1.2345f, scale.R_GetValue.Value);
                Assert.Equal(1234.5f, scale.R_GetValueInGramms.Value);

                // After zeroing, the next kilogram read is 0, and the table counts exactly one
                // calibration.
                Assert.Equal(TransactionResult.Done, Variable.RunCommand(scale, scale.R_SetZero).ResultStatus);
                Assert.Equal(TransactionResult.Done, Variable.RunCommand(scale, scale.R_Cal).ResultStatus);
                Variable.GetValue(scale, scale.R_GetValueInKilogramm);
                Assert.Equal(0f, scale.R_GetValueInKilogramm.Value);
                Assert.Equal(1, table.ScaleCalibrations);
            }
        }

        [Fact]
        public void MultimeterMeasuresDcCurrentAndSetsRangeAndNplc()
        {
            var table = new StandInDevice { Protocol = "SCPI", ScpiCurrentDC = -0.0012345 };
            using (var line = new StandInLine(table))
            {
                var dmm = line.Add<DM3068Device>("0");

                var current = Variable.GetValue(dmm, dmm.R_GetCurrentDC);
                // Range and NPLC go as string parameters through VariableCommandParam and reach
                // the table unchanged, as "2" and "10".
                var range = Variable.RunCommand(dmm, new VariableCommandParam(dmm.R_SetMeasurementRange, "2"));
                var nplc = Variable.RunCommand(dmm, new VariableCommandParam(dmm.R_MeasurementTime, "10"));

                Assert.Equal(TransactionResult.Done, current.ResultStatus);
                Assert.Equal(-0.0012345f, dmm.R_GetCurrentDC.Value);
                Assert.Equal(TransactionResult.Done, range.ResultStatus);
                Assert.Equal(TransactionResult.Done, nplc.ResultStatus);
                Assert.Equal("2", table.ScpiRange);
                Assert.Equal("10", table.ScpiNplc);
                // 9.9E+37, the overload reading, is beyond decimal.
                table.ScpiCurrentDC = 9.9e37;
                // A reading the driver can't convert comes back as BadAnswer rather than as a
                // thrown exception.
                Assert.Equal(TransactionResult.BadAnswer, Variable.GetValue(dmm, dmm.R_GetCurrentDC).ResultStatus);
            }
        }

        [Fact]
        public void ScaleOverloadAnswerIsReported()
        {
            using (var line = new StandInLine(new StandInDevice { Protocol = "AndScale", ScaleState = "OL" }))
            {
                var scale = line.Add<HW200KVWPDevice>("0");

                // An overload state gives ValueIsOerload and leaves the variable unloaded.
                Assert.Equal(TransactionResult.ValueIsOerload, Variable.GetValue(scale, scale.R_GetValueInGramms).ResultStatus);
                Assert.False(scale.R_GetValueInGramms.IsLoaded);
            }
        }

        [Fact]
        public void MeterBusTelegramWithAnotherControlOrCiFieldLoadsNothing()
        {
            // The table is kept in a local so that its MBus fields can be changed after the meter
            // is selected.
            var table = MeterBus();
            using (var line = new StandInLine(table))
            {
                var meter = line.Add<MarsSTKYDevice>("12345678");
                Variable.RunCommand(meter, meter.C_DeviceSelect);

                // Table edits are made under a lock on the table, so they don't interleave with
                // any other holder of that lock while the line runs.
                lock (line.StandIn.Table)
                    table.MBusControl = 0x09;
                // With control 0x09 the group read fails as ProtocolError.
                Assert.Equal(TransactionResult.ProtocolError, Variable.ReadGroup(meter, meter.GroupOfCurrentVariables).ResultStatus);
                lock (line.StandIn.Table)
                {
                    // Control goes back to 0x08 and the CI field changes instead; that read's
                    // status isn't checked, only that the energy stays unloaded.
                    table.MBusControl = 0x08;
                    table.MBusCI = 0x78;
                }
                Variable.ReadGroup(meter, meter.GroupOfCurrentVariables);

                Assert.False(meter.R_EnergyWh.IsLoaded);
            }
        }

        [Fact]
        public void MeterBusMeterNotSelectedGivesNoAnswer()
        {
            using (var line = new StandInLine(MeterBus()))
            {
                var meter = line.Add<MarsSTKYDevice>("12345678");

                Assert.Equal(TransactionResult.NoAnswer, Variable.ReadGroup(meter, meter.GroupOfCurrentVariables).ResultStatus);
            }
        }

        /// <summary>
        /// Each call builds a fresh table, so tests share no state; Serial matches the address
        /// given to line.Add.
        /// </summary>
        static StandInDevice MeterBus()
        {
            var device = new StandInDevice { Protocol = "MBus", Serial = 12345678, Clock = "2026-01-02T03:04:00" };
            device.MBusRecords.AddRange(new[] { "0C0445230100", "0C1478560000", "0B2C250100", "0B3B001500", "0B59506500", "0B5D254300" });
            return device;
        }
    }
}

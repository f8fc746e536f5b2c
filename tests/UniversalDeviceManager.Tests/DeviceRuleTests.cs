/*
 * Checks two decoders: FirmwareVersion values, which must order like version numbers, and
 * VIFVariableInfoBlock, which reads an M-Bus value information field from a stream into a mask, a
 * unit, a magnitude and any extension bytes.
 */
using System.IO;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Protocol;
using Xunit;

namespace UniversalDeviceManager.Tests
{
    public class DeviceRuleTests
    {
        [Fact]
        public void FirmwareVersionsCompareAsNumbers()
        {
            // Equal versions satisfy >=, 2.13 stays below 2.14, and 2.2 sorts above 2.14.
            Assert.True(FirmwareVersion.Version(2.14) >= FirmwareVersion.Version(2.1));
            Assert.True(FirmwareVersion.Version(1.59) < FirmwareVersion.Version(2.1));
            Assert.True(FirmwareVersion.Version(2.14) >= FirmwareVersion.Version(2.14));
            Assert.False(FirmwareVersion.Version(2.13) >= FirmwareVersion.Version(2.14));
            Assert.True(FirmwareVersion.Version(2.2) > FirmwareVersion.Version(2.14));
        }

        /// <summary>
        /// Each row gives the input bytes, then the expected mask, unit, magnitude and number of
        /// extension bytes. In 84 80 10 the bytes 84 and 80 have bit 0x80 set, so two more bytes
        /// are read, and the mask keeps only 04, without that bit.
        /// </summary>
        [Theory]
        [InlineData(new byte[] { 0x04 }, 0x04u, UnitsVariableData.EnergyWh, 4, 0)]
        [InlineData(new byte[] { 0x14 }, 0x14u, UnitsVariableData.Volume, 4, 0)]
        [InlineData(new byte[] { 0x3B }, 0x3Bu, UnitsVariableData.VolumeFlow, 3, 0)]
        [InlineData(new byte[] { 0x5D }, 0x5Du, UnitsVariableData.ReturnTemperature, 1, 0)]
        [InlineData(new byte[] { 0x6D }, 0x6Du, UnitsVariableData.TimePoint, (int)TimePointMagnitudes.TimeDate, 0)]
        [InlineData(new byte[] { 0x6C }, 0x6Cu, UnitsVariableData.TimePoint, (int)TimePointMagnitudes.Date, 0)]
        [InlineData(new byte[] { 0x84, 0x80, 0x10 }, 0x04u, UnitsVariableData.EnergyWh, 4, 2)]
        [InlineData(new byte[] { 0x7F }, 0x7Fu, UnitsVariableData.Other, 0, 0)]
        public void VifDecodesUnitMagnitudeAndConsumesItsExtensions(byte[] bytes, uint mask, UnitsVariableData units, int magnitude, int extensions)
        {
            using (var reader = new BinaryReader(new MemoryStream(bytes)))
            {
                var vif = new VIFVariableInfoBlock(reader);
                Assert.Equal(mask, vif.Mask);
                Assert.Equal(units, vif.Units);
                Assert.Equal(magnitude, vif.Magnitude);
                Assert.Equal(extensions, vif.Extensions.Length);
                // The stream position must equal the input length, so the block reads exactly its
                // own bytes, extensions included, and nothing past them.
                Assert.Equal(bytes.Length, reader.BaseStream.Position);
            }
        }
    }
}

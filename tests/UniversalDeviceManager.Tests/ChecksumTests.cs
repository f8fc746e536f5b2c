/*
 * Checks the CRCHash helpers against known values: CRC-16/Modbus and X.25 over the ASCII check
 * string 123456789, the Modbus CRC over a slice and over a whole frame that carries its own CRC,
 * and a byte sum over an M-Bus short frame.
 */
using System.Text;
using UniversalDeviceManager.Protocol;
using Xunit;

namespace UniversalDeviceManager.Tests
{
    public class ChecksumTests
    {
        private static readonly byte[] Check = Encoding.ASCII.GetBytes("123456789");

        [Fact]
        public void Crc16ModbusMatchesItsCheckValueAndVanishesOverAFrameWithItsCrc()
        {
            Assert.Equal(0x4B37, CRCHash.GetCRC16(Check));
            // Offset 1 with length 9 covers only the nine digits, so the AA and BB bytes around
            // them must leave the result unchanged.
            Assert.Equal(0x4B37, CRCHash.GetCRCModbus(new byte[] { 0xAA, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0xBB }, 1, 9));

            // Modbus request 01 03 00 00 00 01 carries CRC 84 0A, low byte first.
            var frame = new byte[] { 0x01, 0x03, 0x00, 0x00, 0x00, 0x01, 0x84, 0x0A };
            Assert.Equal(0, CRCHash.GetCRCModbus(frame, 0, frame.Length));
            Assert.True(CRCHash.CheckCrc16Package(frame));
            // Flipping one bit of the register address must make the frame check fail, and a
            // two-byte input is rejected as well.
            frame[3] ^= 1;
            Assert.False(CRCHash.CheckCrc16Package(frame));
            Assert.False(CRCHash.CheckCrc16Package(new byte[] { 0x01, 0x02 }));
        }

        [Fact]
        public void X25AndMeterBusSumMatchTheirDefinitions()
        {
            Assert.Equal(0x906E, CRCHash.GetCRC_ISO_IEC_3309(Check));
            // M-Bus short frame 10 5B FE CS 16: CS is the byte sum of C and A.
            Assert.Equal(0x59, CRCHash.CheckSumCRC(new byte[] { 0x10, 0x5B, 0xFE, 0x00, 0x16 }, 1, 2));
            Assert.Equal(new byte[] { 0xDD }, CRCHash.GetCRC_KM5(Check));
        }
    }
}

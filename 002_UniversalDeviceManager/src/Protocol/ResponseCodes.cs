/*
 * Single-byte values marking acknowledgement, long and short frame starts, and frame end.
 */
namespace UniversalDeviceManager.Protocol
{
	public enum ResponseCodes : byte
	{
		ACK = 0xE5,
		LONG_FRAME = 0x68,
		SHORT_FRAME_START = 0x10,
		FRAME_END = 0x16
	}
}

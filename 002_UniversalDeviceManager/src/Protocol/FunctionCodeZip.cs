/*
 * Byte function codes for reading, writing, reporting errors and confirming writes.
 */
namespace UniversalDeviceManager.Protocol
{
	public enum FunctionCodeZip : byte
	{
		READ = 0x1,
		WRITE = 0x3,
		EXCHANGE_ERROR = 0xA,
		CONFIRM_WRITE_CMD = 0xB
	}
}

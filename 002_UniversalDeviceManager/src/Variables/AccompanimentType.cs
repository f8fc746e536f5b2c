/*
 * Byte enum: AbsoluteValue is 0, BitMask is 1.
 */
namespace UniversalDeviceManager.Variables
{
	public enum AccompanimentType : byte
	{
		AbsoluteValue,
		BitMask
	}
}

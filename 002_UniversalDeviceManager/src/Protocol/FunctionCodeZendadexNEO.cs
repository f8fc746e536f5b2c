/*
 * Byte function codes for one device protocol, mostly read and write pairs for values, time,
 * per-impulse settings and parameters.
 */
namespace UniversalDeviceManager.Protocol
{
	public enum FunctionCodeZendadexNEO : byte
	{
		CurentValuesRead = 1,
		CurentValuesWrite = 3,
		TimeRead = 4,
		TimeWrite = 5,
		ArchivesRead = 6,
		ValuePerImpRead = 7,
		ValuePerImpWrite = 8,
		ParamRead = 10,
		ParamWrite = 11,
		ReadEeprom = 12,
		ReadJournals = 13,
		EncryptAccess = 14,
		ToRadioModule = 15,
		ArchivesReadByIndex = 16,
		ParamSeqRead = 17,
		ParamSeqWrite = 18,
		CurentValuesReadByNumber = 19,
		CurentValuesWriteByNumber = 20,
		/// <summary>
		/// Address sits at 254, apart from the 1 to 20 range.
		/// </summary>
		Address = 254
	}
}

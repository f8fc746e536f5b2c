/*
 * Declares four settable properties that a device using this protocol provides: three command
 * variables and one byte-block variable.
 */
namespace UniversalDeviceManager.Devices
{
	using Protocol;
	using Variables;

	/// <summary>
	/// Устройства которые поддерживают протокол BelnoVex
	/// </summary>
	public interface IBelnoVexDevice
	{
		SlaveVarCommand C_SelectArchiveNew { get; set; }

		SlaveVarCommand C_SelectArchiveOld { get; set; }

		SlaveVarCommand C_SelectArchiveRow { get; set; }

		SlaveVarBytes R_GetArchiveHeader { get; set; }
	}
}

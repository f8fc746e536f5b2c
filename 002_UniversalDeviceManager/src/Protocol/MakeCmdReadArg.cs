/*
 * Plain value structs that bundle the arguments for building read requests and energy or
 * power-profile packets; they hold only public fields and have no behavior.
 */
namespace UniversalDeviceManager.Protocol
{
	using UniversalDeviceManager.Devices;
	using UniversalDeviceManager.Variables;

	public struct MakeCmdReadArg
	{
		public SlaveDevice Device;

		public ASlaveVariable Variable;

		public byte[] Param;
	}

	public struct MakePacetEnergyArg
	{
		public byte DeviceAddress;

		public byte FunctionCode;

		public VariablePeriodType PeriodType;

		public System.DateTime Time;

		/// <summary>
		/// Zero means the total over all tariffs.
		/// </summary>
		public NumberTariffEnum Tariff;
	}

	public struct MakePacetPowerProfileArg
	{
		public byte DeviceAddress;

		public byte Mask;

		public byte FunctionCode;

		public ushort AddressInMemory;

		/// <summary>
		/// Held in a byte, so at most 255 bytes per request.
		/// </summary>
		public byte CountBytes;
	}

	public struct MakePacetEnergyMonthArg
	{
		public byte DeviceAddress;

		public byte FunctionCode;

		public NumberTariffEnum Tariff;

		/// <summary>
		/// Кол-во месяцев начиная с текущего
		/// </summary>
		public byte BitMask;
	}
}

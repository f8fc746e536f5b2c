/*
 * Tariff numbers: zero for the total, one to four for single tariffs.
 */
namespace UniversalDeviceManager.Protocol
{
	public enum NumberTariffEnum : byte
	{
		TOTAL_TARIFF = 0,

		TARIFF_1 = 1,

		TARIFF_2 = 2,

		TARIFF_3 = 3,

		TARIFF_4 = 4,
	}
}

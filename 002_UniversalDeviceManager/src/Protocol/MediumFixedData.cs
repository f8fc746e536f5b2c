namespace UniversalDeviceManager.Protocol
{
	/// <summary>
	/// table 13 "Codes for variable data length" EN14343:2009, document “OMS-Vol2-Primary_v302_Annex_F.pdf”
	/// </summary>
	public enum MediumFixedData : byte
	{
		/// <summary>
		/// Other
		/// </summary>
		Other = 0x00,

		/// <summary>
		/// Oil
		/// </summary>
		Oil = 0x01,

		/// <summary>
		/// Electricity
		/// </summary>
		Electricity = 0x02,

        /// <summary>
        /// Газ
        /// </summary>
		Gas = 0x03,

		/// <summary>
		/// Heat
		/// </summary>
		Heat = 0x04,

		/// <summary>
		/// Steam
		/// </summary>
		Steam = 0x05,

		/// <summary>
		/// Hot water
		/// </summary>
		HotWater = 0x06,

        /// <summary>
        /// Вода
        /// </summary>
        Water = 0x07,

		/// <summary>
		/// HCA
		/// </summary>
		HCA = 0x08,

		/// <summary>
		/// Reserved
		/// </summary>
		Reserved = 0x09,

		/// <summary>
		/// Gas
		/// </summary>
		Gas2 = 0x0A,

		/// <summary>
		/// Hea2
		/// </summary>
		Hea2 = 0x0B,

		/// <summary>
		/// Hot water2
		/// </summary>
		HotWater2 = 0x0C,

		/// <summary>
		/// Water2
		/// </summary>
		Water2 = 0x0D,

		/// <summary>
		/// HCA2
		/// </summary>
		HCA2 = 0x0E,

		/// <summary>
		/// Reserved2
		/// </summary>
		Reserved2 = 0x0F
	}
}

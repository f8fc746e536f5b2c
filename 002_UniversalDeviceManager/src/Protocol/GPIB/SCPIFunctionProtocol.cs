namespace UniversalDeviceManager.Protocol.GPIB
{
	/// <summary>
	///Коды функций описываемых протоколом SCPI
	/// </summary>
	public enum SCPIFunctionProtocol : uint
	{
        /// <summary>
        /// Общие программируемые функции.
        /// </summary>
        MEASure = 0,
        /// <summary>
        /// Функция для работы с диапазоном функций.
        /// </summary>
        SENSeRangeCMD = 1,
        /// <summary>
        /// Работа с параметрами функций
        /// </summary>
        SENSeCMD = 2

    }

}

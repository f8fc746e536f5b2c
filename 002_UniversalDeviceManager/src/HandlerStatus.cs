namespace UniversalDeviceManager
{
	/// <summary>
	/// Статус обработчика потоков (хандлера)
	/// </summary>
	internal enum HandlerStatus
	{
		/// <summary>
		/// Статус не определен, т.е. объект был только создан
		/// но еще не прошел стадию инициализации
		/// </summary>
		Undetermined,

		/// <summary>
		/// Объект подключен к среде, которая подключается к устройству,
		/// далее необходимо подождать сообщения о своей готовности
		/// </summary>
		Connected,

		/// <summary>
		/// Можно работать
		/// </summary>
		Working,

		/// <summary>
		/// Бывший объект был уничтожен
		/// </summary>
		Destroyed
	}
}

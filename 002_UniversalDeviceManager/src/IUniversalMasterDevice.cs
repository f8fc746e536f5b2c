namespace UniversalDeviceManager
{
	using System;
	using System.Collections.Generic;
	using Devices;
	using IO.Settings;

	/// <summary>
	/// Интерфейс элемента, который требуется обеспечить каждому ведомому устройству,
	/// чтобы взаимодействовать с верхнем уровнем системы
	/// </summary>
	/// Контролирует обмен с мастером
	public interface IUniversalMasterDevice : IDisposable
	{
		/// <summary>
		/// Событие обмена сообщениями
		/// </summary>
		event EventHandler<ExchangeMessageArgs> ExchangeMessageEvent;

		/// <summary>
		/// Добавление ведомого устройства к каналу
		/// </summary>
		/// <param name="newDevice"> устройство может быть любым известным</param>
		/// <returns>
		/// Устройство добавлено - <value>true</value>
		/// </returns>
		bool AddDevice(SlaveDevice newDevice);

		/// <summary>
		/// Удаление устройства из устройства
		/// </summary>
		/// <param name="device">Объект</param>
		/// <returns>
		/// Устройство было найдено и удалено - <value>true</value>
		/// </returns>
		bool RemoveDevice(SlaveDevice device);

		/// <summary>
		/// Удаление устройства по его иденификационному номеру
		/// </summary>
		/// <param name="deviceId">Объект</param>
		/// <returns>
		/// Устройство было найдено и помечено для удаления - <value>true</value>
		/// </returns>
		bool RemoveDevice(Guid deviceId);

		/// <summary>
		/// Событие закрытого канала
		/// </summary>
		/// <param name="channelSettings">
		/// Настройки канального уровня
		/// </param>
		void ClosedChannel(LinkChannelSettingsA channelSettings);

		/// <summary>
		/// Состояние устройства по его идентификационному номеру
		/// </summary>
		/// <param name="deviceId">Идентификатор устройства</param>
		SlaveDeviceState GetDeviceState(Guid deviceId);

		/// <summary>
		/// Устройство по его идентификационному номеру или значение по умолчанию
		/// </summary>
		/// <param name="deviceId">Идентификатор устройства</param>
		SlaveDevice GetSlaveDeviceOrDefault(Guid deviceId);

		/// <summary>
		/// Идентификаторы всех устройств
		/// </summary>
		IEnumerable<Guid> GetAllDeviceIdentifications();

		/// <summary>
		/// Все ведомые устройства
		/// </summary>
		IEnumerable<SlaveDevice> GetSlaveDevices();
	}
}

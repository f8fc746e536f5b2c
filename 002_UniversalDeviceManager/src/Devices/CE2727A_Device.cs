/*
 * Describes the register map of one meter type for a generic master that polls slave devices.
 * LoadMap builds a set of typed slave variables, each with its own request number, read function
 * code and the order of fields in its reply. It labels raw values, sets BCD and scale factors, and
 * finally places two of the variables into the current-value group. The other two overrides supply
 * the protocol and serial-port settings used when none are configured. Multi-byte fields share one
 * little-endian InitOptions instance, so one change there alters the byte order of every such
 * field.
 */
using System;
using System.IO.Ports;

using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.IO.Settings;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.VariableIdentification;

namespace UniversalDeviceManager.Devices
{
	/// <summary>
	/// A serializable slave-device description whose public fields hold the variables created in
	/// LoadMap. They stay null until the SlaveDevice machinery calls LoadMap.
	/// </summary>
	[Serializable]
	public class CE2727A_Device : SlaveDevice
	{
		/// <summary>
		/// Shared by every 16- and 32-bit variable below, so they all decode with the same
		/// LE_12345678 byte order. Single-byte variables are built without it because byte order
		/// cannot affect one byte.
		/// </summary>
		public readonly VariableInitOptions InitOptions = VariableInitOptions.Create(ByteOrderType.LE_12345678);
		public SlaveVarArray R_DeviceInfo;
		public SlaveVarDateTime R_DateTime;
		public SlaveVarUInt32 ActivePowerValue;
		public SlaveVarArray R_DisplayTable;
		public SlaveVarByte R_InterfaceTimeouts;
		public SlaveVarArray R_EnergyForTraffic;
		public SlaveVarArray R_StatusControlRelay;
		public SlaveVarArray R_PowerOnOffJurnal;
		public SlaveVarArray R_TimeDateChangeJurnal;
		public SlaveVarArray R_TimeCorrectionJurnal;
		public SlaveVarArray R_TariffScheduleChangeJurnal;
		public SlaveVarArray R_WriteCommandJurnal;
		public SlaveVarArray R_TerminalBlockMagazine;
		public SlaveVarArray R_TamperJurnal;
		public SlaveVarArray R_OverPowerJurnal;
		public SlaveVarArray R_OnOffLoadRelayJurnal;
		public SlaveVarArray R_VoltageDipJurnal;
		public SlaveVarArray R_SurgeJurnal;
		public SlaveVarArray R_FrequencyDeviationJurnal;
		public SlaveVarArray R_VoltageDeviationJurnal;
		public SlaveVarArray R_PeakVoltageJurnal;
		public SlaveVarArray R_ActiveTotalPowerExcessJurnal;
		public SlaveVarArray R_ControlRelayOperationModes;
		/// <summary>
		/// Builds every variable and assigns it to its field. For each top-level variable the first
		/// constructor argument is its request number, and FunctionCodeRead is set to 1. Inside
		/// each SlaveVarArray the sequence of Add calls fixes the field layout, so inserting,
		/// removing or reordering an entry (reserves included) shifts every later field. It ends by
		/// registering a group, so the fields must be assigned before that final call.
		/// </summary>
		protected override void LoadMap()
		{
			// Request 0 returns a composite record. Its children follow the reply layout: firmware
			// version, three BCD error codes, status/diagnostic word, factory number, network
			// number, installation address, module and parameterization versions, then status.
			this.R_DeviceInfo = new SlaveVarArray(0u, "Чтение информации о счетчике: заводской номер, сетевой номер, версии ПО, коды ошибок и диагностических кодов, адрес установки счетчика на объекте, версия параметризации");
			this.R_DeviceInfo.FunctionCodeRead = 1u;
			// Firmware version is read through SlaveVarExpMan with the shared byte order; the
			// label says the value is BCD, but IsBCD is not set on this entry.
			this.R_DeviceInfo.Add(new SlaveVarExpMan(this.InitOptions, "Версия резидентного ПО (BCD формат)") {
				NameKey = VariableName.FIRMWARE_VERSION
			});
			// Each error code is a 16-bit value with IsBCD true, so its digits are taken as packed
			// decimal rather than plain binary.
			this.R_DeviceInfo.Add(new SlaveVarUInt16(this.InitOptions, "Код ошибки 1") {
				NameKey = VariableName.ERROR_CODE_1,
				IsBCD = true
			});
			this.R_DeviceInfo.Add(new SlaveVarUInt16(this.InitOptions, "Код ошибки 2") {
				NameKey = VariableName.ERROR_CODE_2,
				IsBCD = true
			});
			this.R_DeviceInfo.Add(new SlaveVarUInt16(this.InitOptions, "Код ошибки 3") {
				NameKey = VariableName.ERROR_CODE_3,
				IsBCD = true
			});
			this.R_DeviceInfo.Add(new SlaveVarInt32(this.InitOptions, "Коды состояния и диагностические коды") {
				NameKey = VariableName.STATUS_AND_DIAGNOSTIC_CODES
			});
			// The factory number has no NameKey, unlike its neighbours, so it is not tied to any
			// shared VariableName identifier.
			this.R_DeviceInfo.Add(new SlaveVarInt32(this.InitOptions, "Заводской номер счетчика"));
			// The network number is tagged DEVICE_ADDRESS, linking this reply field to the shared
			// device-address identifier.
			this.R_DeviceInfo.Add(new SlaveVarInt32(this.InitOptions, "Сетевой номер счетчика") {
				NameKey = VariableName.DEVICE_ADDRESS
			});
			// The installation address is held as a reserve of size 16, so it occupies space in
			// the layout without being decoded as a value.
			this.R_DeviceInfo.Add(new SlaveVarReserve(16u, "Адрес места установки на объекте"));
			// Both version bytes are BCD single bytes and need no InitOptions.
			this.R_DeviceInfo.Add(new SlaveVarByte("Версия модуля электронного") {
				IsBCD = true
			});
			this.R_DeviceInfo.Add(new SlaveVarByte("Версия параметризации") {
				IsBCD = true
			});
			// A trailing reserve of size 2 labelled status; it keeps the record length aligned
			// with the reply rather than exposing a value.
			this.R_DeviceInfo.Add(new SlaveVarReserve(2u, "Статус"));
			// Request 1 is a standalone date/time in six BCD fields, seconds first and two-digit
			// year last, per the "ss-mm-hh-dd-MM-yy" pattern.
			this.R_DateTime = new SlaveVarDateTime(1u, "Дата и время", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null);
			this.R_DateTime.NameKey = VariableName.DATE_TIME;
			this.R_DateTime.FunctionCodeRead = 1u;
			this.R_DateTime.IsBCD = true;
			// Request 2 is a single unsigned 32-bit reading in watts, tagged ACTIVE_POWER.
			this.ActivePowerValue = new SlaveVarUInt32(2u, this.InitOptions, "Значения активной мощности", "Вт");
			this.ActivePowerValue.NameKey = VariableName.ACTIVE_POWER;
			this.ActivePowerValue.FunctionCodeRead = 1u;
			// Request 19 describes the load-relay mode: a 32-bit power threshold in watts followed
			// by four single-byte settings for averaging time, measurement mode, auto-reconnect
			// delay and daily reconnect count.
			this.R_ControlRelayOperationModes = new SlaveVarArray(19u, "Режим функционирования реле управления нагрузкой");
			this.R_ControlRelayOperationModes.FunctionCodeRead = 1u;
			this.R_ControlRelayOperationModes.Add(new SlaveVarUInt32(this.InitOptions, "Порог активной мощности", "Вт"));
			this.R_ControlRelayOperationModes.Add(new SlaveVarByte("Время усреднения измерения мощности в минутах", "мин."));
			this.R_ControlRelayOperationModes.Add(new SlaveVarByte("Режим измерения мощности"));
			this.R_ControlRelayOperationModes.Add(new SlaveVarByte("Задержка перед автоматическим включением реле", "мин."));
			this.R_ControlRelayOperationModes.Add(new SlaveVarByte("Количество автоматических включений реле в сутках"));
			// Request 3 returns the current tariff byte followed by five 32-bit cumulative energy
			// totals, overall then tariffs 1 through 4.
			this.R_EnergyForTraffic = new SlaveVarArray(3u, "Текущие накопление энергии нарастающим итогом по тарифам");
			this.R_EnergyForTraffic.FunctionCodeRead = 1u;
			// The tariff byte gets an AbsoluteValue accompaniment that maps raw values 0 to 3 onto
			// the labels for tariffs 1 to 4. A raw 2 is thus shown as the third tariff's label,
			// and a value outside 0–3 has no label here.
			SlaveVarByte slaveVarByte = new SlaveVarByte("Номер текущего тарифа");
			VariableAccompaniment accompaniment = slaveVarByte.GetAccompaniment();
			accompaniment.AccompanimentType = AccompanimentType.AbsoluteValue;
			accompaniment.AddAccompaniment(0, "Тариф 1");
			accompaniment.AddAccompaniment(1, "Тариф 2");
			accompaniment.AddAccompaniment(2, "Тариф 3");
			accompaniment.AddAccompaniment(3, "Тариф 4");
			this.R_EnergyForTraffic.Add(slaveVarByte);
			// With MathDiv and coefficient 1000 the raw count is divided by 1000 for display in
			// kilowatt-hours. A raw 123456 becomes 123.456 kWh. The four per-tariff entries below
			// use the same scaling, so changing it in one place alone would make the totals
			// inconsistent.
			this.R_EnergyForTraffic.Add(new SlaveVarUInt32(this.InitOptions, "Энергия нарастающим итогом (суммарный тариф)", "кВт*ч") {
				NameKey = VariableName.ACTIVE_DIRECT_ENERGY_ALL_TARIFFS,
				UnitKey = VariableUnit.KILOWATT_HOUR,
				MathСoefficient = 1000.0,
				MathActionWithVariable = VariableMathAction.MathDiv
			});
			this.R_EnergyForTraffic.Add(new SlaveVarUInt32(this.InitOptions, "Энергия нарастающим итогом по 1-му тарифу", "кВт*ч") {
				NameKey = VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_1,
				UnitKey = VariableUnit.KILOWATT_HOUR,
				MathСoefficient = 1000.0,
				MathActionWithVariable = VariableMathAction.MathDiv
			});
			this.R_EnergyForTraffic.Add(new SlaveVarUInt32(this.InitOptions, "Энергия нарастающим итогом по 2-му тарифу", "кВт*ч") {
				NameKey = VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_2,
				UnitKey = VariableUnit.KILOWATT_HOUR,
				MathСoefficient = 1000.0,
				MathActionWithVariable = VariableMathAction.MathDiv
			});
			this.R_EnergyForTraffic.Add(new SlaveVarUInt32(this.InitOptions, "Энергия нарастающим итогом по 3-му тарифу", "кВт*ч") {
				NameKey = VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_3,
				UnitKey = VariableUnit.KILOWATT_HOUR,
				MathСoefficient = 1000.0,
				MathActionWithVariable = VariableMathAction.MathDiv
			});
			this.R_EnergyForTraffic.Add(new SlaveVarUInt32(this.InitOptions, "Энергия нарастающим итогом по 4-му тарифу", "кВт*ч") {
				NameKey = VariableName.ACTIVE_DIRECT_ENERGY_TARIFF_4,
				UnitKey = VariableUnit.KILOWATT_HOUR,
				MathСoefficient = 1000.0,
				MathActionWithVariable = VariableMathAction.MathDiv
			});
			// Request 6 is the display table, built as 31 pairs of single-byte entries, 62
			// children in all.
			this.R_DisplayTable = new SlaveVarArray(6u, "Таблица индикации");
			this.R_DisplayTable.FunctionCodeRead = 1u;
			// Each pass creates a fresh page-code byte with its own accompaniment, numbered i + 1,
			// so pages run 1 to 31.
			for (int i = 0; i < 31; i++)
			{
				SlaveVarByte slaveVarByte2 = new SlaveVarByte(string.Format("Код страницы №: {0} индикации", i + 1), "сек.");
				VariableAccompaniment accompaniment2 = slaveVarByte2.GetAccompaniment();
				accompaniment2.AccompanimentType = AccompanimentType.AbsoluteValue;
				// Codes 1 to 39 name what a display page shows, and code 40 is labelled as the end
				// of the table.
				accompaniment2.AddAccompaniment(1, "Энергия нарастающим итогом.");
				accompaniment2.AddAccompaniment(2, "Энергия нарастающим итогом по первому тарифу.");
				accompaniment2.AddAccompaniment(3, "Энергия нарастающим итогом по второму тарифу.");
				accompaniment2.AddAccompaniment(4, "Энергия нарастающим итогом по третьему тарифу.");
				accompaniment2.AddAccompaniment(5, "Энергия нарастающим итогом по четвертому тарифу.");
				accompaniment2.AddAccompaniment(6, "Активная суммарная мощность.");
				accompaniment2.AddAccompaniment(7, "Часы.");
				accompaniment2.AddAccompaniment(8, "Дата.");
				accompaniment2.AddAccompaniment(9, "Часы с секундами.");
				accompaniment2.AddAccompaniment(10, "Версия параметризации.");
				accompaniment2.AddAccompaniment(11, "Энергия нарастающим итогом за предыдущий месяц.");
				accompaniment2.AddAccompaniment(12, "Энергия нарастающим итогом по 1-му тарифу за предыдущий месяц.");
				accompaniment2.AddAccompaniment(13, "Энергия нарастающим итогом по 2-му тарифу за предыдущий месяц.");
				accompaniment2.AddAccompaniment(14, "Энергия нарастающим итогом по 3-му тарифу за предыдущий месяц.");
				accompaniment2.AddAccompaniment(15, "Энергия нарастающим итогом по 4-му тарифу за предыдущий месяц.");
				accompaniment2.AddAccompaniment(16, "Дата предыдущего месяца.");
				accompaniment2.AddAccompaniment(17, "Активная мощность по фазе A.");
				accompaniment2.AddAccompaniment(18, "Активная мощность по фазе B.");
				accompaniment2.AddAccompaniment(19, "Активная мощность по фазе C.");
				accompaniment2.AddAccompaniment(20, "Версия ПО.");
				accompaniment2.AddAccompaniment(21, "Реактивная мощность по фазе A.");
				accompaniment2.AddAccompaniment(22, "Реактивная мощность по фазе B.");
				accompaniment2.AddAccompaniment(23, "Реактивная мощность по фазе C.");
				accompaniment2.AddAccompaniment(24, "Реактивная суммарная мощность.");
				accompaniment2.AddAccompaniment(25, "Полная мощность по фазе A.");
				accompaniment2.AddAccompaniment(26, "Полная мощность по фазе B.");
				accompaniment2.AddAccompaniment(27, "Полная мощность по фазе C.");
				accompaniment2.AddAccompaniment(28, "Полная суммарная мощность.");
				accompaniment2.AddAccompaniment(29, "Фактор мощности по фазе A.");
				accompaniment2.AddAccompaniment(30, "Фактор мощности по фазе B.");
				accompaniment2.AddAccompaniment(31, "Фактор мощности по фазе C.");
				accompaniment2.AddAccompaniment(32, "Фактор мощности суммарный.");
				accompaniment2.AddAccompaniment(33, "Частота сети.");
				accompaniment2.AddAccompaniment(34, "Напряжение в фазе A.");
				accompaniment2.AddAccompaniment(35, "Напряжение в фазе B.");
				accompaniment2.AddAccompaniment(36, "Напряжение в фазе C.");
				accompaniment2.AddAccompaniment(37, "Ток в фазе A.");
				accompaniment2.AddAccompaniment(38, "Ток в фазе B.");
				accompaniment2.AddAccompaniment(39, "Ток в фазе C.");
				accompaniment2.AddAccompaniment(40, "Конец таблицы.");
				this.R_DisplayTable.Add(slaveVarByte2);
				// The second byte of every pair uses the same fixed label, so only the page-code
				// entry carries the pair's number.
				this.R_DisplayTable.Add(new SlaveVarByte("Время отображения первой страницы индикации", "сек."));
			}
			// Request 7 is a single byte labelled as the interface timeout in milliseconds; as one
			// byte it can hold only 0 to 255.
			this.R_InterfaceTimeouts = new SlaveVarByte(7u, "Таймаут интерфейса", "мс.");
			this.R_InterfaceTimeouts.FunctionCodeRead = 1u;
			// Request 20 gives the load-relay state: a reserve, a six-field BCD timestamp of the
			// last change, a SlaveVarBool for the state/source code, then a reserve of size 6.
			// Here FunctionCodeRead is set after the children are added instead of right after
			// construction.
			this.R_StatusControlRelay = new SlaveVarArray(20u, "Чтение состояния реле управления нагрузкой");
			this.R_StatusControlRelay.Add(new SlaveVarReserve(1u, "Резерв"));
			this.R_StatusControlRelay.Add(new SlaveVarDateTime("Дата и время последнего изменения состояния", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
			{
				IsBCD = true
			});
			this.R_StatusControlRelay.Add(new SlaveVarBool("Код состояния и источника последнего изменения состояния реле"));
			this.R_StatusControlRelay.Add(new SlaveVarReserve(6u, "Резерв"));
			this.R_StatusControlRelay.FunctionCodeRead = 1u;
			// The journals use requests 2816 to 2829 and 2849, each built with an empty initial
			// child array that its loop then fills. Each loop runs four times, so every journal
			// holds four records of the same layout.
			this.R_PowerOnOffJurnal = new SlaveVarArray(2816u, "Журнал включения/выключения питания", null, new ASlaveVariable[0]);
			this.R_PowerOnOffJurnal.FunctionCodeRead = 1u;
			// Each power record is: power-on time, power-off time, a numbered event-code byte, and
			// a reserve of size 1.
			for (int i = 0; i < 4; i++)
			{
				this.R_PowerOnOffJurnal.Add(new SlaveVarDateTime("Время включения", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_PowerOnOffJurnal.Add(new SlaveVarDateTime("Время выключения", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_PowerOnOffJurnal.Add(new SlaveVarByte(string.Format("Код включения (Событие №: {0})", i + 1), null));
				this.R_PowerOnOffJurnal.Add(new SlaveVarReserve(1u, "Резерв"));
			}
			// Each record holds the time before and after the change, then the interface code of
			// the command that made it, with no reserve.
			this.R_TimeDateChangeJurnal = new SlaveVarArray(2817u, "Журнал изменения времени/даты", null, new ASlaveVariable[0]);
			this.R_TimeDateChangeJurnal.FunctionCodeRead = 1u;
			for (int i = 0; i < 4; i++)
			{
				this.R_TimeDateChangeJurnal.Add(new SlaveVarDateTime("Время до события", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_TimeDateChangeJurnal.Add(new SlaveVarDateTime("Время после события", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_TimeDateChangeJurnal.Add(new SlaveVarByte("Код интерфейса, по которому выполнялась команда"));
			}
			// Each record holds the event time, the interface code and a correction-value byte;
			// the correction is read as a plain byte with no sign or scaling.
			this.R_TimeCorrectionJurnal = new SlaveVarArray(2818u, "Журнал коррекции времени", null, new ASlaveVariable[0]);
			this.R_TimeCorrectionJurnal.FunctionCodeRead = 1u;
			for (int i = 0; i < 4; i++)
			{
				this.R_TimeCorrectionJurnal.Add(new SlaveVarDateTime("Время события", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_TimeCorrectionJurnal.Add(new SlaveVarByte("Код интерфейса, по которому выполнялась команда"));
				this.R_TimeCorrectionJurnal.Add(new SlaveVarByte("Значение коррекции"));
			}
			// Tariff-schedule records use a shorter timestamp than the other journals.
			this.R_TariffScheduleChangeJurnal = new SlaveVarArray(2819u, "Журнал изменения тарифного расписания", null, new ASlaveVariable[0]);
			this.R_TariffScheduleChangeJurnal.FunctionCodeRead = 1u;
			for (int i = 0; i < 4; i++)
			{
				// The pattern "hh-dd-MM-yy" has four fields with no minutes or seconds, so each
				// record is one shorter timestamp plus an interface-code byte.
				this.R_TariffScheduleChangeJurnal.Add(new SlaveVarDateTime("Время события", "hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_TariffScheduleChangeJurnal.Add(new SlaveVarByte("Код интерфейса, по которому выполнялась команда"));
			}
			this.R_WriteCommandJurnal = new SlaveVarArray(2820u, "Журнал команд записи", null, new ASlaveVariable[0]);
			this.R_WriteCommandJurnal.FunctionCodeRead = 1u;
			for (int i = 0; i < 4; i++)
			{
				this.R_WriteCommandJurnal.Add(new SlaveVarDateTime("Время события", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_WriteCommandJurnal.Add(new SlaveVarByte("Код интерфейса, по которому выполнялась команда"));
				this.R_WriteCommandJurnal.Add(new SlaveVarByte("Код команды"));
			}
			// Tamper and terminal-block records are timestamps only, in the five-field
			// "mm-hh-dd-MM-yy" form with no seconds, numbered 1 to 4 in their labels.
			this.R_TamperJurnal = new SlaveVarArray(2821u, "Журнал вскрытия корпуса", null, new ASlaveVariable[0]);
			this.R_TamperJurnal.FunctionCodeRead = 1u;
			for (int i = 0; i < 4; i++)
			{
				this.R_TamperJurnal.Add(new SlaveVarDateTime(string.Format("Время события (Событие №: {0})", i + 1), "mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
			}
			// Same layout as the tamper journal but under request 2822.
			this.R_TerminalBlockMagazine = new SlaveVarArray(2822u, "Журнал клеммной колодки", null, new ASlaveVariable[0]);
			this.R_TerminalBlockMagazine.FunctionCodeRead = 1u;
			for (int i = 0; i < 4; i++)
			{
				this.R_TerminalBlockMagazine.Add(new SlaveVarDateTime(string.Format("Время события (Событие №: {0})", i + 1), "mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
			}
			// Each record is framed by reserves of size 1, with the start and end times of the
			// threshold violation between them.
			this.R_OverPowerJurnal = new SlaveVarArray(2823u, "Журнал превышения мощности", null, new ASlaveVariable[0]);
			this.R_OverPowerJurnal.FunctionCodeRead = 1u;
			for (int i = 0; i < 4; i++)
			{
				this.R_OverPowerJurnal.Add(new SlaveVarReserve(1u, "Резерв"));
				this.R_OverPowerJurnal.Add(new SlaveVarDateTime("Время превышения порога мощности", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_OverPowerJurnal.Add(new SlaveVarDateTime("Время возврата мощности к допустимому значению", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_OverPowerJurnal.Add(new SlaveVarReserve(1u, "Резерв"));
			}
			// Each record is a reserve, the event time, a SlaveVarBool state byte, and a reserve
			// of size 6, matching the layout of request 20.
			this.R_OnOffLoadRelayJurnal = new SlaveVarArray(2824u, "Журнал включения/выключения реле нагрузки", null, new ASlaveVariable[0]);
			this.R_OnOffLoadRelayJurnal.FunctionCodeRead = 1u;
			for (int i = 0; i < 4; i++)
			{
				this.R_OnOffLoadRelayJurnal.Add(new SlaveVarReserve(1u, "Резерв"));
				this.R_OnOffLoadRelayJurnal.Add(new SlaveVarDateTime("Время события", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_OnOffLoadRelayJurnal.Add(new SlaveVarBool("Байт состояния"));
				this.R_OnOffLoadRelayJurnal.Add(new SlaveVarReserve(6u, "Резерв"));
			}
			// Each dip record is: reserve, start and end times, a phase-number byte, minimum
			// voltage in volts, maximum dip in percent, and a reserve of size 2. Both 16-bit
			// values use the shared byte order.
			this.R_VoltageDipJurnal = new SlaveVarArray(2825u, "Журнал провала напряжения", null, new ASlaveVariable[0]);
			this.R_VoltageDipJurnal.FunctionCodeRead = 1u;
			for (int i = 0; i < 4; i++)
			{
				this.R_VoltageDipJurnal.Add(new SlaveVarReserve(1u, "Резерв"));
				this.R_VoltageDipJurnal.Add(new SlaveVarDateTime("Время начала провала", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_VoltageDipJurnal.Add(new SlaveVarDateTime("Время окончания провала", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_VoltageDipJurnal.Add(new SlaveVarByte("Номера фаз в которых были провалы"));
				this.R_VoltageDipJurnal.Add(new SlaveVarUInt16(this.InitOptions, "Минимальное напряжение, зафиксированное во время провала", "В"));
				this.R_VoltageDipJurnal.Add(new SlaveVarUInt16(this.InitOptions, "Максимальное значение провала напряжение", "%"));
				this.R_VoltageDipJurnal.Add(new SlaveVarReserve(2u, "Резерв"));
			}
			// Each surge record matches the dip layout field for field: the same timestamps, phase
			// byte, two 16-bit values and trailing reserve.
			this.R_SurgeJurnal = new SlaveVarArray(2826u, "Журнал перенапряжения", null, new ASlaveVariable[0]);
			this.R_SurgeJurnal.FunctionCodeRead = 1u;
			for (int i = 0; i < 4; i++)
			{
				this.R_SurgeJurnal.Add(new SlaveVarReserve(1u, "Резерв"));
				this.R_SurgeJurnal.Add(new SlaveVarDateTime("Время начала провала", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_SurgeJurnal.Add(new SlaveVarDateTime("Время окончания провала", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_SurgeJurnal.Add(new SlaveVarByte("Номера фаз в которых были провалы"));
				this.R_SurgeJurnal.Add(new SlaveVarUInt16(this.InitOptions, "Максимальное напряжение, зафиксированное во время перенапряжения", "В"));
				this.R_SurgeJurnal.Add(new SlaveVarUInt16(this.InitOptions, "Максимальное значение перенапряжения", "%"));
				this.R_SurgeJurnal.Add(new SlaveVarReserve(2u, "Резерв"));
			}
			// Frequency records put a reserve of size 1 where the voltage journals have a phase
			// byte, since no phase is recorded here.
			this.R_FrequencyDeviationJurnal = new SlaveVarArray(2827u, "Журнал отклонения частоты", null, new ASlaveVariable[0]);
			this.R_FrequencyDeviationJurnal.FunctionCodeRead = 1u;
			for (int i = 0; i < 4; i++)
			{
				this.R_FrequencyDeviationJurnal.Add(new SlaveVarReserve(1u, "Резерв"));
				this.R_FrequencyDeviationJurnal.Add(new SlaveVarDateTime("Время начала отклонения", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_FrequencyDeviationJurnal.Add(new SlaveVarDateTime("Время окончания отклонения", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_FrequencyDeviationJurnal.Add(new SlaveVarReserve(1u, "Резерв"));
				this.R_FrequencyDeviationJurnal.Add(new SlaveVarUInt16(this.InitOptions, "Максимальное (минимальное) значение частоты", "Гц"));
				this.R_FrequencyDeviationJurnal.Add(new SlaveVarUInt16(this.InitOptions, "Максимальное значение отклонения", "%"));
				this.R_FrequencyDeviationJurnal.Add(new SlaveVarReserve(2u, "Резерв"));
			}
			// This layout matches the dip journal. Its 16-bit voltage extreme is created without a
			// unit argument, unlike the other voltage fields.
			this.R_VoltageDeviationJurnal = new SlaveVarArray(2828u, "Журнал отклонения напряжения", null, new ASlaveVariable[0]);
			this.R_VoltageDeviationJurnal.FunctionCodeRead = 1u;
			for (int i = 0; i < 4; i++)
			{
				this.R_VoltageDeviationJurnal.Add(new SlaveVarReserve(1u, "Резерв"));
				this.R_VoltageDeviationJurnal.Add(new SlaveVarDateTime("Время начала отклонения", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_VoltageDeviationJurnal.Add(new SlaveVarDateTime("Время окончания отклонения", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_VoltageDeviationJurnal.Add(new SlaveVarByte("Номера фаз в которых были зафиксированы отклонения"));
				this.R_VoltageDeviationJurnal.Add(new SlaveVarUInt16(this.InitOptions, "Максимальное (минимальное) значение напряжения, зафиксированное во время отклонения"));
				this.R_VoltageDeviationJurnal.Add(new SlaveVarUInt16(this.InitOptions, "Максимальное значение отклонения", "%"));
				this.R_VoltageDeviationJurnal.Add(new SlaveVarReserve(2u, "Резерв"));
			}
			// Peak-voltage records follow the dip layout, with the phase byte naming where the
			// minimum was seen.
			this.R_PeakVoltageJurnal = new SlaveVarArray(2829u, "Журнал пиковых напряжений", null, new ASlaveVariable[0]);
			this.R_PeakVoltageJurnal.FunctionCodeRead = 1u;
			for (int i = 0; i < 4; i++)
			{
				this.R_PeakVoltageJurnal.Add(new SlaveVarReserve(1u, "Резерв"));
				this.R_PeakVoltageJurnal.Add(new SlaveVarDateTime("Время начала отклонения", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_PeakVoltageJurnal.Add(new SlaveVarDateTime("Время окончания отклонения", "ss-mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_PeakVoltageJurnal.Add(new SlaveVarByte("Номер фазы в которой был зафиксирован минимум"));
				this.R_PeakVoltageJurnal.Add(new SlaveVarUInt16(this.InitOptions, "Минимальное зафиксированное значение напряжения", "В"));
				this.R_PeakVoltageJurnal.Add(new SlaveVarUInt16(this.InitOptions, "Максимальное значение провала напряжение", "%"));
				this.R_PeakVoltageJurnal.Add(new SlaveVarReserve(2u, "Резерв"));
			}
			// Request 2849 breaks the 2816–2829 run. Each record is two five-field timestamps, a
			// 16-bit peak power in watts, and a reserve of size 1.
			this.R_ActiveTotalPowerExcessJurnal = new SlaveVarArray(2849u, "Журнал превышения активной суммарной мощности", null, new ASlaveVariable[0]);
			this.R_ActiveTotalPowerExcessJurnal.FunctionCodeRead = 1u;
			for (int i = 0; i < 4; i++)
			{
				// Both timestamps in a record carry the same label, so only their position tells
				// the first from the second.
				this.R_ActiveTotalPowerExcessJurnal.Add(new SlaveVarDateTime("Время превышения порога мощности", "mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_ActiveTotalPowerExcessJurnal.Add(new SlaveVarDateTime("Время превышения порога мощности", "mm-hh-dd-MM-yy", SlaveVarDateTime.ValueTypes.Enable, null)
				{
					IsBCD = true
				});
				this.R_ActiveTotalPowerExcessJurnal.Add(new SlaveVarUInt16(this.InitOptions, "Максимальная за время события активная суммарная мощность", "Вт."));
				this.R_ActiveTotalPowerExcessJurnal.Add(new SlaveVarReserve(1u, "Резерв"));
			}
			// Only the device-info record and the energy totals go into the CurrentValue group.
			// The other fields are built but not grouped here, so adding a variable to that group
			// means listing it in this initializer.
			SlaveDeviceUtilites.AddGroupOfVariable(new GroupOfVariables(MainGroupsOfVariables.CurrentValue) { this.R_DeviceInfo, this.R_EnergyForTraffic }, this);
		}
		/// <summary>
		/// Used when no protocol is configured for the device; a new ZipProtocol instance is
		/// returned on each call.
		/// </summary>
		public override AProtocol GetDefaultProtocol()
		{
			return new ZipProtocol();
		}
		/// <summary>
		/// Default serial link: 9600, even parity, one stop bit, and 8 as the last argument, used
		/// when no channel settings are configured.
		/// </summary>
		public override LinkChannelSettingsA GetDefaultChannelSettings()
		{
			return new LinkChannelSettingsSerialPort(9600, Parity.Even, StopBits.One, 8);
		}
	}
}

/*
 * Binds NB-IoT settings edited in the view to device variables, and writes each one on demand
 * through its own ReactiveCommand. InVisibility has to run first: it accepts only an
 * IWanNBIotDevice and copies that device's variable descriptors into private fields. Every write
 * action reads those fields both as the write target and for the parameter name in log messages.
 * Each command's can-execute stream combines the edited value with the shared PasswordIot of the
 * app assistant. Most actions check the input locally, call SetPassword to unlock the device, then
 * write the value and report success or the transaction status through the assistant's log.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DeviceViewer.Expansion;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using UniversalDeviceManager;
using UniversalDeviceManager.Variables;
using UniversalDeviceManager.Devices;

namespace DeviceViewer.Controls.NbIot
{
    /// <summary>
    /// View-Model для конфигуратора NB-IOT
    /// </summary>
    public class NbIotControlVM : ReactiveObject, IControlManager
    {
        /// <summary>
        /// Shared host object that supplies the target Device, the service password PasswordIot,
        /// and the SendMessageToLog sink used for every outcome in this class.
        /// </summary>
        public readonly IAppAssistant _appAssistant;

        /// <summary>
        /// The variable descriptors come from the device in InVisibility; every write action uses
        /// them, for example _apnConnection.Name or _passwordIot in SetPassword.
        /// </summary>
        private SlaveVarString _passwordIot;
        private SlaveVarInt32 _timeZone;
        private SlaveVarUInt32 _range;
        private SlaveVarString _apnConnection;

        private SlaveVarUInt32 _messageTransmissionPeriod;
        private SlaveVarUInt32 _t3412;
        private SlaveVarUInt32 _t3324;

        /// <summary>
        /// Holds the connection-type register; ConnectionTypeWriteAction writes the selected
        /// ConnectionType enum into it as a uint.
        /// </summary>
        private SlaveVarUInt32 _connectionType;
        private SlaveVarString _networkAddress;
        private SlaveVarUInt16 _networkPort;

        private SlaveVarString _mqttLogin;
        private SlaveVarString _mqttPassword;
        private SlaveVarString _mqttPublishTopyc;
        private SlaveVarString _mqttSubscribeTopyc;

        private SlaveDevice _device;

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="appAssistant">Конфигуратор устройства.</param>
        public NbIotControlVM(IAppAssistant appAssistant)
        {
            _appAssistant = appAssistant;

            // The band list is filled once, with one unselected item per Range enum value. The
            // view toggles Selected, and WriteRangeAction folds the selected values into one
            // bitmask.
            Range = new ObservableCollection<RangeItem>();
            foreach (Range range in Enum.GetValues(typeof(Range)))
            {
                Range.Add(new RangeItem
                {
                    Name = range.GetDescription(),
                    Selected = false,
                    Value = range
                });
            }

            #region Инициализация команд

            // Enabled whenever a time zone is chosen; the null check is also what keeps the int
            // cast in WriteTimeZoneAction from throwing.
            var canTimeZoneWrite = this.WhenAnyValue(p => p.TimeZone, p => p._appAssistant.PasswordIot,
                (timeZone, passwordIot) => timeZone != null);
            TimeZoneWriteCommand = ReactiveCommand.CreateFromTask(WriteTimeZoneAction, canTimeZoneWrite);
            // ReactiveUI routes exceptions raised inside a command's task to ThrownExceptions.
            // Subscribing here turns them into error log entries instead of leaving them
            // unobserved, and every command below repeats the same pattern.
            TimeZoneWriteCommand.ThrownExceptions.Subscribe(ex =>
            { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceViewer.Models.DeviceFlashStatus.Error); });

            // Both the APN string and the service password must be non-empty. The 127-character
            // limit is not part of this rule; APNConnectionAction checks it and logs a warning.
            var canApnConnectionWrite = this.WhenAnyValue(p => p.APNConnection, p1 => p1._appAssistant.PasswordIot,
                (apnConnection, passwordIot) => !string.IsNullOrEmpty(apnConnection) &&
                                                !string.IsNullOrEmpty(passwordIot));
            APNConnectionCommand = ReactiveCommand.CreateFromTask(APNConnectionAction, canApnConnectionWrite);
            APNConnectionCommand.ThrownExceptions.Subscribe(ex =>
            { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceViewer.Models.DeviceFlashStatus.Error); });

            // Only the password decides this. Range is watched as a property, so replacing the
            // whole collection re-evaluates it but ticking items does not, and a write with no
            // band selected stays allowed.
            var canRangeWrite = this.WhenAnyValue(p => p.Range, p => p._appAssistant.PasswordIot,
                (range, passwordIot) => !string.IsNullOrEmpty(passwordIot));
            RangeWriteCommand = ReactiveCommand.CreateFromTask(WriteRangeAction, canRangeWrite);
            RangeWriteCommand.ThrownExceptions.Subscribe(ex =>
            { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceViewer.Models.DeviceFlashStatus.Error); });


            // Requires a chosen period and a non-empty password; the null test is what makes the
            // uint cast in the action safe to perform.
            var canMessageTransmissionPeriodWrite = this.WhenAnyValue(p => p.MessageTransmissionPeriod,
                p => p._appAssistant.PasswordIot,
                (messageTransmissionPeriod, passwordIot) =>
                    messageTransmissionPeriod != null && !string.IsNullOrEmpty(passwordIot));
            MessageTransmissionPeriodWriteCommand =
                ReactiveCommand.CreateFromTask(WriteMessageTransmissionPeriodAction,
                    canMessageTransmissionPeriodWrite);
            MessageTransmissionPeriodWriteCommand.ThrownExceptions.Subscribe(ex =>
{ _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceViewer.Models.DeviceFlashStatus.Error); });

            // The timer text only has to be non-empty here. Whether it parses as a uint is decided
            // inside T3412WriteAction, which logs a warning and stops if it does not.
            var canT3412Write = this.WhenAnyValue(p => p.T3412, p1 => p1._appAssistant.PasswordIot,
                (t3412, passwordIot) => !string.IsNullOrEmpty(t3412) && !string.IsNullOrEmpty(passwordIot));
            T3412WriteCommand = ReactiveCommand.CreateFromTask(T3412WriteAction, canT3412Write);
            T3412WriteCommand.ThrownExceptions.Subscribe(ex =>
            { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceViewer.Models.DeviceFlashStatus.Error); });

            var canT3324Write = this.WhenAnyValue(p => p.T3324, p1 => p1._appAssistant.PasswordIot,
                (t3324, passwordIot) => !string.IsNullOrEmpty(t3324) && !string.IsNullOrEmpty(passwordIot));
            T3324WriteCommand = ReactiveCommand.CreateFromTask(T3324WriteAction, canT3324Write);
            T3324WriteCommand.ThrownExceptions.Subscribe(ex =>
            { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceViewer.Models.DeviceFlashStatus.Error); });

            // Requires a chosen connection type and a password, which guarantees the nullable enum
            // has a value when ConnectionTypeWriteAction casts it.
            var canConnectionTypeWrite = this.WhenAnyValue(p => p.ConnectionType, p => p._appAssistant.PasswordIot,
                (connectionType, passwordIot) => connectionType != null && !string.IsNullOrEmpty(passwordIot));
            ConnectionTypeWriteCommand = ReactiveCommand.CreateFromTask(ConnectionTypeWriteAction, canConnectionTypeWrite);
            ConnectionTypeWriteCommand.ThrownExceptions.Subscribe(ex =>
            { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceViewer.Models.DeviceFlashStatus.Error); });

            var canNetworkAddressWrite = this.WhenAnyValue(p => p.NetworkAddress, p1 => p1._appAssistant.PasswordIot,
                (networkAddress, passwordIot) => !string.IsNullOrEmpty(networkAddress) && !string.IsNullOrEmpty(passwordIot));
            NetworkAddressWriteCommand = ReactiveCommand.CreateFromTask(NetworkAddressWriteAction, canNetworkAddressWrite);
            NetworkAddressWriteCommand.ThrownExceptions.Subscribe(ex =>
            { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceViewer.Models.DeviceFlashStatus.Error); });


            // Any non-empty text enables the button. The ushort range 0..65535 is checked only in
            // NetworkPortWriteAction, so "70000" enables the command but ends in a warning.
            var canNetworkPortWrite = this.WhenAnyValue(p => p.NetworkPort, p => p._appAssistant.PasswordIot,
                (networkPort, passwordIot) => !string.IsNullOrEmpty(networkPort) && !string.IsNullOrEmpty(passwordIot));
            NetworkPortWriteCommand = ReactiveCommand.CreateFromTask(NetworkPortWriteAction, canNetworkPortWrite);
            NetworkPortWriteCommand.ThrownExceptions.Subscribe(ex =>
            { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceViewer.Models.DeviceFlashStatus.Error); });


            // The MQTT string commands from here on share one rule: a non-empty value plus a
            // non-empty password. Their length limits are enforced inside the actions.
            var canMqttLoginWrite = this.WhenAnyValue(p => p.MqttLogin, p1 => p1._appAssistant.PasswordIot,
                (mqttLogin, passwordIot) => !string.IsNullOrEmpty(mqttLogin) && !string.IsNullOrEmpty(passwordIot));
            MqttLoginWriteCommand = ReactiveCommand.CreateFromTask(MqttLoginWriteAction, canMqttLoginWrite);
            MqttLoginWriteCommand.ThrownExceptions.Subscribe(ex =>
            { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceViewer.Models.DeviceFlashStatus.Error); });


            var canMqttPasswordWrite = this.WhenAnyValue(p => p.MqttPassword, p1 => p1._appAssistant.PasswordIot,
                (mqttPassword, passwordIot) => !string.IsNullOrEmpty(mqttPassword) && !string.IsNullOrEmpty(passwordIot));
            MqttPasswordWriteCommand = ReactiveCommand.CreateFromTask(MqttPasswordWriteAction, canMqttPasswordWrite);
            MqttPasswordWriteCommand.ThrownExceptions.Subscribe(ex =>
            { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceViewer.Models.DeviceFlashStatus.Error); });


            var canMqttPublishTopicWrite = this.WhenAnyValue(p => p.MqttPublishTopic, p1 => p1._appAssistant.PasswordIot,
                (mqttPublishTopic, passwordIot) => !string.IsNullOrEmpty(mqttPublishTopic) && !string.IsNullOrEmpty(passwordIot));
            MqttPublishTopicWriteCommand =
                ReactiveCommand.CreateFromTask(MqttPublishTopicWriteAction, canMqttPublishTopicWrite);
            MqttPublishTopicWriteCommand.ThrownExceptions.Subscribe(ex =>
            { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceViewer.Models.DeviceFlashStatus.Error); });


            var canMqttSubscribeTopicWrite = this.WhenAnyValue(p => p.MqttSubscribeTopic, p1 => p1._appAssistant.PasswordIot,
                (mqttSubscribeTopic, passwordIot) => !string.IsNullOrEmpty(mqttSubscribeTopic) && !string.IsNullOrEmpty(passwordIot));
            MqttSubscribeTopicWriteCommand =
                ReactiveCommand.CreateFromTask(MqttSubscribeTopicWriteAction, canMqttSubscribeTopicWrite);
            MqttSubscribeTopicWriteCommand.ThrownExceptions.Subscribe(ex =>
            { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceViewer.Models.DeviceFlashStatus.Error); });

            #endregion Инициализация команд
        }

        #region Временные зоны

        /// <summary>
        /// Выбранная временная зона
        /// </summary>
        [Reactive]
        public TimeZones? TimeZone { get; set; }

        #endregion Временные зоны

        #region Период передачи

        /// <summary>
        /// Nullable so that "nothing chosen" keeps MessageTransmissionPeriodWriteCommand disabled;
        /// the action casts it to uint for the device.
        /// </summary>
        [Reactive]
        public MessageTransmissionPeriod? MessageTransmissionPeriod { get; set; }

        #endregion Период передачи

        #region APN-подключения

        /// <summary>
        /// Стринга APN-подключения
        /// </summary>
        [Reactive]
        public string APNConnection { get; set; }

        #endregion APN-подключения

        #region Поиск сети

        /// <summary>
        /// Выбранные частоты
        /// </summary>
        [Reactive]
        public ObservableCollection<RangeItem> Range { get; set; }

        #endregion Поиск сети

        #region Периоды греденрования

        /// <summary>
        /// Таймер Т3412
        /// </summary>
        [Reactive]
        public string T3412 { get; set; }

        /// <summary>
        /// Таймер Т3324
        /// </summary>
        [Reactive]
        public string T3324 { get; set; }

        #endregion Периоды греденрования

        #region Тип подлючения

        /// <summary>
        /// Nullable for the same reason as the other enum selections: null disables
        /// ConnectionTypeWriteCommand.
        /// </summary>
        [Reactive]
        public ConnectionType? ConnectionType { get; set; }

        /// <summary>
        /// Written to the device's MQTT address variable, as wired in InVisibility; at most 242
        /// characters are accepted.
        /// </summary>
        [Reactive]
        public string NetworkAddress { get; set; }

        /// <summary>
        /// Kept as text so the view can bind it to a text box directly; it is parsed to ushort only
        /// when written.
        /// </summary>
        [Reactive]
        public string NetworkPort { get; set; }

        #endregion Тип подлючения

        #region MQTT

        /// <summary>
        /// Accepted up to 63 characters by MqttLoginWriteAction.
        /// </summary>
        [Reactive]
        public string MqttLogin { get; set; }

        [Reactive]
        public string MqttPassword { get; set; }

        /// <summary>
        /// Accepted up to 242 characters by MqttPublishTopicWriteAction.
        /// </summary>
        [Reactive]
        public string MqttPublishTopic { get; set; }

        [Reactive]
        public string MqttSubscribeTopic { get; set; }

        #endregion MQTT

        #region Чек-боксы

        [Reactive]
        public bool IsTimeZone { get; set; }

        [Reactive]
        public bool IsMessageTransmissionPeriod { get; set; }

        [Reactive]
        public bool IsApnConnection { get; set; }

        [Reactive]
        public bool IsRange { get; set; }

        [Reactive]
        public bool IsT3412 { get; set; }

        [Reactive]
        public bool IsT3324 { get; set; }

        [Reactive]
        public bool IsConnectionType { get; set; }

        [Reactive]
        public bool IsNetworkAddress { get; set; }

        [Reactive]
        public bool IsNetworkPort { get; set; }

        [Reactive]
        public bool IsMqttLogin { get; set; }

        [Reactive]
        public bool IsMqttPassword { get; set; }

        [Reactive]
        public bool IsMqttPublishTopic { get; set; }

        [Reactive]
        public bool IsMqttSubscribeTopic { get; set; }

        #endregion Чек-боксы

        #region Команды

        /// <summary>
        /// Each command takes no parameter and produces Unit. They are created in the constructor
        /// and exposed get-only so the view binds to fixed instances.
        /// </summary>
        public ReactiveCommand<Unit, Unit> MessageTransmissionPeriodWriteCommand { get; }

        public ReactiveCommand<Unit, Unit> TimeZoneWriteCommand { get; }

        public ReactiveCommand<Unit, Unit> APNConnectionCommand { get; }

        public ReactiveCommand<Unit, Unit> RangeWriteCommand { get; }

        public ReactiveCommand<Unit, Unit> T3412WriteCommand { get; }

        public ReactiveCommand<Unit, Unit> T3324WriteCommand { get; }

        public ReactiveCommand<Unit, Unit> ConnectionTypeWriteCommand { get; }

        public ReactiveCommand<Unit, Unit> NetworkAddressWriteCommand { get; }

        public ReactiveCommand<Unit, Unit> NetworkPortWriteCommand { get; }

        public ReactiveCommand<Unit, Unit> MqttLoginWriteCommand { get; }

        public ReactiveCommand<Unit, Unit> MqttPasswordWriteCommand { get; }

        public ReactiveCommand<Unit, Unit> MqttPublishTopicWriteCommand { get; }

        public ReactiveCommand<Unit, Unit> MqttSubscribeTopicWriteCommand { get; }

        #endregion Команды

        #region Методы

        /// <summary>
        /// Runs in three stages: a local length check, the password unlock, then the value write.
        /// Each stage can end the method early with a log entry.
        /// </summary>
        public async Task APNConnectionAction()
        {
            // For example, a 128-character string stops here with a warning before the password is
            // sent, so the device is never contacted.
            if (APNConnection.Length > 127)
            {
                _appAssistant.SendMessageToLog($"Значения для параметра: {_apnConnection.Name} - Не должно превышать 127 символа!", DeviceViewer.Models.DeviceFlashStatus.Warring);
                return;
            }
            // Every protected write is two device transactions: the password, then the value. If
            // SetPassword returns false, it has already logged any reason and this method simply
            // ends.
            if (!await SetPassword(_appAssistant.PasswordIot)) return;

            // Snapshot the text so the logged value is exactly the one written, even if the
            // property changes while the write is awaited.
            var str = APNConnection;

            var result = await Variable.SetValueAsync(_appAssistant.Device, _apnConnection, str);
            if (result.IsSuccessfully)
            {
                _appAssistant.SendMessageToLog($"Параметр: {_apnConnection.Name} - Значение: {str} - Успешно записан!", DeviceViewer.Models.DeviceFlashStatus.Success);
            }
            else
            {
                _appAssistant.SendMessageToLog($"Ошибка при записи параметр: {_apnConnection.Name} - " +
                                  $"Статус: {result.ResultStatus}!", DeviceViewer.Models.DeviceFlashStatus.Error);
            }
        }

        /// <summary>
        /// Writes the chosen zone as its int enum value; the log converts the same int back to the
        /// enum to show its description.
        /// </summary>
        private async Task WriteTimeZoneAction()
        {
            var value = (int)TimeZone;
            var result = await Variable.SetValueAsync(_appAssistant.Device, _timeZone, value);
            if (result.IsSuccessfully)
            {
                _appAssistant.SendMessageToLog($"Параметр: {_timeZone.Name} - Значение: {((TimeZones)value).GetDescription()} - Успешно записан!", DeviceViewer.Models.DeviceFlashStatus.Success);
            }
            else
            {
                _appAssistant.SendMessageToLog($"Ошибка при записи параметр: {_timeZone.Name} - " +
                                  $"Статус: {result.ResultStatus}!", DeviceViewer.Models.DeviceFlashStatus.Error);
            }
        }

        private async Task WriteRangeAction()
        {
            if (!await SetPassword(_appAssistant.PasswordIot)) return;

            // The mask starts at 0 and each selected item ORs its enum value in. For example,
            // items with values 1 and 4 give 5.
            uint value = 0;
            var infoStr = "";
            foreach (RangeItem rangeItem in Range)
            {
                if (rangeItem.Selected)
                {
                    value |= (uint)rangeItem.Value;
                    infoStr += $"{rangeItem.Value.GetDescription()}, ";
                }
            }

            // Each label was appended with ", ", so the last two characters are cut: "A, B, "
            // becomes "A, B". With no selection the mask stays 0 and the log shows the
            // all-available-bands label.
            if (infoStr.Length > 0)
                infoStr = infoStr.Remove(infoStr.Length - 2, 2);
            else infoStr = "Все доступные полосы";

            var result = await Variable.SetValueAsync(_appAssistant.Device, _range, value);
            if (result.IsSuccessfully)
            {
                _appAssistant.SendMessageToLog(
                    $"Параметр: {_range.Name} - Значение: {infoStr} - Успешно записан!", DeviceViewer.Models.DeviceFlashStatus.Success);
            }
            else
            {
                _appAssistant.SendMessageToLog(
                    $"Ошибка при записи параметр: {_range.Name} - " +
                    $"Статус: {result.ResultStatus}!", DeviceViewer.Models.DeviceFlashStatus.Error);
            }
        }

        private async Task WriteMessageTransmissionPeriodAction()
        {
            if (!await SetPassword(_appAssistant.PasswordIot)) return;

            // Safe only because the can-execute rule keeps the property non-null. Casting a null
            // nullable enum would throw InvalidOperationException, which would reach
            // ThrownExceptions.
            var value = (uint)MessageTransmissionPeriod;
            var result = await Variable.SetValueAsync(_appAssistant.Device, _messageTransmissionPeriod, value);
            if (result.IsSuccessfully)
            {
                _appAssistant.SendMessageToLog(
                    $"Параметр: {_messageTransmissionPeriod.Name} - Значение: {((MessageTransmissionPeriod)value).GetDescription()} - Успешно записан!", DeviceViewer.Models.DeviceFlashStatus.Success);
            }
            else
            {
                _appAssistant.SendMessageToLog(
                    $"Ошибка при записи параметр: {_messageTransmissionPeriod.Name} - " +
                    $"Статус: {result.ResultStatus}!", DeviceViewer.Models.DeviceFlashStatus.Error);
            }
        }

        private async Task T3412WriteAction()
        {
            // Input such as "-5", "abc" or "4294967296" fails uint parsing and is logged as a
            // warning before the password is sent.
            if (!uint.TryParse(T3412, out var value))
            {
                _appAssistant.SendMessageToLog($"Значение параметра {_t3412.Name} - некорректно!", DeviceViewer.Models.DeviceFlashStatus.Warring);
                return;
            }
            if (!await SetPassword(_appAssistant.PasswordIot)) return;

            // This write uses the synchronous Variable.SetValue, wrapped in a thread-pool task so
            // the awaiting caller is not blocked. The awaited result exposes the same
            // IsSuccessfully and ResultStatus checked below.
            var result = await Task.Factory.StartNew(()=> Variable.SetValue(_appAssistant.Device, _t3412, value));
            if (result.IsSuccessfully)
            {
                _appAssistant.SendMessageToLog($"Параметр: {_t3412.Name} - Значение: {value} - Успешно записан!", DeviceViewer.Models.DeviceFlashStatus.Success);
            }
            else
            {
                _appAssistant.SendMessageToLog($"Ошибка при записи параметр: {_t3412.Name} - " +
                                  $"Статус: {result.ResultStatus}!", DeviceViewer.Models.DeviceFlashStatus.Error);
            }
        }

        private async Task T3324WriteAction()
        {
            // Same parse-then-unlock-then-write sequence as T3412WriteAction, targeting the _t3324
            // register.
            if (!uint.TryParse(T3324, out var value))
            {
                _appAssistant.SendMessageToLog($"Значение параметра {_t3324.Name} - некорректно!", DeviceViewer.Models.DeviceFlashStatus.Warring);
                return;
            }

            if (!await SetPassword(_appAssistant.PasswordIot)) return;

            var result = await Task.Factory.StartNew(() => Variable.SetValue(_appAssistant.Device, _t3324, value));
            if (result.IsSuccessfully)
            {
                _appAssistant.SendMessageToLog($"Параметр: {_t3324.Name} - Значение: {value} - Успешно записан!", DeviceViewer.Models.DeviceFlashStatus.Success);
            }
            else
            {
                _appAssistant.SendMessageToLog($"Ошибка при записи параметр: {_t3324.Name} - " +
                                  $"Статус: {result.ResultStatus}!", DeviceViewer.Models.DeviceFlashStatus.Error);
            }
        }

        private async Task ConnectionTypeWriteAction()
        {
            if (!await SetPassword(_appAssistant.PasswordIot)) return;

            // The nullable enum is guaranteed non-null by the can-execute rule and is sent as a
            // uint; the log maps it back to its description.
            var value = (uint)ConnectionType;
            var result = await Variable.SetValueAsync(_appAssistant.Device, _connectionType, value);
            if (result.IsSuccessfully)
            {
                _appAssistant.SendMessageToLog(
                    $"Параметр: {_connectionType.Name} - Значение: {((ConnectionType)value).GetDescription()} - Успешно записан!", DeviceViewer.Models.DeviceFlashStatus.Success);
            }
            else
            {
                _appAssistant.SendMessageToLog(
                    $"Ошибка при записи параметр: {_connectionType.Name} - " +
                    $"Статус: {result.ResultStatus}!", DeviceViewer.Models.DeviceFlashStatus.Error);
            }
        }

        public async Task NetworkAddressWriteAction()
        {
            // A 243-character address is rejected here with a warning, without contacting the
            // device.
            if (NetworkAddress.Length > 242)
            {
                _appAssistant.SendMessageToLog($"Значения для параметра: {_networkAddress.Name} - Не должно превышать 242 символа!", DeviceViewer.Models.DeviceFlashStatus.Warring);
                return;
            }
            if (!await SetPassword(_appAssistant.PasswordIot)) return;

            var str = NetworkAddress;

            var result = await Variable.SetValueAsync(_appAssistant.Device, _networkAddress, str);
            if (result.IsSuccessfully)
            {
                _appAssistant.SendMessageToLog($"Параметр: {_networkAddress.Name} - Значение: {str} - Успешно записан!", DeviceViewer.Models.DeviceFlashStatus.Success);
            }
            else
            {
                _appAssistant.SendMessageToLog($"Ошибка при записи параметр: {_networkAddress.Name} - " +
                                  $"Статус: {result.ResultStatus}!", DeviceViewer.Models.DeviceFlashStatus.Error);
            }
        }

        public async Task NetworkPortWriteAction()
        {
            // ushort parsing accepts "0" through "65535"; "65536", "-1" or non-digits log a
            // warning and stop before the unlock.
            if (!ushort.TryParse(NetworkPort, out var value))
            {
                _appAssistant.SendMessageToLog($"Значение параметра {_networkPort.Name} - некорректно!", DeviceViewer.Models.DeviceFlashStatus.Warring);
                return;
            }

            if (!await SetPassword(_appAssistant.PasswordIot)) return;

            // Like the timer writes, the synchronous SetValue runs on a thread-pool task.
            var result = await Task.Factory.StartNew(() => Variable.SetValue(_appAssistant.Device, _networkPort, value));
            if (result.IsSuccessfully)
            {
                _appAssistant.SendMessageToLog($"Параметр: {_networkPort.Name} - Значение: {value} - Успешно записан!", DeviceViewer.Models.DeviceFlashStatus.Success);
            }
            else
            {
                _appAssistant.SendMessageToLog($"Ошибка при записи параметр: {_networkPort.Name} - " +
                                  $"Статус: {result.ResultStatus}!", DeviceViewer.Models.DeviceFlashStatus.Error);
            }
        }

        public async Task MqttLoginWriteAction()
        {
            // The login limit is 63 characters, so a 64-character value is refused before any
            // device traffic.
            if (MqttLogin.Length > 63)
            {
                _appAssistant.SendMessageToLog($"Значения для параметра: {_mqttLogin.Name} - Не должно превышать 63 символа!", DeviceViewer.Models.DeviceFlashStatus.Warring);
                return;
            }
            if (!await SetPassword(_appAssistant.PasswordIot)) return;

            var str = MqttLogin;

            var result = await Variable.SetValueAsync(_appAssistant.Device, _mqttLogin, str);
            if (result.IsSuccessfully)
            {
                _appAssistant.SendMessageToLog($"Параметр: {_mqttLogin.Name} - Значение: {str} - Успешно записан!", DeviceViewer.Models.DeviceFlashStatus.Success);
            }
            else
            {
                _appAssistant.SendMessageToLog(
                    $"Ошибка при записи параметр: {_mqttLogin.Name} - " +
                    $"Статус: {result.ResultStatus}!", DeviceViewer.Models.DeviceFlashStatus.Error);
            }
        }

        public async Task MqttPasswordWriteAction()
        {
            // Same 63-character limit as the MQTT login, checked before the unlock.
            if (MqttPassword.Length > 63)
            {
                _appAssistant.SendMessageToLog($"Значения для параметра: {_mqttPassword.Name} - Не должно превышать 63 символа!", DeviceViewer.Models.DeviceFlashStatus.Warring);
                return;
            }
            if (!await SetPassword(_appAssistant.PasswordIot)) return;

            var str = MqttPassword;

            var result = await Variable.SetValueAsync(_appAssistant.Device, _mqttPassword, str);
            if (result.IsSuccessfully)
            {
                _appAssistant.SendMessageToLog($"Параметр: {_mqttPassword.Name} - Значение: {str} - Успешно записан!", DeviceViewer.Models.DeviceFlashStatus.Success);
            }
            else
            {
                _appAssistant.SendMessageToLog($"Ошибка при записи параметр: {_mqttPassword.Name} - " +
                                  $"Статус: {result.ResultStatus}!", DeviceViewer.Models.DeviceFlashStatus.Error);
            }
        }

        public async Task MqttPublishTopicWriteAction()
        {
            // Topics may be up to 242 characters; a longer one is refused with a warning.
            if (MqttPublishTopic.Length > 242)
            {
                _appAssistant.SendMessageToLog($"Значения для параметра: {_mqttPublishTopyc.Name} - Не должно превышать 242 символа!", DeviceViewer.Models.DeviceFlashStatus.Warring);
                return;
            }
            if (!await SetPassword(_appAssistant.PasswordIot)) return;

            var str = MqttPublishTopic;

            var result = await Variable.SetValueAsync(_appAssistant.Device, _mqttPublishTopyc, str);
            if (result.IsSuccessfully)
            {
                _appAssistant.SendMessageToLog(
                    $"Параметр: {_mqttPublishTopyc.Name} - Значение: {str} - Успешно записан!", DeviceViewer.Models.DeviceFlashStatus.Success);
            }
            else
            {
                _appAssistant.SendMessageToLog(
                    $"Ошибка при записи параметр: {_mqttPublishTopyc.Name} - " +
                    $"Статус: {result.ResultStatus}!", DeviceViewer.Models.DeviceFlashStatus.Error);
            }
        }

        public async Task MqttSubscribeTopicWriteAction()
        {
            // Same 242-character limit and sequence as the publish topic, targeting the
            // subscribe-topic variable.
            if (MqttSubscribeTopic.Length > 242)
            {
                _appAssistant.SendMessageToLog($"Значения для параметра: {_mqttSubscribeTopyc.Name} - Не должно превышать 242 символа!", DeviceViewer.Models.DeviceFlashStatus.Warring);
                return;
            }
            if (!await SetPassword(_appAssistant.PasswordIot)) return;

            var str = MqttSubscribeTopic;

            var result = await Variable.SetValueAsync(_appAssistant.Device, _mqttSubscribeTopyc, str);
            if (result.IsSuccessfully)
            {
                _appAssistant.SendMessageToLog(
                    $"Параметр: {_mqttSubscribeTopyc.Name} - Значение: {str} - Успешно записан!", DeviceViewer.Models.DeviceFlashStatus.Success);
            }
            else
            {
                _appAssistant.SendMessageToLog(
                    $"Ошибка при записи параметр: {_mqttSubscribeTopyc.Name} - " +
                    $"Статус: {result.ResultStatus}!", DeviceViewer.Models.DeviceFlashStatus.Error);
            }
        }

        /// <summary>
        /// Unlocks the device by writing the service password before each protected write; returns
        /// true only when the device answers Done. An empty password returns false without
        /// logging anything, so the caller silently stops. A wrong password is logged as a warning,
        /// any other status as an error, and false is returned in both cases.
        /// </summary>
        private async Task<bool> SetPassword(string passwordIot)
        {
            if (passwordIot == string.Empty)
            {
                return false;
            }

            // ulong.MaxValue has 20 decimal digits, so the cap is 40 characters. A 41-character
            // password is logged as an error and refused without contacting the device.
            var maxLenght = ulong.MaxValue.ToString().Length * 2;
            if (passwordIot.Length > maxLenght)
            {
                _appAssistant.SendMessageToLog(
                    $"Длина пароля не должна превышать {maxLenght} символа!", DeviceViewer.Models.DeviceFlashStatus.Error);
                return false;
            }

            // The password goes into the _passwordIot descriptor, so InVisibility must already
            // have accepted an NB-IoT device for this write to have a target.
            var resultPasswordWrite =
                await Variable.SetValueAsync(_appAssistant.Device, _passwordIot, passwordIot);
            switch (resultPasswordWrite.ResultStatus)
            {
                case TransactionResult.Done:
                    return true;
                case TransactionResult.ParamIntervalError:
                    _appAssistant.SendMessageToLog(
                        "Неверный сервисный пароль!", DeviceViewer.Models.DeviceFlashStatus.Warring);
                    break;
                default:
                    _appAssistant.SendMessageToLog(
                        $"Не удалось записать параметр! Статус: {resultPasswordWrite.ResultStatus}", DeviceViewer.Models.DeviceFlashStatus.Error);
                    break;
            }

            // Reached after either logged failure branch; only the Done case returns true.
            return false;
        }

        /// <summary>
        /// Запоминает устройство и берёт дескрипторы переменных из его карты, которые используют
        /// команды записи. Контрол подходит только NB-IoT устройствам (IWanNBIotDevice и его
        /// наследник RmiNBIotDevice); для других устройств дескрипторы не меняются.
        /// </summary>
        /// <param name="device">Подключенное устройство.</param>
        /// <returns>true, если контрол нужно показать.</returns>
        public bool InVisibility(SlaveDevice device)
        {
            // _device is assigned before the type check, so it also holds a device that is then
            // rejected.
            _device = device;
            if (_device is not IWanNBIotDevice nbIotDevice)
                return false;

            _passwordIot = nbIotDevice.R_PasswordIot;
            _timeZone = nbIotDevice.R_TimeZone;
            _range = nbIotDevice.R_Range;
            _apnConnection = nbIotDevice.R_APNConnection;

            _messageTransmissionPeriod = nbIotDevice.R_MessageTransmissionPeriod;
            _t3412 = nbIotDevice.R_T3412;
            _t3324 = nbIotDevice.R_T3324;

            _connectionType = nbIotDevice.R_ConnectionType;
            // The view's NetworkAddress and NetworkPort are wired to the device's MQTT address and
            // port variables, so those two commands set the MQTT endpoint.
            _networkAddress = nbIotDevice.R_MqttAddress;
            _networkPort = nbIotDevice.R_MqttPort;

            _mqttLogin = nbIotDevice.R_MqttLogin;
            _mqttPassword = nbIotDevice.R_MqttPassword;
            _mqttPublishTopyc = nbIotDevice.R_MqttPublishTopic;
            _mqttSubscribeTopyc = nbIotDevice.R_MqttSubscribeTopic;

            // Reached only after every descriptor field has been replaced with one from the NB-IoT
            // device.
            return true;
        }

        #endregion Методы
    }
}

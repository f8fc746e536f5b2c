/*
 * Lets the user write the wiring parameters of an RMI NB-IoT device: the alarm level of input 1,
 * and the debounce time and mechanical maximum capacity of each of four inputs. InVisibility takes
 * the variable descriptors from the connected device and tells the caller whether to show the
 * control. It has to accept a device before any write command runs. Each command is enabled only
 * while its input and the assistant's service password are both non-empty. When it runs, text
 * input is parsed and range-checked first. Then SetPassword writes the password to the device, the
 * parameter is written only if that returned true, and every outcome is logged through the
 * assistant.
 */
using DeviceViewer.Expansion;
using DeviceViewer.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using UniversalDeviceManager;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Variables;

namespace DeviceViewer.Controls.WiredParameters
{
    /// <summary>
    /// Shared state is the descriptor fields filled by InVisibility plus the assistant's Device,
    /// PasswordIot and log; the commands read all of it and never change it.
    /// </summary>
    public class WiredParametersControlVM : ReactiveObject, IControlManager
    {
        #region Переменные

        /// <summary>
        /// The assistant supplies the device that every write targets and the service password that
        /// every command's can-execute watches. It also owns the log that receives each success,
        /// warning and error message.
        /// </summary>
        public readonly IAppAssistant _appAssistant;

        #region Слэйв переменные (устройства)

        /// <summary>
        /// пароль IoT
        /// </summary>
        private SlaveVarString _passwordIot;
        /// <summary>
        /// Уровень тока для формирования сигнала об аварии на входе 1
        /// </summary>
        private SlaveVarBool _alarmInNormalLevel;
        /// <summary>
        /// Фильтр дребезга входа 1
        /// </summary>
        private SlaveVarUInt32 _debouncingTimeIn1;
        /// <summary>
        /// Фильтр дребезга входа 2
        /// </summary>
        private SlaveVarUInt32 _debouncingTimeIn2;
        /// <summary>
        /// Фильтр дребезга входа 3
        /// </summary>
        private SlaveVarUInt32 _debouncingTimeIn3;
        /// <summary>
        /// Фильтр дребезга входа 4
        /// </summary>
        private SlaveVarUInt32 _debouncingTimeIn4;
        /// <summary>
        /// Мех. Макс. расход по входу 1
        /// </summary>
        private SlaveVarUInt32 _countMechCapacityIn1MaxM3;
        /// <summary>
        /// Мех. Макс. расход по входу 2
        /// </summary>
        private SlaveVarUInt32 _countMechCapacityIn2MaxM3;
        /// <summary>
        /// Мех. Макс. расход по входу 3
        /// </summary>
        private SlaveVarUInt32 _countMechCapacityIn3MaxM3;
        /// <summary>
        /// Мех. Макс. расход по входу 4
        /// </summary>
        private SlaveVarUInt32 _countMechCapacityIn4MaxM3;
        /// <summary>
        /// Устройство
        /// </summary>
        private SlaveDevice _device;
        #endregion

        #region Входные переменные

        /// <summary>
        /// Уровень тока для формирования сигнала об аварии на входе 1
        /// </summary>
        [Reactive]
        public AlarmInNormalLevel? AlarmInNormalLevel { get; set; }

        /// <summary>
        /// Фильтр дребезга входа 1
        /// </summary>
        [Reactive]
        public string DebouncingTimeIn1 { get; set; }

        /// <summary>
        /// Фильтр дребезга входа 2
        /// </summary>
        [Reactive]
        public string DebouncingTimeIn2 { get; set; }

        /// <summary>
        /// Фильтр дребезга входа 3
        /// </summary>
        [Reactive]
        public string DebouncingTimeIn3 { get; set; }

        /// <summary>
        /// Фильтр дребезга входа 4
        /// </summary>
        [Reactive]
        public string DebouncingTimeIn4 { get; set; }

        /// <summary>
        /// Мех. Макс. расход по входу 1
        /// </summary>
        [Reactive]
        public string CountMechCapacityIn1MaxM3 { get; set; }

        /// <summary>
        /// Мех. Макс. расход по входу 2
        /// </summary>
        [Reactive]
        public string CountMechCapacityIn2MaxM3 { get; set; }

        /// <summary>
        /// Мех. Макс. расход по входу 3
        /// </summary>
        [Reactive]
        public string CountMechCapacityIn3MaxM3 { get; set; }

        /// <summary>
        /// Мех. Макс. расход по входу 4
        /// </summary>
        [Reactive]
        public string CountMechCapacityIn4MaxM3 { get; set; }

        #endregion

        #region Кнопки
        /// <summary>
        /// Each command runs its private action through ReactiveCommand.CreateFromTask. While an
        /// action is running, ReactiveCommand reports CanExecute as false, so a second click cannot
        /// start an overlapping write on the same command.
        /// </summary>
        public ReactiveCommand<Unit, Unit> AlarmInNormalLevelWriteCommand { get; }
        public ReactiveCommand<Unit, Unit> DebouncingTimeIn1WriteCommand { get; }
        public ReactiveCommand<Unit, Unit> DebouncingTimeIn2WriteCommand { get; }
        public ReactiveCommand<Unit, Unit> DebouncingTimeIn3WriteCommand { get; }
        public ReactiveCommand<Unit, Unit> DebouncingTimeIn4WriteCommand { get; }
        public ReactiveCommand<Unit, Unit> CountMechCapacityIn1MaxM3WriteCommand { get; }
        public ReactiveCommand<Unit, Unit> CountMechCapacityIn2MaxM3WriteCommand { get; }
        public ReactiveCommand<Unit, Unit> CountMechCapacityIn3MaxM3WriteCommand { get; }
        public ReactiveCommand<Unit, Unit> CountMechCapacityIn4MaxM3WriteCommand { get; }
        #endregion
        #endregion

        /// <summary>
        /// Builds nine commands in one pattern: a can-execute observable, the command itself, and a
        /// subscriber that logs thrown exceptions. The descriptors they use are not known yet; they
        /// arrive later through InVisibility.
        /// </summary>
        public WiredParametersControlVM(IAppAssistant appAssistant)
        {
            _appAssistant = appAssistant;

            #region Функции кнопок

            // WhenAnyValue re-evaluates when either AlarmInNormalLevel or the assistant's
            // PasswordIot changes (as far as the assistant raises change notifications). A null
            // selection keeps the command disabled even when a password is set.
            var canAlarmInNormalLevelWrite = this.WhenAnyValue(x => x.AlarmInNormalLevel, x => x._appAssistant.PasswordIot,
                        (alarmInNormalLevel, passwordIot) => alarmInNormalLevel.HasValue && !String.IsNullOrEmpty(passwordIot));
            AlarmInNormalLevelWriteCommand = ReactiveCommand.CreateFromTask(AlarmInNormalLevelWriteAction, canAlarmInNormalLevelWrite);
            // Exceptions thrown inside the action surface on ThrownExceptions. Subscribing here
            // logs them as errors instead of leaving them to ReactiveUI's default exception
            // handler.
            AlarmInNormalLevelWriteCommand.ThrownExceptions.Subscribe(ex => { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceFlashStatus.Error); });

            // Only non-emptiness is checked here, so text such as "abc" still enables the button.
            // Parsing and the 0-1000 range are enforced later in DebouncingTimeInWriteAction,
            // which logs a warning instead of writing.
            var canDebouncingTimeIn1Write = this.WhenAnyValue(x => x.DebouncingTimeIn1, x => x._appAssistant.PasswordIot,
                        (debouncingTimeIn1, passwordIot) => !String.IsNullOrEmpty(debouncingTimeIn1) && !String.IsNullOrEmpty(passwordIot));
            DebouncingTimeIn1WriteCommand = ReactiveCommand.CreateFromTask(DebouncingTimeIn1WriteAction, canDebouncingTimeIn1Write);
            DebouncingTimeIn1WriteCommand.ThrownExceptions.Subscribe(ex => { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceFlashStatus.Error); });

            var canDebouncingTimeIn2Write = this.WhenAnyValue(x => x.DebouncingTimeIn2, x => x._appAssistant.PasswordIot,
                        (debouncingTimeIn2, passwordIot) => !String.IsNullOrEmpty(debouncingTimeIn2) && !String.IsNullOrEmpty(passwordIot));
            DebouncingTimeIn2WriteCommand = ReactiveCommand.CreateFromTask(DebouncingTimeIn2WriteAction, canDebouncingTimeIn2Write);
            DebouncingTimeIn2WriteCommand.ThrownExceptions.Subscribe(ex => { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceFlashStatus.Error); });

            var canDebouncingTimeIn3Write = this.WhenAnyValue(x => x.DebouncingTimeIn3, x => x._appAssistant.PasswordIot,
                        (debouncingTimeIn3, passwordIot) => !String.IsNullOrEmpty(debouncingTimeIn3) && !String.IsNullOrEmpty(passwordIot));
            DebouncingTimeIn3WriteCommand = ReactiveCommand.CreateFromTask(DebouncingTimeIn3WriteAction, canDebouncingTimeIn3Write);
            DebouncingTimeIn3WriteCommand.ThrownExceptions.Subscribe(ex => { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceFlashStatus.Error); });

            var canDebouncingTimeIn4Write = this.WhenAnyValue(x => x.DebouncingTimeIn4, x => x._appAssistant.PasswordIot,
                        (debouncingTimeIn4, passwordIot) => !String.IsNullOrEmpty(debouncingTimeIn4) && !String.IsNullOrEmpty(passwordIot));
            DebouncingTimeIn4WriteCommand = ReactiveCommand.CreateFromTask(DebouncingTimeIn4WriteAction, canDebouncingTimeIn4Write);
            DebouncingTimeIn4WriteCommand.ThrownExceptions.Subscribe(ex => { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceFlashStatus.Error); });

            // Same pattern for the capacity inputs. The numeric check (0-9) happens in
            // CountMechCapacityInMaxM3WriteAction, not in this can-execute condition.
            var canCountMechCapacityIn1MaxM3Write = this.WhenAnyValue(x => x.CountMechCapacityIn1MaxM3, x => x._appAssistant.PasswordIot,
                        (countMechCapacityIn1MaxM3, passwordIot) => !String.IsNullOrEmpty(countMechCapacityIn1MaxM3) && !String.IsNullOrEmpty(passwordIot));
            CountMechCapacityIn1MaxM3WriteCommand = ReactiveCommand.CreateFromTask(CountMechCapacityIn1MaxM3WriteAction, canCountMechCapacityIn1MaxM3Write);
            CountMechCapacityIn1MaxM3WriteCommand.ThrownExceptions.Subscribe(ex => { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceFlashStatus.Error); });

            var canCountMechCapacityIn2MaxM3Write = this.WhenAnyValue(x => x.CountMechCapacityIn2MaxM3, x => x._appAssistant.PasswordIot,
                        (countMechCapacityIn2MaxM3, passwordIot) => !String.IsNullOrEmpty(countMechCapacityIn2MaxM3) && !String.IsNullOrEmpty(passwordIot));
            CountMechCapacityIn2MaxM3WriteCommand = ReactiveCommand.CreateFromTask(CountMechCapacityIn2MaxM3WriteAction, canCountMechCapacityIn2MaxM3Write);
            CountMechCapacityIn2MaxM3WriteCommand.ThrownExceptions.Subscribe(ex => { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceFlashStatus.Error); });

            var canCountMechCapacityIn3MaxM3Write = this.WhenAnyValue(x => x.CountMechCapacityIn3MaxM3, x => x._appAssistant.PasswordIot,
                        (countMechCapacityIn3MaxM3, passwordIot) => !String.IsNullOrEmpty(countMechCapacityIn3MaxM3) && !String.IsNullOrEmpty(passwordIot));
            CountMechCapacityIn3MaxM3WriteCommand = ReactiveCommand.CreateFromTask(CountMechCapacityIn3MaxM3WriteAction, canCountMechCapacityIn3MaxM3Write);
            CountMechCapacityIn3MaxM3WriteCommand.ThrownExceptions.Subscribe(ex => { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceFlashStatus.Error); });

            var canCountMechCapacityIn4MaxM3Write = this.WhenAnyValue(x => x.CountMechCapacityIn4MaxM3, x => x._appAssistant.PasswordIot,
                        (countMechCapacityIn4MaxM3, passwordIot) => !String.IsNullOrEmpty(countMechCapacityIn4MaxM3) && !String.IsNullOrEmpty(passwordIot));
            CountMechCapacityIn4MaxM3WriteCommand = ReactiveCommand.CreateFromTask(CountMechCapacityIn4MaxM3WriteAction, canCountMechCapacityIn4MaxM3Write);
            CountMechCapacityIn4MaxM3WriteCommand.ThrownExceptions.Subscribe(ex => { _appAssistant.SendMessageToLog("Исключение: " + ex.Message, DeviceFlashStatus.Error); });
            #endregion
        }

        #region Функции кнопок

        /// <summary>
        /// Запись значения
        /// </summary>
        private async Task AlarmInNormalLevelWriteAction()
        {
            // The password is sent to the device before the value. A false result means the value
            // is not written; SetPassword has already logged why, except for an empty password,
            // which returns false silently.
            var isSetPasswordOk = await SetPassword(_appAssistant.PasswordIot);
            if (!isSetPasswordOk)
                return;

            // The enum's numeric value is kept only to rebuild its description for the success
            // message; the device itself receives a bool on the next line.
            var val = (uint)AlarmInNormalLevel.Value;

            // The bool sent is false only when the selection is NORMALY_OPEN and true for any
            // other selection. This write uses SetValueAsync directly, while the other parameters
            // wrap the synchronous SetValue in a task.
            var result = await Variable.SetValueAsync(_appAssistant.Device, _alarmInNormalLevel, AlarmInNormalLevel != DeviceViewer.Controls.WiredParameters.AlarmInNormalLevel.NORMALY_OPEN);

            if (result.IsSuccessfully)
                _appAssistant.SendMessageToLog($"Параметр: {_alarmInNormalLevel.Name} - Значение: {((AlarmInNormalLevel)val).GetDescription()} - Успешно записан!", DeviceFlashStatus.Success);
            else
                _appAssistant.SendMessageToLog($"Ошибка при записи параметр: {_alarmInNormalLevel.Name} - " + $"Статус: {result.ResultStatus}!", DeviceFlashStatus.Error);
        }
        /// <summary>
        /// Запись значения
        /// </summary>
        private async Task DebouncingTimeIn1WriteAction()
        {
            // The four wrappers differ only in the channel number. That number selects both the
            // text property and the descriptor in the shared helper.
            await DebouncingTimeInWriteAction(1);
        }
        /// <summary>
        /// Запись значения
        /// </summary>
        private async Task DebouncingTimeIn2WriteAction()
        {
            await DebouncingTimeInWriteAction(2);
        }
        /// <summary>
        /// Запись значения
        /// </summary>
        private async Task DebouncingTimeIn3WriteAction()
        {
            await DebouncingTimeInWriteAction(3);
        }
        /// <summary>
        /// Запись значения
        /// </summary>
        private async Task DebouncingTimeIn4WriteAction()
        {
            await DebouncingTimeInWriteAction(4);
        }
        /// <summary>
        /// Запись значения
        /// </summary>
        private async Task DebouncingTimeInWriteAction(int channel)
        {
            // Both locals start with placeholder values so they are definitely assigned after the
            // switch. Each valid case overwrites both, and the default case returns, so the
            // placeholders never reach the write.
            var text = String.Empty;
            var variable = _debouncingTimeIn1;

            switch (channel)
            {
                case 1:
                    {
                        text = DebouncingTimeIn1;
                        variable = _debouncingTimeIn1;
                    }
                    break;
                case 2:
                    {
                        text = DebouncingTimeIn2;
                        variable = _debouncingTimeIn2;
                    }
                    break;
                case 3:
                    {
                        text = DebouncingTimeIn3;
                        variable = _debouncingTimeIn3;
                    }
                    break;
                case 4:
                    {
                        text = DebouncingTimeIn4;
                        variable = _debouncingTimeIn4;
                    }
                    break;
                // Reached only for a channel outside 1-4. It logs an error and returns before any
                // password or device transaction.
                default:
                    _appAssistant.SendMessageToLog($"Не верно указан номер канала - {channel}, должен быть 1-4. " + $"Возможно, ошибка в программе.", DeviceFlashStatus.Error);
                    return;
            }

            // uint.TryParse turns "250" into 250. "-3", "12.5" and "abc" fail, and the warning
            // names the descriptor. The message reads variable.Name, so a descriptor must already
            // be set.
            if (!uint.TryParse(text, out var val))
            {
                _appAssistant.SendMessageToLog($"Значение параметра {variable.Name} - некорректно!", DeviceFlashStatus.Warring);
                return;
            }

            // The upper bound matches the 0-1000 ms stated in the message, so "1500" parses but is
            // rejected here. Checking before the password means bad input never causes a device
            // transaction.
            if (val > 1000 || val < 0)
            {
                _appAssistant.SendMessageToLog($"Значение параметра {variable.Name} должно быть в диапазоне 0 - 1000 мс", DeviceFlashStatus.Warring);
                return;
            }

            // The password is written only after the local checks pass. On false the method
            // returns without writing the parameter.
            var isSetPasswordOk = await SetPassword(_appAssistant.PasswordIot);
            if (!isSetPasswordOk)
                return;

            // The synchronous Variable.SetValue runs as a separate task created by
            // Task.Factory.StartNew and is awaited, so its transaction result comes back to this
            // method.
            var result = await Task.Factory.StartNew(() => Variable.SetValue(_appAssistant.Device, variable, val));

            // IsSuccessfully picks the message. On failure the log carries ResultStatus, so the
            // device's reason is visible to the user.
            if (result.IsSuccessfully)
                _appAssistant.SendMessageToLog($"Параметр: {variable.Name} - " + $"Значение: {val} - Успешно записан!", DeviceFlashStatus.Success);
            else
                _appAssistant.SendMessageToLog($"Ошибка при записи параметр: {variable.Name} - " + $"Статус: {result.ResultStatus}!", DeviceFlashStatus.Error);
        }

        /// <summary>
        /// Запись значения
        /// </summary>
        private async Task CountMechCapacityIn1MaxM3WriteAction()
        {
            // Like the debounce wrappers, each one passes only its channel number to the shared
            // capacity helper.
            await CountMechCapacityInMaxM3WriteAction(1);
        }
        /// <summary>
        /// Запись значения
        /// </summary>
        private async Task CountMechCapacityIn2MaxM3WriteAction()
        {
            await CountMechCapacityInMaxM3WriteAction(2);
        }
        /// <summary>
        /// Запись значения
        /// </summary>
        private async Task CountMechCapacityIn3MaxM3WriteAction()
        {
            await CountMechCapacityInMaxM3WriteAction(3);
        }
        /// <summary>
        /// Запись значения
        /// </summary>
        private async Task CountMechCapacityIn4MaxM3WriteAction()
        {
            await CountMechCapacityInMaxM3WriteAction(4);
        }
        /// <summary>
        /// Запись значения
        /// </summary>
        private async Task CountMechCapacityInMaxM3WriteAction(int channel)
        {
            // Same placeholder initialisation as the debounce helper. Every valid case replaces
            // both values, and an invalid channel returns in the default case.
            var text = String.Empty;
            var variable = _countMechCapacityIn1MaxM3;

            switch (channel)
            {
                case 1:
                    {
                        text = CountMechCapacityIn1MaxM3;
                        variable = _countMechCapacityIn1MaxM3;
                    }
                    break;
                case 2:
                    {
                        text = CountMechCapacityIn2MaxM3;
                        variable = _countMechCapacityIn2MaxM3;
                    }
                    break;
                case 3:
                    {
                        text = CountMechCapacityIn3MaxM3;
                        variable = _countMechCapacityIn3MaxM3;
                    }
                    break;
                case 4:
                    {
                        text = CountMechCapacityIn4MaxM3;
                        variable = _countMechCapacityIn4MaxM3;
                    }
                    break;
                default:
                    // An invalid channel is logged as an error, and the method returns before any
                    // parsing or device access.
                    _appAssistant.SendMessageToLog($"Не верно указан номер канала - {channel}, должен быть 1-4. " + $"Возможно, ошибка в программе.", DeviceFlashStatus.Error);
                    return;
            }

            // The same uint.TryParse rule applies as for debounce times: signs, decimals and
            // letters fail and produce a warning.
            if (!uint.TryParse(text, out var val))
            {
                _appAssistant.SendMessageToLog($"Значение параметра {variable.Name} - некорректно!", DeviceFlashStatus.Warring);
                return;
            }

            // The accepted range is 0-9: "9" is written, "10" is rejected with a warning, and
            // nothing is sent to the device.
            if (val > 9 || val < 0)
            {
                _appAssistant.SendMessageToLog($"Значение параметра {variable.Name} должно быть в диапазоне 0 - 9", DeviceFlashStatus.Warring);
                return;
            }

            // Only after the value passes both checks is the service password sent. The write
            // below depends on this call returning true.
            var isSetPasswordOk = await SetPassword(_appAssistant.PasswordIot);

            if (!isSetPasswordOk)
                return;

            // The synchronous write is wrapped in a task and awaited, as in the debounce helper.
            var result = await Task.Factory.StartNew(() => Variable.SetValue(_appAssistant.Device, variable, val));

            if (result.IsSuccessfully)
                _appAssistant.SendMessageToLog($"Параметр: {variable.Name} - " + $"Значение: {val} - Успешно записан!", DeviceFlashStatus.Success);
            else
                _appAssistant.SendMessageToLog($"Ошибка при записи параметр: {variable.Name} - " + $"Статус: {result.ResultStatus}!", DeviceFlashStatus.Error);
        }

        /// <summary>
        /// Задать пароль
        /// </summary>
        private async Task<bool> SetPassword(string passwordIot)
        {
            // Only an exact empty string short-circuits here, returning false with no log message.
            // The commands already require a non-empty password before they can execute.
            if (passwordIot == String.Empty)
                return false;

            // Проверка длины пароля
            var maxLength = (ulong.MaxValue.ToString().Length) * 2;
            // ulong.MaxValue is 18446744073709551615, which has 20 digits, so maxLength is 40. A
            // 41-character password is rejected with an error before any device transaction.
            if (passwordIot.Length > maxLength)
            {
                _appAssistant.SendMessageToLog($"Длина пароля не должна превышать {maxLength} символа!", DeviceFlashStatus.Error);
                return false;
            }

            // The password is written into the _passwordIot descriptor taken in InVisibility, and
            // the transaction status decides the return value.
            var result = await Variable.SetValueAsync(_appAssistant.Device, _passwordIot, passwordIot);

            // Only an explicit Done allows the caller to continue; a wrong password (the device's
            // ParamIntervalError) and every other status are logged and return false, so the
            // parameter is not written.
            if (result.ResultStatus == TransactionResult.Done)
            {
                return true;
            }

            if (result.ResultStatus == TransactionResult.ParamIntervalError)
            {
                _appAssistant.SendMessageToLog("Неверный сервисный пароль!", DeviceFlashStatus.Warring);
                return false;
            }

            _appAssistant.SendMessageToLog($"Не удалось записать параметр! Статус: {result.ResultStatus}", DeviceFlashStatus.Error);
            return false;
        }

        /// <summary>
        /// Запоминает устройство и берёт дескрипторы переменных из его карты, которые используют
        /// команды записи. Контрол подходит только RMI NB-IoT (RmiNBIotDevice); для других
        /// устройств дескрипторы не меняются.
        /// </summary>
        /// <param name="device">Подключенное устройство.</param>
        /// <returns>true, если контрол нужно показать.</returns>
        public bool InVisibility(SlaveDevice device)
        {
            // _device is stored before the type test, so it always holds the last device passed
            // in. The write actions do not read it; they send to _appAssistant.Device.
            _device = device;
            // The pattern match both tests the type and binds rmiDevice. Any other device type
            // returns false before the descriptor fields are assigned.
            if (_device is not RmiNBIotDevice rmiDevice)
                return false;

            _passwordIot = rmiDevice.R_PasswordIot;
            _alarmInNormalLevel = rmiDevice.R_AlarmInNormalLevel;
            _debouncingTimeIn1 = rmiDevice.R_DebouncingTimeIn1;
            _debouncingTimeIn2 = rmiDevice.R_DebouncingTimeIn2;
            _debouncingTimeIn3 = rmiDevice.R_DebouncingTimeIn3;
            _debouncingTimeIn4 = rmiDevice.R_DebouncingTimeIn4;
            // The device's R_ContMech… descriptors fill the CountMech fields used by capacity
            // channels 1-4.
            _countMechCapacityIn1MaxM3 = rmiDevice.R_ContMechCapacityIn1MaxM3;
            _countMechCapacityIn2MaxM3 = rmiDevice.R_ContMechCapacityIn2MaxM3;
            _countMechCapacityIn3MaxM3 = rmiDevice.R_ContMechCapacityIn3MaxM3;
            _countMechCapacityIn4MaxM3 = rmiDevice.R_ContMechCapacityIn4MaxM3;

            // Returning true tells the caller to show the control; from here on every command's
            // action has its descriptors.
            return true;
        }
        #endregion
    }
}

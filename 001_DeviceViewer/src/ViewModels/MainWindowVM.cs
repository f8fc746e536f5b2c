/*
 * Drives the main window: connecting to and disconnecting from a device over a serial port,
 * reading its current parameters, and reading, cancelling and saving its archives. ConnectAction
 * registers a basic device with the master device, checks that it answers, swaps in the more
 * specific type found, builds the current-parameters group and loads the archived-parameter list;
 * the other actions then work on Device. IsMainTabEnabled tells ConnectAction whether the next
 * call connects or disconnects. Log messages reach Loggs through the dispatcher thread, and the
 * archive read shares one cancellation source with the cancel command.
 */
using DeviceViewer.Controls;
using DeviceViewer.Expansion;
using DeviceViewer.Infrastructure.Ninject;
using DeviceViewer.Models;
using DeviceViewer.Utilities;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using UniversalDeviceManager;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Transactions;
using UniversalDeviceManager.Variables;

namespace DeviceViewer.ViewModels
{
    public sealed partial class MainWindowVM : ReactiveObject, IAppAssistant
    {
        private static string NAME_GROUP_CURRENT = "CurrentParams";
        private static string VERSION = "1.5.3";

        private readonly IUniversalMasterDevice _masterDevice;

        /// <summary>
        /// Created anew by each archive read and cancelled by CanselArchiveAction; the read loop
        /// checks its token between periods.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;

        public ObservableCollection<ParamModel> AboutDeviceParams { get; } = new ObservableCollection<ParamModel>();

        /// <summary>
        /// Each read of this property builds a new command over ParamAboutLoadAction.
        /// </summary>
        public ReactiveCommand<Unit, Unit> ParamAboutLoadCommand
            => ReactiveCommand.CreateFromTask(ParamAboutLoadAction);

        /// <summary>
        /// Set to null on disconnect and to the registered device by a successful connect.
        /// </summary>
        public SlaveDevice Device { get; private set; } = null;

        public ObservableCollection<LogModel> Loggs { get; }

        #region MainTab

        [Reactive]
        public string Title { get; set; }

        /// <summary>
        /// True while a device is connected; ConnectAction uses it to choose between connecting and
        /// disconnecting.
        /// </summary>
        [Reactive]
        public bool IsMainTabEnabled { get; set; }

        [Reactive]
        public string ConnectInfo { get; set; }

        [Reactive]
        public string PortName { get; set; }

        [Reactive]
        public int Baudrate { get; set; }

        [Reactive]
        public string PasswordIot { get; set; }

        [Reactive]
        public string TextConnectCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> ConnectCommand { get; }

        #endregion


        /// <summary>
        /// Port names are read and sorted once, when the view model is created, so ports that
        /// appear later are not listed.
        /// </summary>
        public List<string> Ports { get; } = SerialPort.GetPortNames().OrderBy(r => r).ToList();

        public MainWindowVM()
        {
            // The archive range defaults to the eight hours before the moment of construction.
            StartTime = DateTime.Now.AddHours(-8);
            EndTime = DateTime.Now;
            ArchiveGroupParams = new ObservableCollection<ArchiveGroupParamModel>();

            IocKernel.Bind<IAppAssistant>(this);
            _masterDevice = new UniversalMasterDevice();
            Device = new MarsSTKNeoBaseDevice();

            Loggs = new ObservableCollection<LogModel>();
            ConnectCommand = ReactiveCommand.CreateFromTask(ConnectAction);


            // Controls whose DataContext implements IControlManager are shown or hidden by
            // ConnectAction for each device; the others keep their visibility.
            Components = new ObservableCollection<Control>
            {
                new NbIotControl(),
                new WiredParametersControl(),
                new FirmwareUpdateControl(),
            };

            SetTitle();
            TextConnectCommand = "Подключить";
        }

        public async Task ConnectAction()
        {
            // Disconnect path: the device must leave the master device first; if that fails,
            // nothing else changes and the tab stays enabled.
            if (IsMainTabEnabled)
            {
                if (!_masterDevice.RemoveDevice(Device))
                {
                    SendMessageToLog("Не удалось отключить устройство!", DeviceFlashStatus.Error);
                    return;
                }

                // Hides every managed control, undoing the per-device visibility set on connect.
                foreach (var control in Components)
                {
                    if (control.DataContext is IControlManager manager)
                    {
                        control.Visibility = Visibility.Collapsed;
                    }
                }

                SetTitle();
                SendMessageToLog($"Устройство отключено! Серийный номер: {Device.SerialNumber} - Тип: { Device.DeviceName }!", DeviceFlashStatus.Info);

                Device = null;

                IsMainTabEnabled = false;
                TextConnectCommand = "Подключить";
            }
            else
            {

                // Connect path: a basic device is configured with the chosen port and speed and
                // used to probe what is attached.
                Loggs.Clear();
                var device = new BasicDevice();

                AppDeviceHelper.SetConfig(device, PortName, Baudrate);

                var addDevice = _masterDevice.AddDevice(device);
                // A failed add is only logged; the address read below decides whether connecting
                // goes on.
                if (!addDevice)
                {
                    SendMessageToLog("Не удалось подключить устройство!", DeviceFlashStatus.Warring);
                }

                // On failure the probe device is unregistered so it is not left in the master
                // device for the next attempt.
                if (!await CheckedDeviceAsync(device))
                {
                    SendMessageToLog("Не удалось определить устройство, проверьте параметры подключения!", DeviceFlashStatus.Warring);
                    _masterDevice.RemoveDevice(device);

                    return;
                }

                // The result may be of another type than the probe; null means no device type was
                // found, and the probe is unregistered.
                Device = await AppDeviceHelper.DefineOrDefaultAsync(device);
                if (Device == null)
                {
                    SendMessageToLog("Не удалось определить устройство!", DeviceFlashStatus.Error);
                    _masterDevice.RemoveDevice(device);

                    return;
                }


                // When another type was found, it takes over the serial number read by the probe
                // and replaces the probe in the master device; as above, a failed add is only
                // logged.
                if (Device.GetType() != device.GetType())
                {
                    Device.SerialNumber = device.SerialNumber;
                    var remove = _masterDevice.RemoveDevice(device);
                    if (!remove)
                    {
                        SendMessageToLog("Не удалось удалить тестовое устройство!", DeviceFlashStatus.Error);
                        return;
                    }

                    addDevice = _masterDevice.AddDevice(Device);
                    if (!addDevice)
                    {
                        SendMessageToLog("Не удалось подключить устройство!", DeviceFlashStatus.Warring);
                    }
                }
                else
                {
                    // Same type: the probe object itself becomes Device.
                    Device = device;
                }

                // Runs after Device is final, because ParamAboutLoadAction reads the group from
                // that object.
                InitDeviceCurrentGroup(Device);

                foreach (var control in Components)
                {
                    if (control.DataContext is IControlManager manager)
                    {
                        // Each managed control decides from the connected device whether it
                        // applies.
                        control.Visibility = manager.InVisibility(Device) ? Visibility.Visible : Visibility.Collapsed;
                    }
                }

                SendMessageToLog($"Устройство подключено! Серийный номер: {Device.SerialNumber} - Тип: { Device.DeviceName }", DeviceFlashStatus.Success);
                SetTitle($"Серийный номер: {Device.SerialNumber}");

                // Port and speed are saved only after a successful connect, so HandleActivation
                // restores the last pair that worked.
                ApplicationSettings.SetLastComPort(PortName);
                ApplicationSettings.SetSpeedComPort(Baudrate);

                // The archive parameter list is rebuilt for each device, with every entry selected
                // by default.
                var archLst = AppDeviceHelper.GetArchivedParams(Device);
                ArchivedParams = new ObservableCollection<ArchivedParamModel>(archLst);
                TextConnectCommand = "Отключить";
                // Set last, so the tab becomes usable only once everything above is done.
                IsMainTabEnabled = true;
            }
        }

        /// <summary>
        /// Can be called from any thread; the add is moved to the dispatcher so the bound
        /// collection changes on the UI thread.
        /// </summary>
        public void SendMessageToLog(string message, DeviceFlashStatus status)
        {
            RunContextUI(() => Loggs.Add(new LogModel()
            {
                Message = message,
                Status = status
            }));
        }

        /// <summary>
        /// Restores the last port and speed. With no saved port it takes the last name in the
        /// sorted list, for example COM3 from COM1 and COM3. With no saved speed it uses 9600. A
        /// saved speed that did not parse comes back as 0 and is used as is.
        /// </summary>
        internal void HandleActivation()
        {
            var lastPort = ApplicationSettings.GetLastComPort();
            if (string.IsNullOrEmpty(lastPort))
            {
                PortName = Ports.LastOrDefault();
            }
            else
            {
                PortName = lastPort;
            }

            var lastSpeed = ApplicationSettings.GetSpeedComPort();
            if (lastSpeed != null)
            {
                Baudrate = (int)lastSpeed;
            }
            else
            {
                Baudrate = 9600;
            }
        }

        /// <summary>
        /// Reads the device address. uint.MaxValue marks no answer and clears the serial number.
        /// Any other value becomes the serial number in decimal, for example 4660 gives "4660".
        /// </summary>
        private async Task<bool> CheckedDeviceAsync(SlaveDevice device)
        {
            var value = await NetworkUtilities.ReadDeviceAddressAsync(device);
            if (value == uint.MaxValue)
            {
                device.SerialNumber = string.Empty;

                return false;
            }

            device.SerialNumber = $"{value}";
            return true;
        }

        /// <summary>
        /// Registers on the device the group NAME_GROUP_CURRENT that ParamAboutLoadAction reads:
        /// the variables of its Parameters group, then those of its CurrentValue group. A group
        /// already registered under that name is replaced.
        /// </summary>
        private void InitDeviceCurrentGroup(SlaveDevice device)
        {
            var group = new GroupOfVariables(NAME_GROUP_CURRENT);
            foreach (var groupType in new[] { MainGroupsOfVariables.Parameters, MainGroupsOfVariables.CurrentValue })
            {
                var source = SlaveDeviceUtilites.GetGroupOfVariables(groupType, device);
                if (source != null)
                {
                    group.AddRange(source.ToList());
                }
            }

            device.GroupOfVariables.Remove(NAME_GROUP_CURRENT);
            SlaveDeviceUtilites.AddGroupOfVariable(group, device);
        }

        /// <summary>
        /// Reads the variables of the NAME_GROUP_CURRENT group one by one into AboutDeviceParams,
        /// as name, value and unit. A variable that fails is logged and listed without a value; a
        /// device that does not answer ends the read.
        /// </summary>
        public async Task ParamAboutLoadAction()
        {
            // Device is copied to a local so every read below uses the same object even if Device
            // is reassigned meanwhile.
            var device = Device;
            var group = SlaveDeviceUtilites.GetGroupOfVariables(NAME_GROUP_CURRENT, device);
            if (group == null)
            {
                SendMessageToLog("Ошибка: Не удалось получить параметры устройства!", DeviceFlashStatus.Error);
                return;
            }

            // Cleared only after the group is found, so a missing group leaves the previous list
            // shown.
            AboutDeviceParams.Clear();
            SendMessageToLog("Чтение параметров устройства...", DeviceFlashStatus.Info);

            var isAllRead = true;
            foreach (var variable in group)
            {
                // The synchronous GetValue runs on a pool thread, so the caller's thread is not
                // held during each exchange.
                var result = await Task.Run(() => Variable.GetValue(device, variable));
                // These two statuses stop the loop: the rows added so far stay, and no summary
                // message is logged.
                if (result.ResultStatus == TransactionResult.NoAnswer || result.ResultStatus == TransactionResult.ChannelNotReady)
                {
                    SendMessageToLog($"Ошибка: Устройство не отвечает! Статус: {result.ResultStatus}", DeviceFlashStatus.Error);
                    return;
                }

                if (!result.IsSuccessfully)
                {
                    isAllRead = false;
                    SendMessageToLog($"Ошибка при чтении параметра: {variable.Name} - Статус: {result.ResultStatus}!", DeviceFlashStatus.Error);
                }

                // A failed variable still gets a row with an empty value, keeping one row per
                // variable read.
                AboutDeviceParams.Add(new ParamModel
                {
                    Name = variable.Name,
                    Value = result.IsSuccessfully ? variable.GetMathValueToString() : string.Empty,
                    MeasUnit = variable.MeasUnitStr
                });
            }

            if (isAllRead)
            {
                SendMessageToLog("Параметры устройства считаны!", DeviceFlashStatus.Success);
            }
            else
            {
                SendMessageToLog("Параметры устройства считаны не полностью!", DeviceFlashStatus.Warring);
            }
        }

        /// <summary>
        /// Runs the callback at once on the dispatcher thread; on other threads it is invoked
        /// on the dispatcher thread.
        /// </summary>
        private void RunContextUI(Action callback)
        {
            if (App.Current.Dispatcher.Thread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId)
            {
                callback?.Invoke();
            }
            else
            {
                App.Current.Dispatcher.Invoke(() => callback?.Invoke());
            }
        }

        /// <summary>
        /// An empty header leaves only the application name and version in the title.
        /// </summary>
        private void SetTitle(string header = "")
        {
            if (string.IsNullOrEmpty(header))
            {
                Title = $"Смотритель {VERSION}";
            }
            else
            {
                Title = $"Смотритель {VERSION} - {header}";
            }
        }

        #region EsiaTab

        [Reactive]
        public ObservableCollection<ArchivedParamModel> ArchivedParams { get; set; }

        /// <summary>
        /// A zero-based index: ReadArchiveActionAsync adds 1 to get the period type, and
        /// GetArchiveTypeName maps 0, 1 and 2 to the CSV type names.
        /// </summary>
        [Reactive]
        public int ArchiveTypeIndex { get; set; }

        [Reactive]
        public DateTime StartTime { get; set; }

        [Reactive]
        public DateTime EndTime { get; set; }

        [Reactive]
        public int MaxProgress { get; set; }

        [Reactive]
        public int ValueProgress { get; set; }

        [Reactive]
        public bool IsVisibilityProgressBar { get; set; }

        [Reactive]
        public bool IsRunningReadArchive { get; set; }

        [Reactive]
        public bool IsBtnCanselEnabled { get; set; }

        /// <summary>
        /// Filled by ReadArchiveActionAsync and written out by SaveArchiveAction.
        /// </summary>
        public ObservableCollection<ArchiveGroupParamModel> ArchiveGroupParams { get; }

        public ReactiveCommand<Unit, Unit> ReadArchiveCommand
            => ReactiveCommand.CreateFromTask(ReadArchiveActionAsync);

        public ReactiveCommand<Unit, Unit> CancelReadArchiveCommand
            => ReactiveCommand.Create(CanselArchiveAction);
       

        public ReactiveCommand<Unit, Unit> SaveArchiveCommand
            => ReactiveCommand.Create(SaveArchiveAction);

        public async Task ReadArchiveActionAsync()
        {
            // Every return inside the try, like an exception, still runs the finally block, which
            // hides the progress bar and resets progress to 0.
            try
            {
                // A new source for each read, so a cancel of an earlier read does not affect this
                // one.
                _cancelTokenSource = new CancellationTokenSource();
                var token = _cancelTokenSource.Token;
                ArchiveGroupParams.Clear();
                IsBtnCanselEnabled = true;
                IsVisibilityProgressBar = true;
                IsRunningReadArchive = true;

                var timeSlaveVar = DeviceHelper.GetVariableOrDefault<SlaveVarDateTime>(Device, UniversalDeviceManager.VariableIdentification.VariableName.DATE_TIME);
                if (timeSlaveVar == null)
                {
                    SendMessageToLog("Ошибка: Не удалось получить параметр времени устройства!", DeviceFlashStatus.Error);
                    return;
                }

                // If the device time cannot be read, the read ends before any archive request.
                var timeResult = await Variable.GetValueAsync(Device, timeSlaveVar);
                if (!timeResult.IsSuccessfully)
                {
                    SendMessageToLog("Ошибка: Не удалось установить время устройства! " + $"{timeResult.ResultStatus}", DeviceFlashStatus.Error);
                    return;
                }


                var dateTimeDevice = timeResult.Value;
                // The device clock bounds the range: an end after it, for example 14:00 against a
                // device time of 13:30, is moved back to 13:30 and logged.
                if (EndTime > dateTimeDevice)
                {
                    SendMessageToLog($"Текущее время устройства: {dateTimeDevice:G}\nВремя конца диапазона скорректировано: (Старая дата: {EndTime:G} - " +
                        $"Новая дата: {dateTimeDevice:G})", DeviceFlashStatus.Warring);
                    EndTime = dateTimeDevice;
                }

                // Index 0 becomes period type 1, index 1 becomes 2, and so on.
                var peritodType = (VariablePeriodType)(ArchiveTypeIndex + 1);

                // The range is split into pieces, each fetched with one request; their count is
                // the progress maximum, so ValueProgress reaches it after the last piece.
                var lstModels = ArchiveArgForTask.ArchiveSplitPeriods(peritodType, StartTime, EndTime, 5);

                MaxProgress = lstModels.Count;

                SendMessageToLog($"Чтение архивных данных! Тип: {peritodType.GetDescription()} - " +
                    $"Начало: {StartTime:G} - Конец: {EndTime:G}", DeviceFlashStatus.Info);

                var readVariables = ArchivedParams.Where(r => r.IsVariable).ToList();
                // An empty selection is only reported; the pieces are still requested with no
                // variables.
                if(!readVariables.Any())
                {
                    SendMessageToLog($"Не выбраны параметры архивных данных!", DeviceFlashStatus.Info);
                }

                foreach (var item in lstModels)
                {
                    // Cancellation is seen only between pieces; a request already sent runs to its
                    // end.
                    if (token.IsCancellationRequested)
                    {
                        SendMessageToLog("Чтение архивных данных прервано!", DeviceFlashStatus.Warring);
                        return;
                    }

                    var transResult = await AppDeviceHelper.ReadDeviceArchiveAsync(Device, peritodType, readVariables, item.DateStart, item.DateEnd);
                    // A missing archive type is logged and then ends the read through the check
                    // below; any other result except Done ends it without a message.
                    if (transResult.TransactionResult == TransactionResult.ArchTypeMissingError)
                    {

                        SendMessageToLog("Архив не считан!\nАрхивов некоторых типов нет в устройстве.", DeviceFlashStatus.Error);
                    }

                    if (transResult.TransactionResult != TransactionResult.Done)
                    {
                        return;
                    }

                    // Results are appended in the order the pieces are read, so a read that ends
                    // early keeps what came before it.
                    transResult.Values.ForEach(r =>
                    {
                        ArchiveGroupParams.Add(r);
                    });
                    
                    ValueProgress++;
                }

                SendMessageToLog("Архивные данные считаны!", DeviceFlashStatus.Success);

            }
            catch (Exception e)
            {
                SendMessageToLog($"Ошибка: {e.Message}!", DeviceFlashStatus.Error);
            }
            finally
            {
                IsVisibilityProgressBar = false;
                IsRunningReadArchive = false;
                ValueProgress = 0;
            }
        }

        /// <summary>
        /// Writes a header line and then one CSV line for each parameter of each archive entry
        /// read; nothing is written if the dialog is cancelled.
        /// </summary>
        public void SaveArchiveAction()
        {
            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "(*.csv)|*.csv",
                FileName = "Архивные данные"
            };


            // Show save file dialog box
            var result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                var res = new List<string>();

                res.Add("Тип архива,Время,Наименование,Значение,Ед. измерения");

                foreach(var arch in ArchiveGroupParams)
                {
                    foreach(var param in arch.Params)
                    {
                        // The type column comes from ArchiveTypeIndex as it is when saving, and
                        // values go through GetValue so a decimal comma cannot split a column.
                        res.Add($"{GetArchiveTypeName()},{arch.DateValue}," + param.Name + "," + GetValue(param.Value) + "," + param.MeasUnit);
                    }
                }

                // Lines are joined with the platform newline, with none after the last line, and
                // an existing file is overwritten.
                File.WriteAllText(dlg.FileName, string.Join(Environment.NewLine, res));
            }
        }

        /// <summary>
        /// Turns commas into dots, for example "12,5" into "12.5"; null or empty input is returned
        /// unchanged.
        /// </summary>
        private string GetValue(string val)
        {
            if(string.IsNullOrEmpty(val))
            {
                return val;
            }

            return val.Replace(",", ".");
        }

        /// <summary>
        /// Any index other than 0, 1 or 2 gives an empty type name.
        /// </summary>
        private string GetArchiveTypeName()
        {
            if (ArchiveTypeIndex == 0)
            {
                return "Час";
            }
            else if (ArchiveTypeIndex == 1)
            {
                return "День";
            }
            else if (ArchiveTypeIndex == 2)
            {
                return "Месяц";
            }

            return string.Empty;
        }

        /// <summary>
        /// Disables the cancel button and cancels the source of the latest read; the read loop
        /// stops at its next piece.
        /// </summary>
        public void CanselArchiveAction()
        {
            IsBtnCanselEnabled = false;
            _cancelTokenSource.Cancel();
            SendMessageToLog("Отмена чтения архивных данных...", DeviceFlashStatus.Info);
        }
        #endregion

        public ObservableCollection<Control> Components { get; }
    }
}

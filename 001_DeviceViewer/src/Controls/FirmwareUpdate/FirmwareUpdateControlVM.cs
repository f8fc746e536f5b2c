/*
 * View model for flashing a firmware file to a device. The host first calls InVisibility, which
 * stores the device that FlashAction later reads. ReviewAction fills PathFirmware from a file
 * dialog, and the flash command is enabled only once Password and PathFirmware pass its check.
 * FlashAction reads the file and runs DeviceTask.UpdateFremwareAsync with a fresh TaskProgress and
 * CancellationTokenSource, mirroring progress into MaxProgress and ValueProgress. Cancel signals
 * the current run's token, and results are logged through _appAssistant.
 */
using DeviceViewer.Models;
using Microsoft.Win32;
using System;
using System.IO;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using UniversalDeviceManager;


using UniversalDeviceManager.Devices;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace DeviceViewer.Controls.FirmwareUpdate
{
    public class FirmwareUpdateControlVM : ReactiveObject, IControlManager
    {
        public readonly IAppAssistant _appAssistant;
        /// <summary>
        /// Replaced at the start of every flash run, so Cancel acts on whichever source the latest
        /// run created.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Set only by InVisibility; FlashAction uses whatever device was last passed there,
        /// including null.
        /// </summary>
        private SlaveDevice? _device;
        private TaskProgress? _taskProgress;

        public FirmwareUpdateControlVM(IAppAssistant appAssistant)
        {
            // Progress starts as 0 of 1, the same idle values Cancel restores.
            MaxProgress = 1;
            _appAssistant = appAssistant;

            ReviewCommand = ReactiveCommand.Create(ReviewAction);
            // Example: Password "1" and PathFirmware "D:\fw\a.fw" enable flashing; an empty field,
            // or any character from Path.GetInvalidPathChars in the path, disables it. The check
            // is re-evaluated on every change of either property.
            var flashCanExecute = this.WhenAnyValue(
                x => x.Password,
                x => x.PathFirmware,
                (password, pathFirmware) => !string.IsNullOrEmpty(password) &&
                                            !string.IsNullOrEmpty(pathFirmware) &&
                                            pathFirmware.IndexOfAny(Path.GetInvalidPathChars()) == -1
            );
            // A ReactiveCommand also reports that it cannot execute while a run is in progress, so
            // a second flash can't start over the first.
            FlashCommand = ReactiveCommand.CreateFromTask(FlashAction, flashCanExecute);

            FlashCancelCommand = ReactiveCommand.Create(Cancel);
        }

        /// <summary>
        /// В подтверждение конфигурирование, отблокирует кнопку отмены
        /// </summary>
        [Reactive]
        public bool IsConfigurate { get; set; }

        [Reactive]
        public int MaxProgress { get; set; }
        [Reactive]
        public int ValueProgress { get; set; }

        [Reactive]
        public string Password { get; set; }

        [Reactive]
        public string PathFirmware { get; set; }

        public ReactiveCommand<Unit, Unit> ReviewCommand { get; }
        public ReactiveCommand<Unit, Unit> FlashCommand { get; }
        public ReactiveCommand<Unit, Unit> FlashCancelCommand { get; }

        private void ReviewAction()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Файл прошивки (*.fw)|*.fw";
            // ShowDialog returns false or null when the dialog is dismissed, which leaves
            // PathFirmware as it was.
            if (openFileDialog.ShowDialog() == true)
            {
                PathFirmware = openFileDialog.FileName;
            }
        }

        private void Cancel()
        {
            _cancellationTokenSource.Cancel();
            MaxProgress = 1;
            ValueProgress = 0;
        }

        private async Task FlashAction()
        {
            // The can-execute check only validates the path text, so whether the file exists is
            // checked here.
            if (!System.IO.File.Exists(PathFirmware))
            {
                _appAssistant.SendMessageToLog("Файл прошивки не найден!", DeviceFlashStatus.Warring);
                return;
            }

            if (_device is not BasicDevice device)
            {
                _appAssistant.SendMessageToLog("Обновление прошивки для данного типа устройства невозможно!", DeviceFlashStatus.Warring);
                return;
            }

            var firmware = System.IO.File.ReadAllBytes(PathFirmware);
            // A new TaskProgress is created for each run; its events write straight into the bound
            // progress properties.
            _taskProgress = new TaskProgress();
            _taskProgress.MaxProgressEvent += (o, e) => { MaxProgress = e.ProgressMax; };
            _taskProgress.ValueProgressEvent += (o, e) => { ValueProgress = e.Progress; };
            _cancellationTokenSource = new CancellationTokenSource();
            try
            {
                //Визуально блокируем кнопки
                IsConfigurate = true;

                _appAssistant.SendMessageToLog("Началось обновления прошивки устройства, это может занять несколько минут...", DeviceFlashStatus.Info);
                // A cancelled run normally comes back as TransactionResult.Cancelled and is logged as
                // a warning; a thrown OperationCanceledException is swallowed without a log entry.
                var r = await DeviceTask.UpdateFremwareAsync(device, firmware, Password, _taskProgress, _cancellationTokenSource.Token);

                // Results are mapped as follows: success is logged as success, Cancelled as a
                // warning, and any other status as an error naming ResultStatus.
                if (r.IsSuccessfully)
                    _appAssistant.SendMessageToLog("Прошивка устройства обновлена!", DeviceFlashStatus.Success);
                else
                if (r.ResultStatus == TransactionResult.Cancelled)
                    _appAssistant.SendMessageToLog($"Обновлении прошивки - отменино!", DeviceFlashStatus.Warring);
                else
                    _appAssistant.SendMessageToLog($"Ошибка при обновлении прошивки устройства! {r.ResultStatus}", DeviceFlashStatus.Error);
            }
            catch (OperationCanceledException)
            {

            }
            finally
            {
                // Runs on every exit from the try, including exceptions other than cancellation
                // that propagate, so the buttons always unlock.
                IsConfigurate = false;
            }

        }

        /// <summary>
        /// Stores the device even when it is null or not a BasicDevice, then returns true only for
        /// a BasicDevice.
        /// </summary>
        public bool InVisibility(SlaveDevice device)
        {
            _device = device;
            if (_device == null)
                return false;
            return _device is BasicDevice;
        }
    }
}

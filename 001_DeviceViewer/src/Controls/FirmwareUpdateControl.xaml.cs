/*
 * Code-behind for the firmware update view that resolves its view model from IocKernel and sets it
 * as the data context for the view's bindings.
 */
using System.Windows.Controls;
using DeviceViewer.Controls.FirmwareUpdate;
using DeviceViewer.Infrastructure.Ninject;
using ReactiveUI;

namespace DeviceViewer.Controls
{
    /// <summary>
    /// Логика взаимодействия для FirmwareUpdateControl.xaml
    /// </summary>
    public partial class FirmwareUpdateControl : ReactiveUserControl<FirmwareUpdateControlVM>
    {
        public FirmwareUpdateControl()
        {
            InitializeComponent();
            // IocKernel.Initialize must have run before this control is built, because Get uses
            // the kernel field without a null check.
            ViewModel = IocKernel.Get<FirmwareUpdateControlVM>();
            DataContext = ViewModel;
        }
    }
}

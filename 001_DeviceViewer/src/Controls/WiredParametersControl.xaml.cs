/*
 * Code-behind for the wired parameters view that gets its view model from IocKernel and assigns it
 * as the data context for bindings.
 */
using System.Windows.Controls;
using DeviceViewer.Controls.WiredParameters;
using DeviceViewer.Infrastructure.Ninject;
using ReactiveUI;

namespace DeviceViewer.Controls
{
    /// <summary>
    /// Логика взаимодействия для WiredParametersControl.xaml
    /// </summary>
    public partial class WiredParametersControl : ReactiveUserControl<WiredParametersControlVM>
    {
        public WiredParametersControl()
        {
            InitializeComponent();
            // IocKernel.Initialize must already have run, or Get fails on the unset kernel.
            ViewModel = IocKernel.Get<WiredParametersControlVM>();
            DataContext = ViewModel;
        }
    }
}

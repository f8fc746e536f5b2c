/*
 * Code-behind for the NB-IoT view that takes its view model from IocKernel and uses it as the
 * binding data context.
 */
using System.Windows.Controls;
using DeviceViewer.Controls.NbIot;
using DeviceViewer.Infrastructure.Ninject;
using ReactiveUI;

namespace DeviceViewer.Controls
{
    /// <summary>
    /// Логика взаимодействия для NbIotControl.xaml
    /// </summary>
    public partial class NbIotControl : ReactiveUserControl<NbIotControlVM>
    {
        public NbIotControl()
        {
            InitializeComponent();
            // Resolving here needs IocKernel.Initialize to have run before construction.
            ViewModel = IocKernel.Get<NbIotControlVM>();
            DataContext = ViewModel;
        }
    }
}

using System.Windows;
using DeviceViewer.Infrastructure.Ninject;

namespace DeviceViewer
{
    /// <summary>
    /// Логика взаимодействия для App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The kernel is set up before the main window, whose view models are resolved through it.
        /// </summary>
        private void OnStartup(object sender, StartupEventArgs e)
        {
            IocKernel.Initialize();
            new Views.MainWindow().Show();
        }
    }
}

/*
 * Main window resolves its view model from the kernel and uses it as both ViewModel and
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using DeviceViewer.Infrastructure.Ninject;
using DeviceViewer.ViewModels;
using ReactiveUI;

namespace DeviceViewer.Views
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow :ReactiveWindow<MainWindowVM>
  {
    public MainWindow()
    {
      InitializeComponent();
      this.DataContext = this.ViewModel = IocKernel.Get<MainWindowVM>();

      // Calls HandleActivation each time the window is activated.
      this.WhenActivated(d => this.ViewModel.HandleActivation());
    }
  }
}

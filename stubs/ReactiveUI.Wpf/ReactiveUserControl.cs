// Stand-in for ReactiveUI.WPF's ReactiveUserControl<TViewModel>: it lets 001_DeviceViewer compile
// where the real package is not served (Linux). Only the members the viewer calls are here. The
// real package's platform registrations (view activation, the WPF main-thread scheduler) are not,
// so the viewer is built against this stand-in but is run with the real package (Windows).

using System.Windows;
using System.Windows.Controls;

namespace ReactiveUI
{
    /// <summary>
    /// A UserControl that is the view of a TViewModel; ViewModel is a dependency property.
    /// </summary>
    public class ReactiveUserControl<TViewModel> : UserControl, IViewFor<TViewModel>
        where TViewModel : class
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            nameof(ViewModel), typeof(TViewModel), typeof(ReactiveUserControl<TViewModel>), new PropertyMetadata(null));

        public TViewModel ViewModel
        {
            get => (TViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }
    }
}

/*
 * A WPF dialog window with a message label and a progress bar, centred on the window stored as
 * "MainWindow" in ParameterBus. When it loads, it asks MessageBus to localize it and then switches
 * the bar to indeterminate mode. setMessage changes the label, and setProgress pushes a value into
 * the bar through the window's dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using telrara.Buses;

namespace telrara.Controls
{
    /// <summary>
    /// Interaction logic for InfinityProgressDialog.xaml
    /// </summary>
    public partial class InfinityProgressDialog : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        public int Progress
        {
            get;
            set;
        }

        public InfinityProgressDialog()
        {
            InitializeComponent();
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // CenterOwner only has an effect once an Owner is set, and the Owner is fetched here
            // from the parameter bus.
            Owner = ParameterBus.getParameter<Window>("MainWindow");
            DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MessageBus.sendQuery((int)telrara.Info.QueryCode.LOCALIZE_WINDOW, "Window", this);
            // While IsIndeterminate is true, the bar shows a running animation instead of filling
            // to its Value.
            pbrProgress.IsIndeterminate = true;
        }

        public void setMessage(string message)
        {
            lblMessage.Content = message;
        }

        private delegate void UpdateProgressBarDelegate(System.Windows.DependencyProperty dp, Object value);
        public void setProgress(int progress)
        {
            // RangeBase.ValueProperty is typed double, so the int is widened first; SetValue with
            // a boxed int would be rejected.
            double dblProgress = progress;
            UpdateProgressBarDelegate updProgress = new UpdateProgressBarDelegate(pbrProgress.SetValue);
            // Invoke waits until the set has run on the UI thread at Background priority, so
            // workers can report progress without touching the control directly.
            Dispatcher.Invoke(updProgress, DispatcherPriority.Background, new object[] { System.Windows.Controls.Primitives.RangeBase.ValueProperty, dblProgress });
        }
    }
}

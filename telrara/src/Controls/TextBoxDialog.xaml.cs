/*
 * A WPF dialog that shows a growing text log, centred on the main window taken from ParameterBus
 * and localized through MessageBus when it loads. addText can be called from any thread. Off the
 * UI thread, it re-posts itself through the text box's dispatcher and returns at once, so the text
 * appears after the call but calls still arrive in posting order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using telrara.Buses;

namespace telrara.Controls
{
    /// <summary>
    /// Interaction logic for TextBoxDialog.xaml
    /// </summary>
    public partial class TextBoxDialog : Window, INotifyPropertyChanged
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

        public TextBoxDialog()
        {
            InitializeComponent();
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            Owner = ParameterBus.getParameter<Window>("MainWindow");
            DataContext = this;
        }

        public void addText(string text)
        {
            if (!txtText.Dispatcher.CheckAccess())
            {
                // BeginInvoke queues the call without waiting, and the return keeps the calling
                // thread from touching the control.
                txtText.Dispatcher.BeginInvoke((Action<string>)addText, new string[] { text } );
                return;
            }

            /* append text, preserve lines like in other editors */
            txtText.AppendText(text+System.Environment.NewLine);
            // Each call adds a trailing newline, so addText("a") then addText("b") gives two
            // lines. Scrolling keeps the newest one in view.
            txtText.ScrollToEnd();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MessageBus.sendQuery((int)telrara.Info.QueryCode.LOCALIZE_WINDOW, "Window", this);
        }
    }
}

/*
 * Asks for one password in a dialog centred over the main window taken from the parameter bus. On
 * load it localizes itself and focuses the password box. The button closes with a true result
 * without checking the entry, and the caller reads Password afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using telrara.Buses;

namespace bravobex.Controls
{
    /// <summary>
    /// Interaction logic for BRAVOBEXUnlockDialog.xaml
    /// </summary>
    public partial class BRAVOBEXUnlockDialog : Window
    {
        public BRAVOBEXUnlockDialog()
        {
            InitializeComponent();
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.Owner = ParameterBus.getParameter<Window>("MainWindow", null);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MessageBus.sendQuery((int)telrara.Info.QueryCode.LOCALIZE_WINDOW, "Window", this);
            this.txtPass.Focus();
        }

        public string Password
        {
            get { return this.txtPass.Password; }
            set { this.txtPass.Password = value; }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}

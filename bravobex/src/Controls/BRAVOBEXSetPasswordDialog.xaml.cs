/*
 * Collects a new password typed twice, in a dialog centred over the main window taken from the
 * parameter bus. The Password setter fills both boxes, so a preset value already matches. The
 * button closes with a true result only when the two entries are equal. Otherwise it shows a
 * localized message and keeps the dialog open.
 */
using System.Windows;
using System.Windows.Controls;
using telrara.Buses;

namespace bravobex.Controls
{
    /// <summary>
    /// Interaction logic for BRAVOBEXSetPasswordDialog.xaml
    /// </summary>
    public partial class BRAVOBEXSetPasswordDialog : Window
    {
        public BRAVOBEXSetPasswordDialog()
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
            set { this.txtPass.Password = value; this.txtConfirmPass.Password = value; }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string p1 = this.txtPass.Password;
            string p2 = this.txtConfirmPass.Password;
            // This is ordinal string equality, so any difference in case or whitespace counts as a
            // mismatch.
            if (p1 != p2)
            {
                MessageBox.Show(LocalizerBus.getL("PasswordsAreNotEquals"));
                return;
            }

            this.DialogResult = true;
            this.Close();
        }
    }
}

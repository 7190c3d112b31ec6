/*
 * Shows an about box centred over the main window, which it takes from the parameter bus. On load
 * it asks the message bus to localize the window and shows the program version. The button closes
 * the box with a true result.
 */
using System.Windows;
using System.Windows.Controls;
using telrara.Buses;

namespace bravobex.Controls
{
    /// <summary>
    /// Interaction logic for BRAVOBEXAboutDialog.xaml
    /// </summary>
    public partial class BRAVOBEXAboutDialog : Window
    {
        public BRAVOBEXAboutDialog()
        {
            InitializeComponent();
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.Owner = ParameterBus.getParameter<Window>("MainWindow", null);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MessageBus.sendQuery((int)telrara.Info.QueryCode.LOCALIZE_WINDOW, "Window", this);
            // If the version parameter is absent, the empty-string default leaves the label
            // showing just "v".
            string verStr = "v" + ParameterBus.getParameter<string>("ProgramVersionString", "");
            this.lblVersion.Content = verStr;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}

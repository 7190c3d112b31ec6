/*
 * An update prompt that centres on the main window and records which of three answers the user
 * chose before closing. Callers show it, then read getDialogResult; closing it any other way keeps
 * the default, REPEAT_LATER.
 */
using telrara.Buses;
using System.Windows;

namespace telrara.Controls
{
	/// <summary>
	/// Interaction logic for UpdatesDialog.xaml
	/// </summary>
	public partial class UpdatesDialog : Window
	{
		public enum UpdatesDialogResult
		{
			DOWNLOAD_AND_INSTALL,
			REPEAT_LATER,
			SKIP_VERSION
		};

		/// <summary>
		/// Defaults to REPEAT_LATER, so a window closed without a button press defers the update.
		/// </summary>
		UpdatesDialogResult _dialogResult = UpdatesDialogResult.REPEAT_LATER;

		public UpdatesDialog()
		{
			InitializeComponent();
			this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

			this.Owner = ParameterBus.getParameter<Window>("MainWindow", null);

			DataContext = this;
		}

		void Window_Loaded(object sender, RoutedEventArgs e)
		{
			MessageBus.sendQuery((int)telrara.Info.QueryCode.LOCALIZE_WINDOW, "Window", this);
		}

        public void setVersion(string version)
        {
			// Prefixes the localized "Version" text, so "x" shows as "<localized Version>: x".
			lblVersion.Content = LocalizerBus.getL("Version") + ": " + version;
        }

        public UpdatesDialogResult getDialogResult()
        {
			return _dialogResult;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnInstall_Click(object sender, RoutedEventArgs e)
        {
			// The result is set before Close so it is in place when the caller reads it.
			_dialogResult = UpdatesDialogResult.DOWNLOAD_AND_INSTALL;
			Close();
        }

        private void btnLater_Click(object sender, RoutedEventArgs e)
        {
			_dialogResult = UpdatesDialogResult.REPEAT_LATER;
			Close();
		}

        private void btnSkip_Click(object sender, RoutedEventArgs e)
        {
			_dialogResult = UpdatesDialogResult.SKIP_VERSION;
			Close();
		}
    }
}

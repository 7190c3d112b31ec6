/*
 * A modal progress window that centres on the main window, asks for its own localization once
 * loaded, and shows a message label and a progress bar that callers update. setProgress goes
 * through the dispatcher, while setMessage writes the label directly and so needs the dialog's own
 * thread.
 */
using telrara.Buses;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace telrara.Controls
{
	/// <summary>
	/// Interaction logic for ProgressDialog.xaml
	/// </summary>
	public partial class ProgressDialog : Window
	{
		#region NotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
				handler(this, e);
			}
		}

		#endregion NotifyPropertyChanged

		public ProgressDialog()
		{
			InitializeComponent();
			this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

			// Looks up the window registered under "MainWindow", passing null as the fallback, so
			// the dialog can centre on it.
			this.Owner = ParameterBus.getParameter<Window>("MainWindow", null);

			DataContext = this;
		}
		
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Localization is requested on Loaded and is handed the window itself.
			MessageBus.sendQuery((int)telrara.Info.QueryCode.LOCALIZE_WINDOW, "Window", this);
		}

        public void setMessage(string message)
        {
			lblMessage.Content = message;
        }

        public void setProgress(int progress)
        {
			double currentProgress = (double)progress;
			UpdateProgressBarDelegate updatePbr = new UpdateProgressBarDelegate(pbrProgress.SetValue);
			// Invoke runs SetValue on the dialog's dispatcher at Background priority and waits for
			// it to finish, so a worker thread can report progress.
			Dispatcher.Invoke(updatePbr, System.Windows.Threading.DispatcherPriority.Background, new Object[] { ProgressBar.ValueProperty, currentProgress });
        }

		private delegate void UpdateProgressBarDelegate(DependencyProperty dp, Object value);

		public int Progress
		{
			get;
			set;
		}
	}
}

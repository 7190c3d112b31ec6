using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using telrara.Buses;
using telrara.Info;
using telrara.Objects;

namespace telrara.Controls.Dialogs
{
	/// <summary>
	/// Choice of one "name - value" pair of a DB3 table (CSelectDBPropery.getDB of DBFilePath).
	/// Result holds the chosen pair after ShowDialog returns true.
	/// </summary>
	public partial class DBDialogWindow : Window
	{
		public DBDialogWindow()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Path of the DB3 table, relative to the program folder.
		/// </summary>
		public string DBFilePath { get; set; }

		public KeyValuePair<string, double> Result { get; private set; }

		public DBDialogWindow getDBDialog()
		{
			return this;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Localizes the window's captions, as the other dialogs do.
			MessageBus.sendQuery((int)QueryCode.LOCALIZE_WINDOW, "Window", this);
			lstValues.ItemsSource = CSelectDBPropery.getDB(DBFilePath);
		}

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			accept();
		}

		private void lstValues_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			accept();
		}

		// Nothing selected keeps the dialog open.
		private void accept()
		{
			if (lstValues.SelectedItem == null)
				return;

			Result = (KeyValuePair<string, double>)lstValues.SelectedItem;
			DialogResult = true;
		}
	}
}

/*
 * A folder-path editor that mirrors the file-path editor but picks folders with the Windows Forms
 * FolderBrowserDialog. Enter in the text box or an accepted browse parses the path into the linked
 * property and reports a user change. Unlinked it shows empty text, disabled.
 */
using telrara.Objects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace telrara.Controls.PropertyEditors
{
	/// <summary>
	/// Interaction logic for FolderPathPropertyEditor.xaml
	/// </summary>
	public partial class FolderPathPropertyEditor : UserControl, IPropertyEditor
	{
		private IProperty _linkedProperty;
		
		public FolderPathPropertyEditor()
		{
			InitializeComponent();
			this.DataContext = this;
		}

		#region IPropertyEditor Members ------------------------------------

		public IProperty LinkedProperty
		{
			get { return _linkedProperty;  }
			set	{ this._linkedProperty = value; 	}
		}

		public string PropertyName
		{
			get { return _linkedProperty == null ? string.Empty : _linkedProperty.DisplayName;	}
		}

		public string Value
		{
			get { return _linkedProperty == null ? string.Empty : _linkedProperty.ToString(); }
			set
			{
				string propValue = value;
				if (_linkedProperty != null)
				{
					// Parse runs before onValueChangedByUser, so handlers read the new folder.
					_linkedProperty.parse(propValue);
					_linkedProperty.onValueChangedByUser();
				}
			}
		}

		public bool IsPropertyEnabled
		{
			get { return _linkedProperty == null ? false : !_linkedProperty.IsReadOnly; }
		}

		public double WidthEditField
		{
			get { return _linkedProperty == null ? -1 : _linkedProperty.WidthEditField; }
		}
		#endregion

		private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Return)
				return;

			TextBox tb = sender as TextBox;
			if (tb != null)
			{
				this.Value = tb.Text;
			}
		}

		private void btnBrowse_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.FolderBrowserDialog func;
			func = new System.Windows.Forms.FolderBrowserDialog();

			var path = txtPath.Text;
			// The browser opens at whatever the text box currently holds.
			func.SelectedPath = path;

			// Anything but OK, such as Cancel, returns with nothing changed.
			if (func.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}

			// The box is updated directly as well as the property.
			txtPath.Text = func.SelectedPath;
			this.Value = func.SelectedPath;
		}
	}
}

/*
 * A path text box plus browse button that stores a file path in the linked property. Both Enter
 * and a chosen file pass the text through parse and then report a user change. The displayed Value
 * comes from the property's ToString.
 */
using telrara.Objects;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace telrara.Controls.PropertyEditors
{
	/// <summary>
	/// Interaction logic for FilePathPropertyEditor.xaml
	/// </summary>
	public partial class FilePathPropertyEditor : UserControl, IPropertyEditor
	{
		private IProperty _linkedProperty;
		
		public FilePathPropertyEditor()
		{
			InitializeComponent();
			this.DataContext = this;
		}

		#region IPropertyEditor Members ------------------------------------

		public IProperty LinkedProperty
		{
			get { return _linkedProperty;  }
			set	{ _linkedProperty = value; 	}
		}

		public string PropertyName
		{
			get { return _linkedProperty == null ? string.Empty : _linkedProperty.DisplayName; }
		}

		public string Value
		{
			// Reads back the property's string form, not the raw text typed.
			get { return _linkedProperty == null ? string.Empty : _linkedProperty.ToString(); }
			set
			{
				string propValue = value;
				if (_linkedProperty != null)
				{
					// Parsing happens before the user-change report so listeners see the parsed
					// value.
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
			string dir = string.Empty;
			string currentPath = txtPath.Text;
			if (!string.IsNullOrWhiteSpace(currentPath))
			{
			    // GetDirectoryName throws on malformed paths; the exception is swallowed and the
			    // dialog then opens with no starting directory.
			    try
			    {
				    dir = Path.GetDirectoryName(currentPath);
			    }
			    catch (Exception)
			    {
			    }
			}
			
			var func = new Microsoft.Win32.OpenFileDialog();

			func.InitialDirectory = dir;
			func.FileName = currentPath;
				
			CFilePathProperty filePathProperty = _linkedProperty as CFilePathProperty;
			if(filePathProperty != null)
			{
				// Only a CFilePathProperty supplies a file-type filter; other properties leave the
				// dialog unfiltered.
				func.Filter = filePathProperty.Filter;			
			}

			// Cancelling leaves both the text box and the property as they were.
			if (func.ShowDialog() != true)
			{
				return;
			}

			// The text box is set as well, since the property is written through code, not through
			// the binding.
			txtPath.Text = func.FileName;
			this.Value = func.FileName;
		}
	}
}

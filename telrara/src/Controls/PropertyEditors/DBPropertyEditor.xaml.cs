/*
 * Edits a numeric value chosen from a database, either typed into a text box or picked in
 * DBDialogWindow. Everything is kept as a key/value pair in the linked property, which must be a
 * CSelectDBPropery for the casts in Value to succeed. ValueProperty is the plain double face of
 * that pair. Writes through Value raise a change notice for ValueProperty so the bound text
 * refreshes.
 */
using telrara.Common;
using telrara.Controls.Dialogs;
using telrara.Objects;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace telrara.Controls.PropertyEditors
{
	/// <summary>
	/// Interaction logic for DBPropertyEditor.xaml
	/// </summary>
	public partial class DBPropertyEditor : UserControl, IPropertyEditor, INotifyPropertyChanged
	{
		IProperty _linkedProperty;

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
 
 		public DBPropertyEditor()
		{
			InitializeComponent();
			this.DataContext = this;
		}

		#region IPropertyEditor Members ------------------------------------

		public IProperty LinkedProperty
		{
			get { return _linkedProperty;  }
			set {   _linkedProperty = value;	}
		}

		public string PropertyName
		{
			get { return _linkedProperty == null ? string.Empty : _linkedProperty.DisplayName; }
		}
            
		/// <summary>
		/// Typed numbers carry an empty key, so only the double is kept, e.g. 2.5 becomes ("",
		/// 2.5).
		/// </summary>
		public double ValueProperty
		{
			get            
			{
				return this.Value.Value;
			}
			set
			{
				this.Value = new KeyValuePair<string,double>("", value);
			}
		}

		public KeyValuePair<string,double> Value
		{
			get
			{
				if (_linkedProperty != null)
				{
					return ((CSelectDBPropery)_linkedProperty).getValue();                    
				}
				else
				{
					// Unlinked, this is the default pair (null key, 0), so ValueProperty reads 0.
					return new KeyValuePair<string, double>();
				}
			}
			set
			{
				if (_linkedProperty != null)
				{
					((CSelectDBPropery)_linkedProperty).setValue(value);
					// Raised for ValueProperty, not Value, because the text box binds to the
					// double.
					OnPropertyChanged("ValueProperty");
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
			// Only Enter commits; text that TryStrToDouble rejects is ignored and leaves the value
			// unchanged.
			if (e.Key != Key.Return)
				return;

			TextBox tb = sender as TextBox;
			if (tb != null)
			{
				double d;
				if (CCommonFunctions.TryStrToDouble(tb.Text, out d))
				{
					this.Value = new KeyValuePair<string, double>("",d);
				}
			}
		}

		private void txtValue_LostFocus(object sender, RoutedEventArgs e)
		{
			double d;
			if (CCommonFunctions.TryStrToDouble(txtValue.Text, out d))
			{
				// Skips the write when the number is unchanged, so leaving the box unedited raises
				// no change notice.
				if(this.Value.Value != d)
				{
					this.Value = new KeyValuePair<string, double>("", d);
				}
			}
		}

		private void btnBrowse_Click(object sender, RoutedEventArgs e)
		{
			DBDialogWindow dlg;
			dlg = new DBDialogWindow();

			CSelectDBPropery prop = _linkedProperty as CSelectDBPropery;
			if (prop != null)
			{
				// The dialog starts at the property's database file when the property is of that
				// type.
				dlg.DBFilePath = prop.DBFilePath;
			}            
			
			if (dlg.ShowDialog() == true)
			{
				// Only an accepted dialog replaces the value, key included.
				this.Value = dlg.getDBDialog().Result;
			}
		}
	}
}

using telrara.Objects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace telrara.Controls.PropertyEditors
{
	/// <summary>
	/// Plain text editor of a property: the text is parsed into the property on Enter or when the
	/// box loses focus.
	/// </summary>
	public partial class PropertyEditor : UserControl, IPropertyEditor
	{
		private IProperty _linkedProperty;

		public PropertyEditor()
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
			get { return _linkedProperty == null ? string.Empty : _linkedProperty.ToFormattedString(); }
			set
			{
				if (_linkedProperty != null)
				{
					_linkedProperty.parse(value);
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

		private void txtValue_LostFocus(object sender, RoutedEventArgs e)
		{
			// Unchanged text is not parsed again.
			if (txtValue.Text != this.Value)
			{
				this.Value = txtValue.Text;
			}
		}
	}
}

using telrara.Objects;
using System.Collections.Generic;
using System.Windows.Controls;

namespace telrara.Controls.PropertyEditors
{
	/// <summary>
	/// Text of a CStringListProperty, typed or picked from its suggested Items.
	/// </summary>
	public partial class StringListPropertyEditor : UserControl, IPropertyEditor
	{
		private IProperty _linkedProperty;

		public StringListPropertyEditor()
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

		public List<string> Items
		{
			get
			{
				CStringListProperty stringListProperty = _linkedProperty as CStringListProperty;
				return stringListProperty == null ? null : stringListProperty.Items;
			}
		}

		public string Value
		{
			get { return _linkedProperty == null ? string.Empty : _linkedProperty.ToString(); }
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
	}
}

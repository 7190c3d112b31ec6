using telrara.Objects;
using System.Collections.Generic;
using System.Windows.Controls;

namespace telrara.Controls.PropertyEditors
{
	/// <summary>
	/// Choice of the linked object of a CComboBoxLinkProperty from its getObjectsList()
	/// (name - object pairs).
	/// </summary>
	public partial class ComboBoxLinkPropertyEditor : UserControl, IPropertyEditor
	{
		private IProperty _linkedProperty;

		public ComboBoxLinkPropertyEditor()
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

		public List<KeyValuePair<string, object>> Items
		{
			get
			{
				CComboBoxLinkProperty linkProperty = _linkedProperty as CComboBoxLinkProperty;
				return linkProperty == null ? null : linkProperty.getObjectsList();
			}
		}

		public object Value
		{
			get { return _linkedProperty == null ? null : _linkedProperty.getValueAsObject(); }
			set
			{
				if (_linkedProperty != null)
				{
					_linkedProperty.setValue(value);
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

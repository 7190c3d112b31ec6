using telrara.Objects;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace telrara.Controls.PropertyEditors
{
	/// <summary>
	/// Choice of one key from the Items of a CListSelectProperty or a CComboBoxProperty.
	/// </summary>
	public partial class ComboBoxPropertyEditor : UserControl, IPropertyEditor
	{
		private IProperty _linkedProperty;

		public ComboBoxPropertyEditor()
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

		/// <summary>
		/// The keys of the property's Items; empty when it has none.
		/// </summary>
		public List<string> Items
		{
			get
			{
				Dictionary<string, object> items = null;
				if (_linkedProperty is CListSelectProperty)
				{
					items = ((CListSelectProperty)_linkedProperty).Items;
				}
				else if (_linkedProperty is CComboBoxProperty)
				{
					items = ((CComboBoxProperty)_linkedProperty).Items;
				}
				return items == null ? new List<string>() : items.Keys.ToList();
			}
		}

		/// <summary>
		/// The selected key. A CComboBoxProperty stores the key with its item's value, a
		/// CListSelectProperty the key alone.
		/// </summary>
		public string Value
		{
			get
			{
				if (_linkedProperty is CComboBoxProperty)
				{
					return ((CComboBoxProperty)_linkedProperty).getValue().Key;
				}
				return _linkedProperty == null ? string.Empty : _linkedProperty.ToString();
			}
			set
			{
				if (_linkedProperty == null)
					return;

				CComboBoxProperty comboBoxProperty = _linkedProperty as CComboBoxProperty;
				if (comboBoxProperty != null)
				{
					object itemValue = null;
					if (value != null && comboBoxProperty.Items != null)
					{
						comboBoxProperty.Items.TryGetValue(value, out itemValue);
					}
					comboBoxProperty.setValue(new KeyValuePair<string, object>(value, itemValue));
				}
				else
				{
					_linkedProperty.setValue(value);
				}
				_linkedProperty.onValueChangedByUser();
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

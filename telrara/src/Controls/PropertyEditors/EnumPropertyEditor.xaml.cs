using telrara.Objects;
using System.Collections.Generic;
using System.Windows.Controls;

namespace telrara.Controls.PropertyEditors
{
	/// <summary>
	/// Choice of one item of an IListSelectProperty (Items, SelectedIndex), e.g. a CEnumProperty.
	/// </summary>
	public partial class EnumPropertyEditor : UserControl, IPropertyEditor
	{
		private IProperty _linkedProperty;

		public EnumPropertyEditor()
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
				IListSelectProperty listProperty = _linkedProperty as IListSelectProperty;
				return listProperty == null ? null : listProperty.Items;
			}
		}

		/// <summary>
		/// The selected index; -1 (nothing selected in the box) is not written back.
		/// </summary>
		public int Value
		{
			get
			{
				IListSelectProperty listProperty = _linkedProperty as IListSelectProperty;
				return listProperty == null ? -1 : listProperty.SelectedIndex;
			}
			set
			{
				IListSelectProperty listProperty = _linkedProperty as IListSelectProperty;
				if (listProperty != null && value >= 0)
				{
					listProperty.SelectedIndex = value;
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

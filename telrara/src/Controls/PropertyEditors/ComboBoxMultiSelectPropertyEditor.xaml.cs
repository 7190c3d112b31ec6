using telrara.Objects;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace telrara.Controls.PropertyEditors
{
	/// <summary>
	/// Choice of several keys from the Items of a CComboBoxMultiProperty; the property stores the
	/// selected keys.
	/// </summary>
	public partial class ComboBoxMultiSelectPropertyEditor : UserControl, IPropertyEditor
	{
		private IProperty _linkedProperty;
		private bool _isLoading;

		public ComboBoxMultiSelectPropertyEditor()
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
				CComboBoxMultiProperty multiProperty = _linkedProperty as CComboBoxMultiProperty;
				if (multiProperty == null || multiProperty.Items == null)
					return new List<string>();
				return multiProperty.Items.Keys.ToList();
			}
		}

		/// <summary>
		/// The selected keys.
		/// </summary>
		public Dictionary<string, object> Value
		{
			get
			{
				CComboBoxMultiProperty multiProperty = _linkedProperty as CComboBoxMultiProperty;
				return multiProperty == null ? null : multiProperty.getValue();
			}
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

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Shows the stored keys as selected without writing them back.
			_isLoading = true;
			lstValues.SelectedItems.Clear();
			Dictionary<string, object> selected = this.Value;
			if (selected != null)
			{
				foreach (string key in selected.Keys)
				{
					if (lstValues.Items.Contains(key))
						lstValues.SelectedItems.Add(key);
				}
			}
			_isLoading = false;
		}

		private void lstValues_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (_isLoading)
				return;

			Dictionary<string, object> selected = new Dictionary<string, object>();
			foreach (string key in lstValues.SelectedItems)
			{
				selected.Add(key, null);
			}
			this.Value = selected;
		}
	}
}

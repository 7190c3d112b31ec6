/*
 * A check-box editor bound to itself as DataContext, which reads and writes a boolean through the
 * linked property. With no linked property it shows an empty name, false, disabled and width -1.
 * Only a CProperty<bool> yields its real value.
 */
using telrara.Objects;
using System.Windows;
using System.Windows.Controls;

namespace telrara.Controls.PropertyEditors
{
	/// <summary>
	/// Interaction logic for BoolPropertyEditor.xaml
	/// </summary>
	public partial class BoolPropertyEditor : UserControl, IPropertyEditor
	{
		IProperty _linkedProperty;

		public BoolPropertyEditor()
		{
			InitializeComponent();
			this.DataContext = this;
		}

		#region IPropertyEditor Members ------------------------------------

		public IProperty LinkedProperty
		{
			get { return _linkedProperty;  }
			set
			{
				_linkedProperty = value;			    
			}
		}

		public string PropertyName
		{
			get 
			{
				if (_linkedProperty == null)
				{
					return string.Empty;
				}
				else
				{
					return _linkedProperty.DisplayName;
				}
			}
		}

		public bool Value
		{
			get
			{
				// Any other property type reads as false, even when linked.
				if (_linkedProperty is CProperty<bool>)
				{
					return ((CProperty<bool>)_linkedProperty).getValue();
				}
				else
				{
					return false;
				}
			}
			set
			{
				if (_linkedProperty != null)
				{
					// The value is stored first and only then reported as a user change, so
					// listeners see the new value.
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

		public ToolTip PropertyToolTip
		{
			get 
			{
				if (_linkedProperty == null)
				{
					return null;
				}
				else
				{
					string tooltip = _linkedProperty.ToolTip;
					// Blank or whitespace text yields no tooltip instead of an empty popup.
					if(string.IsNullOrWhiteSpace(tooltip))
					{
						return null;
					}
					else
					{
						ToolTip tt = new ToolTip(){
							Content = tooltip };
						return tt;
					}
				}
				
			}
		}
		#endregion
	}
}

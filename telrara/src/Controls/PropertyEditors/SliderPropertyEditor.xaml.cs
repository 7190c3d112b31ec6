/*
 * A slider editor that shows the linked limited property as a 0–100 position within its
 * MinValue..MaxValue range and maps slider moves back into that range. Properties that are not
 * ILimitedProperty read as 0 and ignore writes.
 */
using telrara.Common;
using telrara.Objects;
using System.Windows;
using System.Windows.Controls;

namespace telrara.Controls.PropertyEditors
{
	/// <summary>
	/// Interaction logic for SliderPropertyEditor.xaml
	/// </summary>
	public partial class SliderPropertyEditor : UserControl, IPropertyEditor
	{
		IProperty _linkedProperty;
		
		public SliderPropertyEditor()
		{
			InitializeComponent();
			this.DataContext = this;
		}

		#region IPropertyEditor Members ------------------------------------

		public IProperty LinkedProperty
		{
			get { return _linkedProperty;  }
			set	{ _linkedProperty = value;    }
		}

		public string PropertyName
		{
			get { return _linkedProperty == null ? string.Empty : _linkedProperty.DisplayName;	}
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

		public int Value
		{
			get
			{
				if (_linkedProperty is ILimitedProperty)
				{
					ILimitedProperty limProp = (ILimitedProperty)_linkedProperty;
					// The boxed value must be a double, else this unboxing cast throws.
					var currentValue = (double)limProp.getValueAsObject();
					var minValue = limProp.MinValue;
					var maxValue = limProp.MaxValue;
					// A range narrower than double.Epsilon would divide by zero, so it reads as 0.
					if ((maxValue - minValue) < double.Epsilon)
						return 0;

					// Percent of range, truncated: min 10, max 20, value 15 gives (15-10)/10*100 =
					// 50; min 0, max 3, value 1 gives 33.
					return (int)((currentValue - minValue) / (maxValue - minValue) * 100);
				}
				else
				{
					return 0;
				}
			}
			set
			{
				if (_linkedProperty is ILimitedProperty)
				{
					ILimitedProperty limProp = (ILimitedProperty)_linkedProperty;
					var minValue = limProp.MinValue;
					var maxValue = limProp.MaxValue;

					// Inverse mapping: 50 with min 10 and max 20 gives 10 + 0.5*10 = 15.
					var actual = minValue + (((double)value / 100) * (maxValue - minValue));
					limProp.setValue(actual);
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

		public double MinWidthEditField
		{
			get { return _linkedProperty == null ? 0 : _linkedProperty.MinWidthEditField; }
		}
		#endregion
	}
}

using System.Windows;
using System.Windows.Controls;

namespace telrara.Controls.PropertyEditors
{
	/// <summary>
	/// The property editors of one category, above a separating line (the Border named "border").
	/// </summary>
	public partial class PropertiesCategoryPanel : UserControl, ICategoryPanel
	{
		public PropertiesCategoryPanel()
		{
			InitializeComponent();
		}

		public void addPropertyEditor(UIElement propertyEditor)
		{
			stpEditors.Children.Add(propertyEditor);
		}

		public void clear()
		{
			stpEditors.Children.Clear();
		}
	}
}

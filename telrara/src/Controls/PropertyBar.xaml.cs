using System.Windows;
using System.Windows.Controls;
using telrara.Controls.PropertyEditors;

namespace telrara.Controls
{
	/// <summary>
	/// Property grid of the current object: a scrolled column of category panels (CPropertyView).
	/// </summary>
	public partial class PropertyBar : UserControl, IPropertyBar
	{
		public PropertyBar()
		{
			InitializeComponent();
		}

		public void addCategoryPanel(UIElement panel)
		{
			stpPanels.Children.Add(panel);
		}

		public void clear()
		{
			stpPanels.Children.Clear();
		}
	}
}

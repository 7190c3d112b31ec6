using System;
using System.Windows;
using System.Windows.Controls;

using telrara;
using telrara.Buses;
using telrara.Data;
using telrara.Objects;
using telrara.Views;


namespace bravobex.Views
{
	public class bravobexObjectpropertiesView : CPropertyView
	{
		public override void initialize()
		{
			base.initialize();

			base.addComponentName("pbrProperties");
			base.addComponentName("stpTopChartSettings");
		}


		public override bool isCreatable()
		{
			return true;
		}


		protected override UIElement getPropertyEditor(IProperty property)
		{
			UIElement editor = base.getPropertyEditor(property);
			// Falls back to EditorType, read as "assembly,class"; only the class part is used,
			// loaded via a null assembly name.
			if (editor == null && property.EditorType != null)
			{
				string[] editorSettings = property.EditorType.Split(',');
				string assembly = editorSettings[0];
				string className = editorSettings[1];
				editor = (UIElement)Activator.CreateInstance(null, className).Unwrap();
			}

			return editor;
		}


	}
}

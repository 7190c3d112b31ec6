/*
 * Property view that adds a fallback editor: when the base view supplies no editor, it builds one
 * by reflection from the property's EditorType string.
 */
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
			// Falls back to EditorType, read as "TypeName,Assembly" like the base view.
			if (editor == null && property.EditorType != null)
			{
				string[] editorSettings = property.EditorType.Split(',');
				string className = editorSettings[0];
				string assembly = editorSettings[1];
				// Activator takes the assembly name first, so "My.Editor,MyAsm" creates My.Editor
				// from MyAsm. The returned handle is unwrapped and cast to UIElement.
				editor = (UIElement)Activator.CreateInstance(assembly, className).Unwrap();
			}

			return editor;
		}


	}
}

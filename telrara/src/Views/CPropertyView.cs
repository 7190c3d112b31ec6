/*
 * Fills a PropertyBar with editors for the properties of the model cursor's current object. The
 * controller may link a PropertyBar and a StackPanel. The bar is rebuilt by updateProperties on
 * update, on a cursor change, and on an UPDATE_PROPERTY_VIEW message naming the current object.
 * Visible properties are grouped by category into new category panels, and each property gets an
 * editor chosen by getPropertyEditor and bound to it. The linked StackPanel is then moved into the
 * bar as its last panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;

using telrara.Buses;
using telrara.Executors;
using telrara.Objects;
using telrara.Controls;
using telrara.Controls.PropertyEditors;

namespace telrara.Views
{
    public abstract class CPropertyView: CCursorView
    {
        private PropertyBar _propertyBar;
        /// <summary>
        /// Extra content appended after the categories on each rebuild; it may start out inside a
        /// Grid.
        /// </summary>
        private StackPanel _additionalPanel;

        public override void initialize()
        {
            base.initialize();

            MessageBus.subscribeToMessage((int)telrara.Info.MessageCode.UPDATE_PROPERTY_VIEW, onUpdatePropertyView);
        }

        public override void linkWithControl(object control)
        {
            if(control is PropertyBar)
            {
                _propertyBar = control as PropertyBar;
            }
            else if (control is StackPanel)
            {
                _additionalPanel = control as StackPanel;
            }
        }

        public override void update()
        {
            base.update();

            updateProperties();
        }

        public override void onCursorChanged()
        {
            // Unlike update, this does not call the base method first.
            updateProperties();
        }

        protected void updateProperties()
        {
            if(_propertyBar == null)
                return;
                
            // Off the UI thread the rebuild is queued and this call returns at once.
            if(!_propertyBar.Dispatcher.CheckAccess()) {
                _propertyBar.Dispatcher.BeginInvoke(new Action(updateProperties));
                return;
            }       
        
            var obj = getCurrentObject();
            // The bar is cleared before the null check, so having no current object leaves it
            // empty.
            _propertyBar.clear();
            if(obj == null) {
                return;
            }
            
            var properties = obj.getProperties();
            if(properties.Length == 0) {
                return;
            }
            
            // Hidden properties are dropped and groups are sorted by category name, so categories
            // "B" and "A" show as A, then B.
            var groupedProperties = properties
				.Where(property => property.IsVisible)
                .GroupBy(property => property.Category)
                .OrderBy(group => group.Key);
            
            ICategoryPanel lastPanel = null;
            foreach(var group in groupedProperties) {
                // A fresh panel is made for each category. Editors are added to it only when it
                // implements ICategoryPanel.
                var categoryPanel = getCategoryPanel();
                _propertyBar.addCategoryPanel(categoryPanel);

                var lastPanelWrapper = categoryPanel as ICategoryPanel;
                if (lastPanelWrapper != null)
                {
                    lastPanel = lastPanelWrapper;
                }
                
                foreach(var property in group) {
                    var propertyEditor = getPropertyEditor(property);
                    
                    // An editor that does not implement IPropertyEditor is still created but is
                    // not bound to its property.
                    var propertyEditorWrapper = propertyEditor as IPropertyEditor;
                    if(propertyEditorWrapper != null) 
                    {
                        propertyEditorWrapper.LinkedProperty = property;
                    }

                    if(lastPanelWrapper != null)
                    {                        
                        lastPanelWrapper.addPropertyEditor(propertyEditor);
                    }
                }
            }
            // The last category panel loses its border: an element named "border" inside it, if it
            // is a Border, gets zero thickness.
            if (lastPanel != null)
            {
                var lastPanelUC = lastPanel as UserControl;
                if (lastPanelUC != null)
                {
                    var border = lastPanelUC.FindName("border");
                    Border borderElement = null;
                    if (border != null)
                    {
                        borderElement = border as Border;
                    }
                    if (borderElement != null)
                    {
                        borderElement.BorderThickness = new  System.Windows.Thickness();
                    }
                }
            }

            if (_additionalPanel != null)
            {
                // A WPF element can have only one parent, so the panel is taken out of a Grid
                // parent before it is added to the bar.
                if (_additionalPanel.Parent != _propertyBar)
                {
                    var grid = _additionalPanel.Parent as Grid;
                    if (grid != null)
                    {
                        grid.Children.Remove(_additionalPanel);
                    }
                }
                _propertyBar.addCategoryPanel(_additionalPanel);
            }
            
        }

        private UIElement getCategoryPanel()
        {
            return new PropertiesCategoryPanel();
        }

        /// <summary>
        /// The first matching test wins, so order matters when a property fits several; for
        /// example, a bool value type is checked before any property class.
        /// </summary>
        protected virtual UIElement getPropertyEditor(IProperty property)
        {
			if(property.EditorType != null) {
				UIElement control = null;
				try {
					// EditorType holds a type name and an assembly name separated by a comma:
					// "Ns.Editor,EditorLib" gives type "Ns.Editor" from assembly "EditorLib". A
					// missing part, or any failure to create or cast the editor, is caught and
					// yields null.
					string[] typeNames = property.EditorType.Split(new char[] {','});
					string typeName = typeNames[0];
					string typeAssemblyName = typeNames[1];
					control = (UIElement)Activator.CreateInstance(typeAssemblyName, typeName).Unwrap();
				} catch {
				}
				return control;
            }
            if(property.ValueType == typeof(bool))
            {
                return new BoolPropertyEditor();
            }
            if(property is CSelectDBPropery)
            {
                return new DBPropertyEditor();
            }
            if(property is CFilePathProperty)
            {
                return new FilePathPropertyEditor();
            }
            if(property is CFolderPathProperty)
            {
                return new FolderPathPropertyEditor();
            }
            if (property is CListSelectProperty)
            {
                return new ComboBoxPropertyEditor();
            }
            if (property is CComboBoxMultiProperty) 
            {
                return new ComboBoxMultiSelectPropertyEditor();
            }     
            if (property is CComboBoxProperty)
            {
                return new ComboBoxPropertyEditor();
            }
            if (property is CStringListProperty)
            {
                return new StringListPropertyEditor();
            }
            if (property is CComboBoxLinkProperty)
            {
                return new ComboBoxLinkPropertyEditor();
            }
            if(property is IListSelectProperty)
            {
                return new EnumPropertyEditor();
            }
            
             
            // Fallback editor used when no test matches.
            return new PropertyEditor();
        }
        
        private void onUpdatePropertyView(object args)
        {
            if(args == null) {
                return;
            }

            // This is a reference comparison: only a message carrying the very object under the
            // cursor triggers a rebuild.
            if(args == getCurrentObject())
            {
                updateProperties();
            }
        }     
    }
}

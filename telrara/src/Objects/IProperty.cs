/*
 * Describes one named value of an object, with its display name, category, editor type, tooltip
 * and field widths. The value is set and read as object, and parse turns a string into a value.
 * LinkedObject refers to an IObject.
 */
using System;
using telrara.Utils;
namespace telrara.Objects
{    
    public interface IProperty
    {
        void setValue(object value);
        object getValueAsObject();

        object parse(string str);

        string EditorType { get; set; }
        string Name { get; set; }
        string DisplayName { get; set; }
        string Category { get; set; }
        IObject LinkedObject { get; set; }        
        
        string ToFormattedString();

        Type ValueType { get; }

        bool IsReadOnly { get; set; }

        bool IsVisible { get; set; }

        double WidthEditField { get; set; }
        
        double MinWidthEditField { get; set; }

        void onValueChanged();

        string ToolTip { get; set; }

        void onValueChangedByUser();

        /// <summary>
        /// These two flags set visibility and read-only state for the case of a locked file.
        /// </summary>
        bool IsUnvisibleIfFileLocked { get; set; }

        bool IsReadOnlyIfFileLocked { get; set; }
    }
}

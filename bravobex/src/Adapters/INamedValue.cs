/*
 * Declares a value for display with its display name, category, format string, format provider and
 * measure unit; the value itself is an untyped object.
 */
using System;

namespace bravobex.Adapters
{
    public interface INamedValue
    {
        string DisplayName
        {
            get;
            set;
        }
        string CategoryName
        {
            get;
            set;
        }
        object Value
        {
            get;
            set;
        }
        string Format
        {
            get;
            set;
        }
        string MeasureUnit
        {
            get;set;
        }
        IFormatProvider FormatProvider
        {
            get;set;
        }
    }
}

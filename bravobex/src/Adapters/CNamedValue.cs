/*
 * Plain data holder that pairs a display name and category with a value, plus the format, format
 * provider and measurement unit used to show that value.
 */
using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Именованное значение
    /// </summary>
    public class CNamedValue : INamedValue
    {
        /// <summary>
        /// Starts as an empty string, while the other text properties start as null, so callers can
        /// append the unit without a null check.
        /// </summary>
        string _measure_unit = String.Empty;

        /// <summary>
        /// Конструктор
        /// </summary>
        public CNamedValue()
        {
        }
   
        /// <summary>
        /// Название
        /// </summary>
        public string DisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// Категория
        /// </summary>
        public string CategoryName
        {
            get;
            set;
        }

        public object Value
        {
            get;
            set;
        }

        /// <summary>
        /// Формат
        /// </summary>
        public string Format { get; set; }

        public string MeasureUnit
        {
            get { return _measure_unit; }
            set { _measure_unit = value; }
        }

        /// <summary>
        /// Формат-провайдер
        /// </summary>
        public IFormatProvider FormatProvider
        {
            get;
            set;
        }
    }
}

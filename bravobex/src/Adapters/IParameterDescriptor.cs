using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Describes one measured parameter: its name, type, display name, unit and calculation script.
    /// </summary>
    public interface IParameterDescriptor : IEquatable<IParameterDescriptor>
    {
        /// <summary>
        /// Анлийское математическое имя
        /// </summary>
        string Name
        {
            get;
            set;
        }
        /// <summary>
        /// CLR type of the parameter's value.
        /// </summary>
        Type ParameterType
        {
            get;
            set;
        }
        /// <summary>
        /// Отображаемое имя
        /// </summary>
        string DisplayName
        {
            get;
            set;
        }
        object DefaultValue
        {
            get;
            set;
        }
        /// <summary>
        /// Символ
        /// </summary>
        string Symbol
        {
            get;
            set;
        }
        /// <summary>
        /// Скрипт вычисления - (строка с операторами BeanShell)
        /// </summary>
        string CalculationScript
        {
            get;
            set;
        }
        /// <summary>
        /// Единица измерения
        /// </summary>
        string MeasureUnit
        {
            get;
            set;
        }

        /// <summary>
        /// Множитель для приведения единицы измерения к базовой (м. т. д. для м/сек -> км/ч -> м/мин)
        /// </summary>
        float MeasureUnitMultiplier
        {
            // Factor converting this unit to the base unit.
            get;set;
        }
        /// <summary>
        /// Количество отображаемых цифр
        /// </summary>
        int DigitsNumber
        {
            // Number of digits to display.
            get;
            set;
        }
    }
}

namespace bravobex.Adapters
{
    /// <summary>
    /// Информация о точностных характеристиках параметра
    /// </summary>
    public interface IParameterValueError
    {
        /// <summary>
        /// Error band for the named parameter; IDeviceHandbookDescription.getParameterError looks
        /// these up.
        /// </summary>
        string ParameterName
        {
            get;
            set;
        }
        /// <summary>
        /// Нижняя граница поддиапазона измерения параметра
        /// </summary>
        float MinValue
        {
            get;
            set;
        }
        /// <summary>
        /// Верхняя граница поддиапазона измерения параметра
        /// </summary>
        float MaxValue
        {
            get;
            set;
        }
        /// <summary>
        /// Относительная допустимая погрешность параметра для данного поддиапазона
        /// </summary>
        float ValueError
        {
            get;
            set;
        }
    }
}

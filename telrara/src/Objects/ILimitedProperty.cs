namespace telrara.Objects
{
    /// <summary>
    /// Интерфейс доступа к информации о свойстве объекта, обладающему минимальным и максимальным ограничениями
    /// </summary>
    public interface ILimitedProperty : IProperty
    {
        /// <summary>
        /// MinValue and MaxValue limit the value of the property.
        /// </summary>
        double MinValue { get; set; }
        double MaxValue { get; set; }
    }
}

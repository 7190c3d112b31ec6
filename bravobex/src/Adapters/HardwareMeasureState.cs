namespace bravobex.Adapters
{
    /// <summary>
    /// UNKNOWN is the first member and so the default value of the type.
    /// </summary>
    public enum HardwareMeasureState : int
    {
        UNKNOWN,
        NORMAL, // нормальное состояние
        WARNING_LOW, // предупредительное низкое значение
        WARNING_HIGH, // предупредительное высокое значение
        CRITICAL_LOW, // аварийно низкое значение
        CRITICAL_HIGH // аварийно высокое значение
    }
}

namespace bravobex.Adapters
{
    /// <summary>
    /// UNKNOWN is the first member and so the default value of the type.
    /// </summary>
    public enum HardwareState : int
    {
        UNKNOWN,
        NORMAL, //нормальное
        WARNING, // есть недостижения не соответствующие критичным условиям
        CRITICAL // достигнуты условия, которые критичны для системы
    }

}

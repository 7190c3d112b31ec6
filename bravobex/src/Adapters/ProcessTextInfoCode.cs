namespace bravobex.Adapters
{
    /// <summary>
    /// Коды текстовой информации процесса
    /// Process text info codes.
    /// </summary>
    public enum ProcessTextInfoCode
    {
        DATA_REQUEST = 0    // запрошено обновление данных
    }
}

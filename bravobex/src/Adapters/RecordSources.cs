namespace bravobex.Adapters
{
  /// <summary>
  /// MANUAL is 0 and is therefore the default value of any uninitialised RecordSources field.
  /// </summary>
  public enum RecordSources
  {
    /// <summary>
    /// Произведен ручной ввод
    /// </summary>
    MANUAL,

    /// <summary>
    /// Произведен импорт данных
    /// </summary>
    IMPORT,

    /// <summary>
    /// Данные считаны из памяти устройства
    /// </summary>
    READ_DEVICE_MEMORY,

    /// <summary>
    /// Данные считаны при монтиринге
    /// </summary>
    MONITORING
  }
}

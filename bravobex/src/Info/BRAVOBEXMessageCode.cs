namespace bravobex.Info
{
  /// <summary>
  /// Перечисление кодов сообщений модуля визуализации
  /// </summary>
  public enum BRAVOBEXMessageCode
  {
    /// <summary>
    /// This is 0x1000, or 4096. The next codes follow as 0x1001, 0x1002 and 0x1003.
    /// </summary>
    VIEW_3D_SETTINGS_CHANGED = 0x1000,
    MIN_MAX_INDICATOR_CHANGED,
    SHOW_HARDWARE_MESSAGE_LOG,
    SHOW_COM_PORT_LOG,
  }
}

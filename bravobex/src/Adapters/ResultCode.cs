namespace bravobex.Adapters
{
  /// <summary>
  /// Коды результатов
  /// </summary>
  public enum ResultCode
  {
    /// <summary>
    /// Успех
    /// </summary>
    RESULT_SUCCESS,

    /// <summary>
    /// Неудача
    /// </summary>
    RESULT_FAILURE,

    /// <summary>
    /// Путь не найдён
    /// </summary>
    ERROR_PATH_NOT_FOUND,

    /// <summary>
    /// Неопознанная ошибка
    /// </summary>
    ERROR_UNKNOWN_CODE,

    /// <summary>
    /// результат не определен
    /// </summary>
    RESULT_UNKNOWN
  }
}

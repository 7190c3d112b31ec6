namespace telrara.Info
{
	/// <summary>
	/// Приоритет лога
	/// </summary>
    public enum MessagePriority
    {
        /// <summary>
        /// Ordered from least to most severe.
        /// </summary>
        MESSAGE_PRIORITY_INFO, ///<Информация
        MESSAGE_PRIORITY_WARNING, ///<Предупреждение
        MESSAGE_PRIORITY_NON_CRITICAL_ERROR, ///<Не критическая ошибка
        MESSAGE_PRIORITY_CRITICAL_ERROR, ///<Критическая ошибка, приложение нефункциональнально
    }
}

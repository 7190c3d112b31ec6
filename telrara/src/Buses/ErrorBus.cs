using telrara.Buses;
using telrara.Info;

namespace telrara.Buses
{
    /// <summary>
    /// шина ошибок
    /// </summary>
    public static class ErrorBus
    {
        /// <summary>
        /// Добавляет сообщение в журнал
        /// </summary>
        /// <param name="priority">Приоритет сообщения</param>
        /// <param name="message">Текст</param>
        public static void addError(MessagePriority priority, string message)
        {
            // Every error is passed straight to LogBus, which currently records nothing.
            LogBus.addRecord(priority, message);
        }    
    }
}

using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Запись в таблице таймаутов обратных ответов
    /// </summary>
    public interface ITimeoutTableRecord
    {
        /// <summary>
        /// Обновить время последней проверки
        /// </summary>
        void update();
        /// <summary>
        /// Установить обработчик on-timeout
        /// </summary>
        /// <param name="on_timeout"></param>
        void setOnTimeout(Action<object> on_timeout);

        /// <summary>
        /// Проверить таймаут и если нужно вызвать обработчик on-timeout
        /// </summary>
        void checkTimeout();

        /// <summary>
        /// UID обрабатываемого устройства
        /// </summary>
        string UID
        {
            // A timeout entry per device UID; checkTimeout compares the time since LastUpdateTime
            // with Timeout.
            get;
            set;
        }
        /// <summary>
        /// Отметка времени последнего обновления
        /// </summary>
        DateTime LastUpdateTime
        {
            get; set;
        }
        /// <summary>
        /// Таймаут
        /// </summary>
        TimeSpan Timeout
        {
            // Time allowed after LastUpdateTime before the handler runs.
            get;
            set;
        }
        /// <summary>
        /// Количество вызовов обработчика on-timeout
        /// </summary>
        int TimeoutEventCount
        {
            get;
            set;
        }
        /// <summary>
        /// Максимальное количество вызовов on-timeout обработчика
        /// </summary>
        int MaxTimeoutEventCount
        {
            // Limit on TimeoutEventCount.
            get;set;
        }
    }
}

namespace bravobex.Adapters
{
    /// <summary>
    /// Элемент пакета для пакетной обработки сообщений
    /// </summary>
    public interface IHardwareMessagePackItem
    {
        /// <summary>
        /// Сообщение
        /// </summary>
        IHardwareMessage Message
        {
            // One message inside a pack, with the processing level, the result and the number of
            // send attempts.
            get;
            set;
        }

        /// <summary>
        /// Уровень, на котором процессится сообщение
        /// </summary>
        int Level
        {
            get;
            set;
        }

        /// <summary>
        /// Результат обработки
        /// </summary>
        ResultCode Result
        {
            get;
            set;
        }
        /// <summary>
        /// Номер попытки отправки
        /// </summary>
        int SendingAttempt
        {
            // Counts resends of this item.
            get;set;
        }
    }
}

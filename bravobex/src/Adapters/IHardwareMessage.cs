using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Сообщение обмена между драйверами
    /// </summary>
    public interface IHardwareMessage
    {
        /// <summary>
        /// Аппаратный адрес устройства-получателя
        /// </summary>
        string DestinationAddress
        {
            // A message carries both an address and a UID for sender and receiver, so it can be
            // routed by either.
            get;
            set;
        }
        /// <summary>
        /// UID устройства-получателя
        /// </summary>
        string DestinationDeviceUID
        {
            get;
            set;
        }
        /// <summary>
        /// Аппаратный адрес отправителя
        /// </summary>
        string SenderAddress
        {
            get;
            set;
        }
        /// <summary>
        /// UID отправителя
        /// </summary>
        string SenderDeviceUID
        {
            get;
            set;
        }
        /// <summary>
        /// Объект отправителя
        /// </summary>
        object SenderDevice
        {
            get;
            set;
        }
        /// <summary>
        /// Текст сообщения в удобной форме (в виде текста, а не байт)
        /// </summary>
        string MessageTemplate
        {
            get;
            set;
        }
        /// <summary>
        /// Сообщение в байтовой послледовательности
        /// </summary>
        string MessageString
        {
            get;
            set;
        }
        /// <summary>
        /// Payload object; its type depends on the command and the protocol.
        /// </summary>
        object MessageData
        {
            get;
            set;
        }
        DateTime MessageTime
        {
            get;
            set;
        }
        string ChannelType
        {
            get;
            set;
        }
        /// <summary>
        /// Код команды
        /// </summary>
        int CommandCode
        {
            get;
            set;
        }
        /// <summary>
        /// Флаги
        /// </summary>
        int Flags
        {
            // Protocol-specific flag bits carried with the message.
            get;
            set;
        }
        /// <summary>
        /// Updates the message from the given object.
        /// </summary>
        void actualize(object obj);

        #region PROTOCOL_SUPPORT
        /// <summary>
        /// Имя протокола используемого для декодирования
        /// </summary>
        string ProtocolName
        {
            // Selects the protocol used to encode and decode this message.
            get;
            set;
        }
        /// <summary>
        /// Закодированные для конкретного устройства данные
        /// </summary>
        object EncodedData
        {
            get;
            set;
        }
        /// <summary>
        /// Таймаут ответа
        /// </summary>
        TimeSpan AnswerTimeout
        {
            // A checkTimeout returning true means more than AnswerTimeout has passed since the
            // last updateTimeoutTime call.
            get;
            set;
        }
        /// <summary>
        /// Количество обращений к обработчику таймаута
        /// </summary>
        int TimeoutEventCount
        {
            // Compared with MaxTimeoutEventCount to limit how many times the timeout handler runs.
            get;set;
        }
        /// <summary>
        /// Максимально возможное количество обращений к обработчику таймаута
        /// </summary>
        int MaxTimeoutEventCount
        {
            get;set;
        }

        /// <summary>
        /// Обновить время последнего обращения
        /// </summary>
        void updateTimeoutTime();

        /// <summary>
        /// Проверить таймаут с момента последнего обращения
        /// </summary>
        /// <returns></returns>
        bool checkTimeout();
        /// <summary>
        /// Устновка обработчика timeout-обращений
        /// </summary>
        /// <param name="on_timeout"></param>
        void setOnTimeout(Action<IHardwareMessage> on_timeout);
        /// <summary>
        /// Выполнить обработчик timeout-события
        /// </summary>
        void executeOnTimeout();
        #endregion
    }
}

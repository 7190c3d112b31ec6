using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Декодер сообщения модуля, в виде массива байт
    /// </summary>
    public interface IHardwareMessageDecoder
    {
        /// <summary>
        /// Раскодирование сообщения
        /// </summary>
        /// <param name="message"></param>
        /// <returns>Удачно или неуспешно раскодировано сообщение</returns>
        bool Decode(IHardwareMessage message);
        /// <summary>
        /// Объект-владелец, выступающий в роли адаптера интерфейса
        /// </summary>
        IHardwareAdaptersOwner AdaptersOwner
        {
            // Gives the decoder access to adapters for sending replies.
            get;set;
        }
        /// <summary>
        /// Получить декодера привязанного к устройству полученному от объекта-владельца (если есть)
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        IHardwareMessageDecoder getDecoderForDevice(object device);

        /// <summary>
        /// Current time according to the hardware.
        /// </summary>
        DateTime getHardwareTime();
    }
}

using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Событие из Hardware
    /// </summary>
    public interface IHardwareEvent
    {
        /// <summary>
        /// Код события
        /// </summary>
        int Code
        {
            // Event code as read from the device.
            get;
            set;
        }
        /// <summary>
        /// Время события
        /// </summary>
        DateTime EventTime
        {
            get;
            set;
        }
        /// <summary>
        /// UID-идентификатор директории
        /// </summary>
        string DeviceUID
        {
            get;
            set;
        }
        /// <summary>
        /// Тэг (естественное, не линейное, смещение события в последовательности уникальных событий)
        /// </summary>
        int Tag
        {
            // Identifies the event's position in the sequence of unique events; it is not a linear
            // index.
            get;
            set;
        }
        /// <summary>
        /// Описание события (прочитанное из директории)
        /// </summary>
        string Description
        {
            get;
            set;
        }
    }
}

using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Identifies records read from device memory rather than a live session; ReadTime marks when
    /// the memory was read.
    /// </summary>
    public interface IDeviceMemoryDataRecordSourceDescriptor : IDataRecordSourceDescriptor
    {
        /// <summary>
        /// Название протокола
        /// </summary>
        string ProtocolName
        {
            get;
            set;
        }
        /// <summary>
        /// Имя устройства
        /// </summary>
        string DeviceName
        {
            get;
            set;
        }
        /// <summary>
        /// серийный номер устройства
        /// </summary>
        string SerialNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Время считывания данных
        /// </summary>
        DateTime ReadTime
        {
            get; set;
        }
    }
}

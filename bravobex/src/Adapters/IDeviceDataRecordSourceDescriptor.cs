using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Identifies records collected live from a device: protocol, device name, serial number and
    /// session start time.
    /// </summary>
    public interface IDeviceDataRecordSourceDescriptor : IDataRecordSourceDescriptor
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
        /// Время старта сессии в формате 'DateTime'
        /// </summary>
        DateTime SessionStartTime
        {
            get; set;
        }
    }
}

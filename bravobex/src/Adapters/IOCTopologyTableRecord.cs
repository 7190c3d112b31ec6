namespace bravobex.Adapters
{
    /// <summary>
    /// Запись таблицы топологии
    /// </summary>
    public interface IOCTopologyTableRecord
    {
        /// <summary>
        /// UID устройства
        /// </summary>
        string UID
        {
            // Topology entry: a device, its parent, its channel and its type codes.
            get;
            set;
        }
        /// <summary>
        /// UID родителя
        /// </summary>
        string parentUID
        {
            get;
            set;
        }
        /// <summary>
        /// Номер канала
        /// </summary>
        int ChannelNumber
        {
            get;
            set;
        }
        /// <summary>
        /// Номер типа устройства (от 1 до 9 - направленности, 0 - нет устройства)
        /// </summary>
        int DeviceGroup
        {
            // 0 means no device; 1 to 9 give the direction.
            get;
            set;
        }
        /// <summary>
        /// Номер подтипа устройства (0 соответствует ccUNKNOWN)
        /// </summary>
        int DeviceType
        {
            // 0 means unknown.
            get;
            set;
        }
        /// <summary>
        /// Код устройства
        /// </summary>
        int DeviceCode
        {
            get;
            set;
        }
        /// <summary>
        /// Устройство, прочитанное из таблицы топологии
        /// </summary>
        object Device
        {
            get;
            set;
        }
        /// <summary>
        /// Необходимость прочитать расширенную информацию об устройстве
        /// </summary>
        bool IsNeedGetExtendedInfo
        {
            // Set while extended information for this device is still to be read.
            get;
            set;
        }
    }
}

using System;


namespace bravobex.Adapters
{
    /// <summary>
    /// Interface IHardwareAdapter for DataObject. This interface is implemented with derived from parent class and overloads its methods to use driver function
    /// </summary>
    public interface IHardwareAdapter
    {
        /// <summary>
        /// Driver adapter for one channel type: manages the host connection, the table mapping
        /// hardware addresses to device UIDs, and message traffic.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Готовность драйвера работать с устройствами (для ЭСМ)
        /// </summary>
        void enableHost();

        /// <summary>
        /// Перевод драйвера в режим ожидания работы с устройствами
        /// </summary>
        void restoreHost();

        /// <summary>
        /// Установка связи с устройством по аппаратному адресу и идентификатору (если указан)
        /// </summary>
        /// <param name="host_hardware_address">Хост-адрес устройства</param>
        /// <param name="device_uid">Идентификатор устройства</param>
        /// <param name="device_hardware_address">Серийный аппаратный адрес устройства</param>
        void connectToHost(string host_hardware_address, string device_uid, out string device_hardware_address);

        /// <summary>
        /// Очистить все соединения устройств привязанные к драйверу
        /// </summary>
        void disableHost();

        /// <summary>
        /// Сопоставить аппаратный адрес устройства (с интерфейса доступа) с целевым устройством
        /// </summary>
        /// <param name="device_address"></param>
        /// <param name="device_uid"></param>
        void setDeviceAddress(string device_address, string device_uid);

        /// <summary>
        /// Removes every address-to-UID link, after which neither UIDs nor addresses resolve until
        /// they are set again.
        /// </summary>
        void clearDeviceAddressTable();

        /// <summary>
        /// Проверить возможность установить соединение с устройством по его UID
        /// </summary>
        /// <param name="device_uid"></param>
        /// <returns></returns>
        bool canResolveUID(string device_uid);
        /// <summary>
        /// Проверить возможность установить соединение с устройством по его аппаратному адресу
        /// </summary>
        /// <param name="device_address"></param>
        /// <returns></returns>
        bool canResolveHardwareAddress(string device_address);

        /// <summary>
        /// Сопоставление аппаратного адреса UID-идентификатору устройства
        /// </summary>
        /// <param name="device_address"></param>
        /// <returns></returns>
        string getDeviceUID(string device_address);

        /// <summary>
        /// Sends through this adapter's channel; replies arrive through OnMessageArrived.
        /// </summary>
        void sendMessageToDevice(IHardwareMessage message);

        /// <summary>
        /// Key used by IHardwareAdaptersOwner.getAdapter to select this adapter.
        /// </summary>
        string ChannelType
        {
            get; set;
        }

        /// <summary>
        /// Each subscriber gets the incoming message and returns a bool, but a multicast Func
        /// delegate passes back only the last subscriber's result.
        /// </summary>
        event Func<IHardwareMessage, bool> OnMessageArrived; 

        /// <summary>
        /// Поиск роутингового узла. Возвращает UID и идентификатор узла маршрутизации для устройства с
        /// указанным UID-ом
        /// </summary>
        /// <param name="device_uid"></param>
        /// <param name="router_uid"></param>
        /// <param name="router_node_id"></param>
        void getRouterNode(string device_uid, out string router_uid, out string router_node_id);

        /// <summary>
        /// Найти первый незанятый аппаратный адрес устройства в адаптере
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        string getFreeHardwareAddress(string uid);

        /// <summary>
        /// Получить устройство, используемое адаптером, в случае если оно реализует интерфейс IInterfaceAdapterDescriptor
        /// </summary>
        /// <returns></returns>
        IInterfaceAdapterDescriptor findAdapterDevice();
    }

    /// <summary>
    /// Объект, владелец адаптеров интерфейсов
    /// </summary>
    public interface IHardwareAdaptersOwner
    {
        /// <summary>
        /// Finds an adapter by its ChannelType value.
        /// </summary>
        IHardwareAdapter getAdapter(string channel_type);
        void sendMessageToDevice(IHardwareMessage message);
        void sendMessageToDevice(string device_address, IHardwareMessage message);
        /// <summary>
        /// Sends the message and records a timeout entry for it; removeTimeoutTableRecord drops the
        /// entry once it is answered.
        /// </summary>
        void sendMessageToDeviceControlTimeout(IHardwareMessage message);
        /// <summary>
        /// Entries are keyed by both device UID and operation code.
        /// </summary>
        void removeTimeoutTableRecord(string uid,int operation_code);
        /// <summary>
        /// Routes by hardware address instead of UID.
        /// </summary>
        void sendMessageToDeviceByHardwareAddress(string device_address, IHardwareMessage message);

        /// <summary>
        /// Called when an answer arrives for a message sent as part of a pack.
        /// </summary>
        void onMessagePackAnswer(IHardwareMessage message);
        
        /// <summary>
        /// Проверить на тайм-слоты
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        bool checkDeviceTimeslot(string uid);

        /// <summary>
        /// Снять с тайм-слота
        /// </summary>
        /// <param name="uid"></param>
        void removeDeviceTimeslotRecord(string uid);

        /// <summary>
        /// Обновить таблицу
        /// </summary>
        /// <param name="uid"></param>
        void updateDeviceTimeslotTable(string uid);

        /// <summary>
        /// The action is invoked with a state object for this device's time slot.
        /// </summary>
        void addDeviceTimeslotRecord(string uid,Action<object>action);
        bool checkDeviceMark(object obj);
    }
}

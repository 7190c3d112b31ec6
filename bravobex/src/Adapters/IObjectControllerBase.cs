/*
 * Declares the full state and operations of a data-collecting controller that is also an active
 * device, a data source and a cloneable object. It exposes a message queue, ports by number,
 * routing links (router, root router and client list) and tables for received data, memory data,
 * file lists, topology and firmware. A large group of properties tracks a collection cycle: stage
 * number and stage state, archive data mode, time slot stage, and first-cycle and initialization
 * flags. Period settings combine a global or individual period with base time values. Several
 * timestamps record measurement, acquisition, flag update and import times.
 */
using telrara.Objects;
using System;
using System.Collections.Generic;

namespace bravobex.Adapters
{
    /// <summary>
    /// Through IDataSourceDevice it also carries DataObjectUid, the identifier of the device's
    /// communication driver object.
    /// </summary>
    public interface IObjectControllerBase : IActiveDevice, IDataSourceDevice, IObject, ICloneable
    {
        CHardwareMessageQueue getMessageQueue();
        
        /// <summary>
        /// Может ли контроллер в данный момент  (или вообще) отключать интерфейс связи
        /// </summary>
        /// <returns></returns>
        bool isCanSleep();
        /// <summary>
        /// Получить корневой узел маршрутизации данного контроллера
        /// </summary>
        /// <returns></returns>
        IObject getRootRouter();
        /// <summary>
        /// Fills the list passed in rather than returning a new one, so the caller supplies the
        /// collection.
        /// </summary>
        void getAllRouterClients(List<object> all_clients);
        /// <summary>
        /// Marks the routing entry for the given UID as sleeping or awake.
        /// </summary>
        void setRouteTableSleep(string uid, bool isSleep);
        bool IsWorksInCorrectTimeSlot();
        /// <summary>
        /// Takes a port number; IDevicePort carries such a number as PortNumber.
        /// </summary>
        IDevicePort getPort(int portNumber);
        CMemoryDataBlockTable getFirmwareTable();
        bool IsNeedSendSetTextInfo();
        /// <summary>
        /// Получить действительный период контроллера в секундах
        /// </summary>
        /// <returns></returns>
        int getActualPeriodSeconds();
        /// <summary>
        /// Добавить ведомый контроллер (на роль ведущего контроллера как пример выступает агентский контроллер USBD/UCM/MMEnet)
        /// </summary>
        /// <param name="device"></param>
        void addRouterClient(object device);
        /// <summary>
        /// Удалить ведомый контроллер (на роль ведущего контроллера как пример выступает агентский контроллер USBD/UCM/MMEnet)
        /// </summary>
        /// <param name="device"></param>
        void removeRouterClient(object device);

        /// <summary>
        /// Read-only, like MemoryDataReceivedTable, whereas TopologyTable and FileListReceivedTable
        /// can be replaced through setters.
        /// </summary>
        IDataReceivedTable DataReceivedTable
        {
            get;
        }
        IOCTopologyTable TopologyTable
        {
            get; set;
        }
        int ConnectedSensorsCount
        {
            get;set;
        }
        /// <summary>
        /// Таблица считанных записей из памяти прибора
        /// </summary>
        IMemoryDataReceivedTable MemoryDataReceivedTable
        {
            get;
        }
        bool IsGetDataCommandSended
        {
            get;
            set;
        }
        /// <summary>
        /// Kept as a plain int, unlike CycleStageState, which uses the
        /// MELRILIOControllerCycleStageState enum.
        /// </summary>
        int CycleStage
        {
            get;
            set;
        }
        /// <summary>
        /// Its enum defines 0 for disabled, 0x01 for last value only and 0x02 for a range starting
        /// from the last record.
        /// </summary>
        MELRILIOGetArchiveDataMode GetArchiveDataMode
        {
            get;
            set;
        }
        /// <summary>
        /// Its enum names three states: started is 0, working is 1 and completed is 2.
        /// </summary>
        MELRILIOControllerCycleStageState CycleStageState
        {
            get;
            set;
        }
        bool IsResetInsteadOfSleep
        {
            get;
            set;
        }
        SetTimeSlotStage SetTimeSlotStage
        {
            get;set;
        }
        IObject Router
        {
            get;
            set;
        }
        /// <summary>
        /// Declared as an int, unlike IndividualPeriod, which is a TimeSpan; getActualPeriodSeconds
        /// returns the effective period in seconds.
        /// </summary>
        int Period
        {
            get;set;
        }
        DateTime LastDataAcquisitionTime
        {
            get; set;
        }
        IOCExtendedInformation ExtendedInfo
        {
            get;
            set;
        }
        byte NetworkInterfaces
        {
            get;
            set;
        }
        bool IsFirstCycle
        {
            get;set;
        }
        bool UseGlobalPeriod
        {
            get;
            set;
        }
        TimeSpan IndividualPeriod
        {
            get;
            set;
        }
        /// <summary>
        /// BaseTime and ZigBeeActivityTimeout have the same names and types as the properties in
        /// IMMEProjectSettings.
        /// </summary>
        TimeSpan BaseTime
        {
            get;
            set;
        }
        int ZigBeeActivityTimeout
        {
            get;
            set;
        }
        bool NeedUpdateBaseTime
        {
            get; set;
        }
        TimeSpan CalculatedBaseTime
        {
            get;
            set;
        }
        /// <summary>
        /// Declared here in addition to the identifiers inherited from IObject and
        /// IDataSourceDevice.
        /// </summary>
        string UID
        {
            get;
            set;
        }
        /// <summary>
        /// Признак требования вернуть информацию о статусе устройства ОС
        /// </summary>
        bool IsHolding
        {
            get;
            set;
        }
        string ControllerReceivedName
        {
            get;
            set;
        }
        /// <summary>
        /// Есть ли необходимость использовать (можно/нужно ли) имя полученное с устройства
        /// </summary>
        bool AcceptDeviceName
        {
            get; set;
        }
        string ControllerReceivedDescription
        {
            get;
            set;
        }
        bool IsNeedWriteExtendedInfo
        {
            get;
            set;
        }
        IFileListReceivedTable FileListReceivedTable
        {
            get;
            set;
        }
        bool NeedUpdateTopology
        {
            get;
            set;
        }
        int Flags
        {
            get;
            set;
        }
        bool NeedUpdateSensorsBeforeGetData
        {
            get;
            set;
        }
        bool IsFullIntializeCompleted
        {
            get;
            set;
        }
        IDataRecordSourceDescriptor RecordSourceDescriptor
        {
            get;set;
        }

        MELRILIOInterfaceType HostInterfaceType
        {
            get;
            set;
        }
        DateTime LastMeasureTime
        {
            get;
            set;
        }
        DateTime FlagsUpdateDateTime
        {
            get;
            set;
        }
        string DataFolderName
        {
            get;
            set;
        }
        DateTime LastImportedMeasureTime
        {
            get;
            set;
        }
        DateTime LastDataImportTime
        {
            get;
            set;
        }
        string DublicateDataFolder
        {
            get;
            set;
        }
        bool IsDublicateData
        {
            get; set;
        }
    }
}

using telrara.Objects;
using System;
using System.Collections.Generic;

namespace bravobex.Adapters
{
    /// <summary>
    /// Базовый класс контроллера
    /// Предназначен для общего слоя бизнес-логики
    /// </summary>
    public abstract class CObjectControllerBase : CActiveDevice, IObjectControllerBase
    {
        #region Поля классу
        /// <summary>
        /// Тип сетевого интерфейса хоста
        /// </summary>
        private MELRILIOInterfaceType _hostInterfaceType = MELRILIOInterfaceType.ZIGBEE;

        /// <summary>
        /// These tables and the queue are created lazily on first access, with this object as
        /// Owner. The lazy creation is not locked, so two threads accessing one at the same time
        /// can each create an instance.
        /// </summary>
        private CDataReceivedTable _data_received_table;
        private IOCTopologyTable _topology_table;
        private CHardwareMessageQueue _message_queue;
        private CMemoryDataReceivedTable _memory_data_received_table;
        /// <summary>
        /// Глобальный период работы
        /// </summary>
        private bool _isUseGlobalPeriod = true;
        /// <summary>
        /// Свой период работы
        /// </summary>
        private TimeSpan _individualPeriod = new TimeSpan(0, 0, 60);
        /// <summary>
        /// Период работы после смены сети
        /// </summary>
        private int _zigbeeTimeout = 30;

         /// <summary>
        /// Режим сбора накопленной информации
        /// </summary>
        protected MELRILIOGetArchiveDataMode _getArchiveDataMode;

         /// <summary>
        /// Время последнего измерения датчика
        /// </summary>
        protected DateTime _lastMeasureTime;

        /// <summary>
        /// Адрес каталога с данными
        /// </summary>
        protected string _dataFolderName = "D:\\Projects\\CSensor\\CSViewer3D\\Support\\Igla";

        /// <summary>
        /// Время последней выгрузки измерения устройства
        /// </summary>
        protected DateTime _lastImportedMeasureTime;

        /// <summary>
        /// Время последней выгрузки данных устройства
        /// </summary>
        protected DateTime _lastDataImportTime;

        /// <summary>
        /// Имеются ли дубликаты данных
        /// </summary>
        protected bool _isDublicateData;

        protected string _dublicateDataFolder = "D:\\Projects\\CSensor\\Exported";

        #endregion Поля классу

        #region Методы

        /// <summary>
        /// Each property is bound by field-name string, so renaming a bound field breaks that
        /// binding.
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            this.addProperty(new CEnumProperty<MELRILIOGetArchiveDataMode>("GetArchiveDataMode", this, "_getArchiveDataMode") { Category = "02_Additional", DisplayName = "GetArchiveDataMode", WidthEditField = 170 });
            this.addProperty(new CDateTimeProperty("LastMeasureTime", this, "_lastMeasureTime") { Category = "02_Additional", DisplayName = "LastRecordMeasureTime", WidthEditField = 120, IsReadOnly = true });
            this.addProperty(new CFolderPathProperty("DataFolderName", this, "_dataFolderName") { Category = "03_Files", DisplayName = "DataFolderName", WidthEditField = 200 });
            this.addProperty(new CDateTimeProperty("LastDataImportTime", this, "_lastDataImportTime") { Category = "03_Files", DisplayName = "LastImportTime", WidthEditField = 120, IsReadOnly = true });
            this.addProperty(new CDateTimeProperty("LastImportedMeasureTime", this, "_lastImportedMeasureTime") { Category = "03_Files", DisplayName = "LastMeasureTime", WidthEditField = 120, IsReadOnly = true });
            this.addProperty(new CBoolProperty("IsDublicateData", this, "_isDublicateData") { Category = "04_DublicateData", DisplayName = "IsDublicateData" });
            this.addProperty(new CFolderPathProperty("DublicateDataFolder", this, "_dublicateDataFolder") { Category = "04_DublicateData", DisplayName = "DublicateDataFolder", WidthEditField = 200 });
        }

        /// <summary>
        /// Получить очередь сообщений устройства
        /// </summary>
        /// <returns>Очередь сообщений</returns>
        public CHardwareMessageQueue getMessageQueue()
        {
            if (_message_queue == null)
            {
                _message_queue = new CHardwareMessageQueue();
                _message_queue.Owner = this;
            }
            return _message_queue;
        }

        /// <summary>
        /// Проверить может ли маршрутизатор перейти в сон
        /// Устройство может перейти в сон, если ни один его клиент не находится в коммуникационном сеансе
        /// </summary>
        /// <returns>Да/Нет</returns>
        public bool isCanSleep()
        {
            // Always reports that the device can sleep. The routing and query methods below return
            // fixed defaults.
            return true;
        }

        /// <summary>
        /// Объект корневого маршрутизатора, если в иерархии устройств данный маршрутизатор не последний в цепочке
        /// </summary>
        /// <returns>Корневой маршрутизатор</returns>
        public telrara.Objects.IObject getRootRouter()
        {
            return null;
        }

        /// <summary>
        /// Получить список устройств, клиентов маршрутера
        /// </summary>
        /// <param name="all_clients">Список устройств</param>
        public void getAllRouterClients(List<object> all_clients)
        {
            return;
        }

        /// <summary>
        /// Обновить таблицу маршрутизации после смены режима сна на другой маршрутизатор
        /// </summary>
        /// <param name="uid">Адрес маршрутизатора</param>
        /// <param name="isSleep">Режим сна</param>
        public void setRouteTableSleep(string uid, bool isSleep)
        {
            return;
        }

        /// <summary>
        /// Попадает ли время, в течение которого маршрутизатор активен, в тайм-слот годовой карты
        /// </summary>
        /// <returns></returns>
        public bool IsWorksInCorrectTimeSlot()
        {
            return true;
        }


        /// <summary>
        /// Получить порт устройства
        /// </summary>
        /// <param name="portNumber">Номер порта</param>
        /// <returns>Порт устройства</returns>
        public IDevicePort getPort(int portNumber)
        {
            return null;
        }

        /// <summary>
        /// Получить таблицу блоков памяти вашего устройства
        /// </summary>
        /// <returns>Таблица блоков памяти вашего устройства</returns>
        public CMemoryDataBlockTable getFirmwareTable()
        {
            // Returns null. The firmware loaders in CMemoryDataBlockSetter need an override that
            // returns a table.
            return null;
        }

        /// <summary>
        /// Нужно ли обновлять текстовую информацию на маршрутизаторе
        /// </summary>
        /// <returns>Флаг необходимости обновлять текстовую информацию</returns>
        public bool IsNeedSendSetTextInfo()
        {
            return false;
        }

        /// <summary>
        /// Получить фактический кол-во секунд ожидания результата
        /// </summary>
        /// <returns>Фактический кол-во секунд ожидания результата</returns>
        public int getActualPeriodSeconds()
        {
            return 0;
        }

        /// <summary>
        /// Добавить сетевого клиента
        /// </summary>
        /// <param name="device">Клиент-устройство</param>
        public void addRouterClient(object device)
        {
            return;
        }

        /// <summary>
        /// Удалить сетевого клиента
        /// </summary>
        /// <param name="device">Клиент-устройство</param>
        public void removeRouterClient(object device)
        {
            return;
        }

        #endregion Методы

        #region Свойства

        /// <summary>
        /// Таблица полученных данных
        /// </summary>
        public IDataReceivedTable DataReceivedTable
        {
            get
            {
                if (_data_received_table == null)
                {
                    _data_received_table = new CDataReceivedTable();
                    _data_received_table.Owner = this;
                }
                return _data_received_table;
            }
        }

        /// <summary>
        /// Таблица топологии
        /// </summary>
        public IOCTopologyTable TopologyTable
        {
            get
            {
                if (_topology_table == null)
                {
                    _topology_table = new COCTopologyTable();
                }
                return _topology_table;
            }

            // Assigning null makes the next get create a new empty COCTopologyTable.
            set
            {
                _topology_table = value;
            }
        }

        /// <summary>
        /// Кол-во подключенных датчиков
        /// </summary>
        public int ConnectedSensorsCount
        {
            get;
            set;
        }

        /// <summary>
        /// Таблица полученных данных из памяти
        /// </summary>
        public IMemoryDataReceivedTable MemoryDataReceivedTable
        {
            get
            {
                if (_memory_data_received_table == null)
                {
                    _memory_data_received_table = new CMemoryDataReceivedTable();
                    _memory_data_received_table.Owner = this;
                }
                return _memory_data_received_table;
            }

        }

        /// <summary>
        /// Была ли отправлена команда запроса данных
        /// </summary>
        public bool IsGetDataCommandSended
        {
            get;
            set;
        }

        /// <summary>
        /// Стадия цикла
        /// </summary>
        public int CycleStage
        {
            get;
            set;
        }

        public MELRILIOGetArchiveDataMode GetArchiveDataMode
        {
            get
            {
                return _getArchiveDataMode;
            }
            set
            {
                // The property store is updated before the field. The other setters here update
                // the field first.
                setPropertyValue("GetArchiveDataMode", value);
                _getArchiveDataMode = value;
            }
        }
        
        /// <summary>
        /// Состояние стадии цикла
        /// </summary>
        public MELRILIOControllerCycleStageState CycleStageState
        {
            get;
            set;
        }

        /// <summary>
        /// Нужно ли отправлять устройство в режим сна или достаточно отправить команду сброса маршрутизатора
        /// </summary>
        public bool IsResetInsteadOfSleep
        {
            get;
            set;
        }

        /// <summary>
        /// Стадия установки тайм-слота
        /// </summary>
        public SetTimeSlotStage SetTimeSlotStage
        {
            get;
            set;
        }

        /// <summary>
        /// Маршрутизатор
        /// </summary>
        public IObject Router
        {
            get;
            set;
        }

        /// <summary>
        /// Период работы устройства
        /// </summary>
        public int Period
        {
            get;
            set;
        }

        /// <summary>
        /// Время последней передачи данных
        /// </summary>
        public DateTime LastDataAcquisitionTime
        {
            get;
            set;
        }

        /// <summary>
        /// Дополнительная информация об устройстве-контроллере
        /// </summary>
        public IOCExtendedInformation ExtendedInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Битовая маска, определяющая, с каких сетевых интерфейсов устройство-концентратор может принимать команды:
        /// xxxx xx00 - не настроено
        /// xxxx xx10 - только через COM-порт
        /// xxxx xx01 - только через Ethernet
        /// xxxx xx11 - и через COM-порт, и через Ethernet
        /// </summary>
        public byte NetworkInterfaces
        {
            get;
            set;
        }

        public bool IsFirstCycle
        {
            get;
            set;
        }

        /// <summary>
        /// Флаг использования периода стандартного логгера (true = использовать LoggerPeriod,
        ///  false = использовать IndividualPeriod)
        /// </summary>
        public bool UseGlobalPeriod
        {
            get
            {
                return _isUseGlobalPeriod;
            }
            set
            {
                _isUseGlobalPeriod = value;
            }
        }

        /// <summary>
        /// Основное время работы логгера
        /// </summary>
        public TimeSpan IndividualPeriod
        {
            get
            {
                return _individualPeriod;
            }
            set
            {
                _individualPeriod = value;
            }
        }

        /// <summary>
        /// Периодичность запросов к контроллеру, если данные не поступают, или их ошибочное значение,
        /// сек
        /// </summary>
        public TimeSpan BaseTime
        {
            get;
            set;
        }

        /// <summary>
        /// Время ожидания нормальной связи с хабом по ZigBee, после смены сетевого адреса, сек
        /// </summary>
        public int ZigBeeActivityTimeout
        {
            get
            {
                return _zigbeeTimeout;
            }
            set
            {
                _zigbeeTimeout = value;
            }
        }

        /// <summary>
        /// Флаг необходимости перерасчета базового времени опроса
        /// </summary>
        public bool NeedUpdateBaseTime
        {
            get;
            set;
        }

        /// <summary>
        /// Рассчитанное System.Timers.Timer.Interval для опроса данного устройства
        /// </summary>
        public TimeSpan CalculatedBaseTime
        {
            get;
            set;
        }

        /// <summary>
        /// Уникальный адрес устройства
        /// </summary>
        public string UID
        {
            get;
            set;
        }

        /// <summary>
        /// Занят ли хаб
        /// </summary>
        public bool IsHolding
        {
            get;
            set;
        }

        /// <summary>
        /// Имя, прочитанное с контроллера
        /// </summary>
        public string ControllerReceivedName
        {
            get;
            set;
        }

        /// <summary>
        /// Флаг приема имени устройства, переданного контроллером 
        /// </summary>
        public bool AcceptDeviceName
        {
            get;
            set;
        }

        /// <summary>
        /// Описание устройства, прочитанное с контроллера
        /// </summary>
        public string ControllerReceivedDescription
        {
            get;
            set;
        }

        /// <summary>
        /// Флаг необходимости записи доп. иформации в контроллер
        /// </summary>
        public bool IsNeedWriteExtendedInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Таблица полученного списка файлов
        /// </summary>
        public IFileListReceivedTable FileListReceivedTable
        {
            get;
            set;
        }

        /// <summary>
        /// Нужно ли обновить топологию
        /// </summary>
        public bool NeedUpdateTopology
        {
            get;
            set;
        }

        /// <summary>
        /// Флаги прав доступа к скачиванию данных
        /// </summary>
        public Int32 Flags
        {
            get;
            set;
        }

        /// <summary>
        /// Нужно ли обновлять данные о подключенных датчиках перед опросом данных
        /// </summary>
        public bool NeedUpdateSensorsBeforeGetData
        {
            get;
            set;
        }

        /// <summary>
        /// Надо ли считать данные о полной инициализации
        /// </summary>
        public bool IsFullIntializeCompleted
        {
            get;
            set;
        }

        public IDataRecordSourceDescriptor RecordSourceDescriptor
        {
            get;
            set;
        }

        public DateTime FlagsUpdateDateTime
        {
            get;
            set;
        }

        /// <summary>
        /// Тип сетевого интерфейса хоста
        /// </summary>
        public MELRILIOInterfaceType HostInterfaceType
        {
            get
            {
                return _hostInterfaceType;
            }
            set
            {
                _hostInterfaceType = value;
            }
        }

         /// <summary>
        /// Время последнего измерения датчика
        /// </summary>
        public DateTime LastMeasureTime
        {
            get
            {
                return _lastMeasureTime;
            }
            set
            {
                _lastMeasureTime = value;
                setPropertyValue("LastMeasureTime", value);
            }
        }

        /// <summary>
        /// Адрес каталога с данными
        /// </summary>
        public string DataFolderName
        {
            get
            {
                return _dataFolderName;
            }
            set
            {
                _dataFolderName = value;
                setPropertyValue("DataFolderName", value);
            }
        }

        /// <summary>
        /// Время последней выгрузки измерения устройства
        /// </summary>
        public DateTime LastImportedMeasureTime
        {
            get
            {
                return _lastImportedMeasureTime;
            }
            set
            {
                _lastImportedMeasureTime = value;
                setPropertyValue("LastImportedMeasureTime", value);
            }
        }

        /// <summary>
        /// Время последней выгрузки данных устройства
        /// </summary>
        public DateTime LastDataImportTime
        {
            get
            {
                return _lastDataImportTime;
            }
            set
            {
                _lastDataImportTime = value;
                setPropertyValue("LastDataImportTime", value);
            }
        }

        /// <summary>
        /// Имеются ли дубликаты данных
        /// </summary>
        public bool IsDublicateData
        {
            get
            {
                return _isDublicateData;
            }
            set
            {
                _isDublicateData = value;
                setPropertyValue("IsDublicateData", value);
            }
        }

        public string DublicateDataFolder
        {
            get
            {
                return _dublicateDataFolder;
            }
            set
            {
                _dublicateDataFolder = value;
                setPropertyValue("DublicateDataFolder", value);
            }
        }


        #endregion Свойства
    }
}

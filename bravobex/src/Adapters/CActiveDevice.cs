using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using telrara.Objects;
using System.ComponentModel;
using System.Drawing.Design;
using telrara.Executors;
using telrara.Buses;
using telrara.Data;
using bravobex.Objects;

// Организация обмена данными

namespace bravobex.Adapters
{
    /// <summary>
    /// Класс базового активного оборудования.
    /// </summary>
    public abstract class CActiveDevice : CDataSourceDevice, IActiveDevice
    {
        /// <summary>
        /// Состояние соединения.
        /// </summary>
        private MELRILIOConnectionState _connectionState;

        /// <summary>
        /// Время, по истечению которого устройство должно переходить в состояние неактивности, если данные по-прежнему
        /// не поступают.
        /// </summary>
        private TimeSpan _activityTimeout;

        /// <summary>
        /// Разница во времени между датчиком и сервером.
        /// </summary>
        private TimeSpan _hardwareTimeDifference;

        /// <summary>
        /// Признак оборудования, предназначен для определения устройства оборудования, которое зарегистрировалось в
        ///базе данных. DEVICE_MODIFY: вопросительный знак (0x3F) обозначает устройства "Сервер Меркурий", 
        ///вопросительный знак + символ 1 (0xAF3F) обозначает устройства "Сервер Сигнал", s (0x7364) обозначает 
        ///датчики "Сапсан", 0x000E обозначает РИП-1мини, 0x0009 обозначает датчик диагностики, 0x8009 обозначает
        ///вариант датчика диагностики для работы по GSM-каналу.
        /// </summary>
        private ushort _deviceModify;

        /// <summary>
        /// Код детектора, детектор передает свой уникальный код при соединении с сервером.
        /// </summary>
        private int _codeNumber;

        /// <summary>
        /// Может быть использован для группировки детекторов.
        /// </summary>
        private int _groupNumber;

        /// <summary>
        /// Указывает, будет ли последний пользователь последовательно переопределениеть один и тот же номер счетчика.
        /// Возможные значения:
        /// 0 - используется счетчик двойной скорости для независимо изменяющихся ускорения и скорости;
        /// 1 - используется счетчик одинарной скорости для скорости;
        /// 2...255 - используется сетчик двойной скорости, последующие значения игнорируются.
        ///Значения этого параметра имеют смысл только для датчиков "Сапсан".
        /// </summary>
        private byte _isSerial;

        /// <summary>
        /// Номер типа (для кодирования текущих значений температуры термодатчиков системы УеЗа-486 и УеЗа 585 
        /// «Экстремум») и других параметров настроек.
        /// </summary>
        private int _typeNumber;

        /// <summary>
        /// Параметры состояния.
        /// </summary>
        protected CStateParametersList _state_parameters;

        /// <summary>
        /// Дата установки версии прошивки.
        /// </summary>
        private DateTime _firmwareVersionSetTime = DateTime.MinValue;

        /// <summary>
        /// Описание.
        /// </summary>
        private string _description = "";

        /// <summary>
        /// Версия.
        /// </summary>
        private string _firmwareVersion = string.Empty;

        /// <summary>
        /// Ревизия.
        /// </summary>
        private string _firmwareRevision = string.Empty;

        /// <summary>
        /// Признак, что оборудование в объекте доступно для произведения обмена данными.
        /// </summary>
        private bool _isEnabled = true;

        /// <summary>
        /// Серийный номер прибора.
        /// </summary>
        private string _serialNumber = string.Empty;

        /// <summary>
        /// Инициализация объекта.
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            // State parameters are rebuilt after base initialization, which replaces any list
            // assigned earlier through StateParameters.
            setStateParameters();
        }

        /// <summary>
        /// Получить идентификатор источника данных.
        /// </summary>
        /// <returns>Идентификатор источника данных.</returns>
        public override string getDataSourceID()
        {
            // The data source id is the same value as DeviceUID, so changing one changes the
            // other.
            return DataObjectUid;
        }

        /// <summary>
        /// Определитье параметры состояния.
        /// </summary>
        protected virtual void setStateParameters()
        {
            _state_parameters = new CStateParametersList();
            _state_parameters.Owner = this;
            CStateParameter last_activity_time = new CStateParameter();
            last_activity_time.Name = "LastActivityTime";
            last_activity_time.ValueType = typeof(DateTime);
            // MinValue marks that no activity has been recorded yet.
            last_activity_time.Value = DateTime.MinValue;
            _state_parameters.addParameter(last_activity_time);
        }
        
        /// <summary>
        /// Добавить в модель по умолчанию.
        /// </summary>
        public void addToPredefinedModel()
        {
        }

        /// <summary>
        /// Получить расширенное состояние объекта.
        /// </summary>
        /// <returns>Расширенное состояние объекта.</returns>
        public object getExtendedState()
        {
            return null;
        }

        /// <summary>
        /// Обновить временные рамки активности.
        /// </summary>
        /// <param name="state">Новое состояние устройства.</param>
        public void updateActivityTime(MELRILIOConnectionState state)
        {
            ConnectionState = state;
            _state_parameters.setParameterValue("LastActivityTime", CHardwareHelper.getHardwareTime());
        }

        /// <summary>
        /// Определить дату, до которой считать данные устаревшими.
        /// </summary>
        /// <param name="state">Новый статус.</param>
        public void updateInformationalActivityTime(MELRILIOConnectionState state)
        {
            // Ответ без данных: устройство на связи, время последних данных не меняется.
            // An answer without data: the device is connected, the time of its last data stays.
            ConnectionState = state;
        }

        /// <summary>
        /// Обновить информацию об измеряемых параметрах.
        /// </summary>
        /// <param name="value">Новое значение записи со всеми ее параметрами.</param>
        public void updateLimitsByValue(IDataRecordValue value)
        {
        }

        /// <summary>
        /// Поиск первого объекта по его UID
        /// </summary>
        /// <param name="uid">UID</param>
        /// <returns>Активное устройство</returns>
        public IObject findInChildByUID(string uid)
        {
            if (string.IsNullOrWhiteSpace(uid))
            {
                return null;
            }

            List<IActiveDevice> devices = new List<IActiveDevice>();
            // Only children implementing IActiveDevice are examined; when several share the id,
            // the first one found is returned.
            getAllChildsCast(devices, x => x.getDataSourceID() == uid);
            if (devices.Count() > 0)
            {
                return devices.First();
            }
            
            return null;
        }

        #region IActiveDevice Members

        /// <summary>
        /// Время, по истечению которого устройство должно переходить в состояние неактивности, если данные по-прежнему не поступают.
        /// </summary>
        public TimeSpan ActivityTimeout
        {
            get
            {
                return _activityTimeout;
            }
            set
            {
                _activityTimeout = value;
            }
        }

        /// <summary>
        /// Код детектора, детектор передает свой уникальный код при соединении с сервером.
        /// </summary>
        public int CodeNumber
        {
            get
            {
                return _codeNumber;
            }
            set
            {
                _codeNumber = value;
            }
        }

        /// <summary>
        /// Каталожное имя устройства.
        /// </summary>
        public String CatologyDeviceName { get; set; }

        /// <summary>
        /// Состояние соединения.
        /// </summary>
        public MELRILIOConnectionState ConnectionState
        {
            get
            {
                return _connectionState;
            }
            set
            {
                _connectionState = value;
            }
        }

        /// <summary>
        /// Имя по умолчанию.
        /// </summary>
        public string DefaultName
        {
            get
            {
                // The name is always computed, so assigned values are discarded.
                return getDefaultName();
            }
            set
            {
            }
        }

        /// <summary>
        /// Описание.
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        /// <summary>
        /// Признак оборудования - предназначен для определения устройства оборудования, которое зарегистрировалось в базе данных. 
        /// DEVICE_MODIFY: вопросительный знак (0x3F) обозначает устройства "Сервер Меркурий", вопросительный знак + символ 1 (0xAF3F) обозначает устройства "Сервер Сигнал", 
        /// s (0x7364) обозначает датчики "Сапсан", 0x000E обозначает РИП-1мини, 0x0009 обозначает датчик диагностики, 0x8009 обозначает вариант датчика диагностики для работы по GSM-каналу.
        /// </summary>
        public ushort DeviceModify
        {
            get
            {
                return _deviceModify;
            }
            set
            {
                _deviceModify = value;
            }
        }

        /// <summary>
        /// Идентификатор источника данных.
        /// </summary>
        public string DeviceUID
        {
            get
            {
                return DataObjectUid;
            }
            set
            {
                DataObjectUid = value;
            }
        }

        /// <summary>
        /// Версия прошивки устройства.
        /// </summary>
        public string FirmwareRevision
        {
            get
            {
                return _firmwareRevision;
            }
            set
            {
                _firmwareRevision = value;
            }
        }

        /// <summary>
        /// Версия прошивки.
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                return _firmwareVersion;
            }
            set
            {
                _firmwareVersion = value;
            }
        }

        /// <summary>
        /// Дата установки версии прошивки.
        /// </summary>
        public DateTime FirmwareVersionSetTime
        {
            get
            {
                return _firmwareVersionSetTime;
            }
            set
            {
                _firmwareVersionSetTime = value;
            }
        }

        /// <summary>
        /// Номер группы.
        /// </summary>
        public int GroupNumber
        {
            get
            {
                return _groupNumber;
            }
            set
            {
                _groupNumber = value;
            }
        }

        /// <summary>
        /// Разница во времени между датчиком и сервером.
        /// </summary>
        public TimeSpan HardwareTimeDifference
        {
            get
            {
                return _hardwareTimeDifference;
            }
            set
            {
                _hardwareTimeDifference = value;
            }
        }

        /// <summary>
        /// Указывает, будет ли последний пользователь последовательно переопределениеть один и тот же номер счетчика.
        /// Возможные значения:
        /// 0 - используется счетчик двойной скорости для независимо изменяющихся ускорения и скорости;
        /// 1 - используется счетчик одинарной скорости для скорости;
        /// 2…255 - используется сетчик двойной скорости, последующие значения игнорируются.
        /// Значения этого параметра имеют смысл только для датчиков "Сапсан".
        /// </summary>
        public byte IsDeviceSerial
        {
            get
            {
                return _isSerial;
            }
            set
            {
                _isSerial = value;
            }
        }

        /// <summary>
        /// Признак, что оборудование в объекте доступно для произведения обмена данными.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
            }
        }

        public string SegmentGuid { get; set; }

        /// <summary>
        /// Серийный номер прибора.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return _serialNumber;
            }
            set
            {
                _serialNumber = value;
            }
        }

        /// <summary>
        /// Параметры состояния.
        /// </summary>
        public CStateParametersList StateParameters
        {
            get
            {
                return _state_parameters;
            }
            set
            {
                _state_parameters = value;
            }
        }

        /// <summary>
        /// Номер типа (для кодирования текущих значений температуры термодатчиков системы УеЗа-486 и УеЗа 585 «Экстремум») и других параметров настроек.
        /// </summary>
        public int TypeNumber
        {
            get
            {
                return _typeNumber;
            }
            set
            {
                _typeNumber = value;
            }
        }

        /// <summary>
        /// Последняя запись данных.
        /// </summary>
        public IDataRecord LastValue { get; set; }

        #endregion
    }
}

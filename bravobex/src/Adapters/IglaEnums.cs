namespace bravobex.Adapters
{
    /// <summary>
    /// Этапы цикла сбора данных с устройства Игла
    /// </summary>
    public enum IglaCycleStage
    {
        /// <summary>
        /// Получение версии прошивки
        /// </summary>
        GET_FIRMWARE_VERSION = 0,
        /// <summary>
        /// Получение времени контроллера
        /// </summary>
        GET_DEVICE_TIME = 1,
        /// <summary>
        /// Установка времени контроллера
        /// </summary>
        SET_DEVICE_TIME = 2,
        /// <summary>
        /// Получение рабочей сетки устройства
        /// </summary>
        GET_WORK_TIMETABLE = 3,
        /// <summary>
        /// Установка рабочей сетки на устройство 
        /// </summary>
        SET_WORK_TIMETABLE = 4,
        /// <summary>
        /// Получение информации об устройстве (Описание)
        /// </summary>
        GET_CONTROLLER_TEXT_DESCRIPTION = 5,
        /// <summary>
        /// Установление режима работы фильтра
        /// </summary>
        SET_FREQUENCY_FILTER_SETTINGS = 6,
        /// <summary>
        /// Получение расширенной информации
        /// </summary>
        GET_CONTROLLER_EXTENDED_INFO = 7,
        /// <summary>
        /// Получить информацию о состоянии устройства
        /// </summary>
        GET_CONTROLLER_STATE = 8,
        /// <summary>
        /// Получить информацию о топологии сети
        /// </summary>
        GET_TOPOLOGY = 9,
        /// <summary>
        /// Сброс флагов состояния прибора
        /// </summary>
        RESET_DEVICE_FLAGS = 10,
        /// <summary>
        /// Получение информации об архивных файлах устройства
        /// </summary>
        GET_DATA_FILE_LIST = 11,
        /// <summary>
        /// Получение данных из памяти контроллера
        /// </summary>
        GET_MEMORY_DATA = 12,
        /// <summary>
        /// Проверка топологии сети
        /// </summary>
        CHECK_TOPOLOGY = 13,
        /// <summary>
        /// Считывание коэффициентов калибровки электронной схемы 
        /// </summary>
        GET_COEFFICIENTS = 14,
        /// <summary>
        /// Обновление текущих значений измеряемых параметров
        /// </summary>
        UPDATE_CURRENT_DATA = 15,
        /// <summary>
        /// Получить текущие значения измеряемых параметров
        /// </summary>
        GET_CURRENT_DATA = 16,
        /// <summary>
        /// Цикл сбора данных завершен
        /// </summary>
        CYCLE_FINISHED = 17,
        /// <summary>
        /// Данные получены с перепрошитого устройства (все из флеш-памяти для тестирования)
        /// </summary>
        GET_MEMORY_DATA_FLASH = 32,
        /// <summary>
        /// Проверка топологии сети в перепрошивном устройстве
        /// </summary>
        CHECK_TOPOLOGY_FLASH = 33,
        /// <summary>
        /// Получение параметров калибровки в перепрошивном устройстве
        /// </summary>
        GET_COEFFICIENTS_FLASH = 34,
        /// <summary>
        /// Устройство перепрошито и все данные получены
        /// </summary>
        READ_FLASH_DATA_FINISHED = 35,

        /// <summary>
        /// Получить файлы удалённой директории
        /// </summary>
        GET_FILE_LIST_CHANGE_DIRECTORY = 48,

        /// <summary>
        /// Получить файлы из файл-листа
        /// </summary>
        GET_FILE_LIST_ITEMS,

        /// <summary>
        /// Завершение получения файлов удалённой директории
        /// </summary>
        GET_FILE_LIST_FINISHED
    }

    /// <summary>
    /// Флаги
    /// </summary>
    public enum IglaFlags
    {
        /// <summary>
        /// Проблемы с памятью
        /// </summary>
        MEMORY_CARD_ERROR = 0x01,
        /// <summary>
        /// Разрядился аккумулятор
        /// </summary>
        BATTERY_VOLTAGE_LOW = 0x02,
        /// <summary>
        /// Ошибка питания (отключено внешнее питание)
        /// </summary>
        EXTERNAL_POWER_BAD = 0x10,

        /// <summary>
        /// Обнаружен сброс по watch dog
        /// </summary>
        WDT_RESET = 0x0100,
        /// <summary>
        /// The next flags carry no comments; each one is a separate bit.
        /// </summary>
        PERIOD_IS_SHORT = 0x0200,
        CAN_TIMEOUT = 0x0400,
        ZIGBEE_TIMEOUT = 0x0800,
        TOPOLOGY_WAS_CHANGED = 0x1000,
        PARAMETERS_CHANGED_SD = 0x2000,
        DATA_READY=0x4000,

        /// <summary>
        /// Bit 16, higher than all other flags.
        /// </summary>
        LINE_ERROR = 0x010000,

        /// <summary>
        /// Критическая ошибка в работе контроллера
        /// </summary>
        CONTROLLER_CRITICAL_ERROR = 0x04,
        /// <summary>
        /// ошибка ПО
        /// </summary>
        SOFTWARE_ERROR = 0x08
    }

    /// <summary>
    /// Состояние соединения с сетью
    /// </summary>
    public enum MELRILIOConnectionState
    {
        /// <summary>
        /// Не подключено: не подключен адаптер к компьютеру, адаптер занят, etc
        /// </summary>
        CONNECTION_STATE_UNKNOWN = 0,
        /// <summary>
        /// Нет скана, мы выключены
        /// </summary>
        NOT_CONNECTED,
        /// <summary>
        /// Есть ZigBee-сканирование поиск радиоконтроллеров
        /// </summary>
        ZIG_BEE_CONNECTED,
        /// <summary>
        /// Есть CAN-сканирование, ищем CAN-контроллеры
        /// </summary>
        WIRE_CONNECTED
    }

    /// <summary>
    /// Режим работы с транком
    /// </summary>
    public enum MELRILIOGetArchiveDataMode
    {
        /// <summary>
        /// Получение диапазона погружённых измерений отключено
        /// </summary>
        GET_DATA_DISABLED=0,
        /// <summary>
        /// Запрос только последних значений измерений
        /// </summary>
        GET_DATA_LAST_VALUE= 0x01,
        /// <summary>
        /// Получение диапазона измерений начиная с последней записи (нужно только для случая записи одной последней точки)
        /// </summary>
        GET_DATA_EMPTY_BASE=0x02
    }

    /// <summary>
    /// Признак типа авторизации по умолчанию
    /// </summary>
    public enum MELRILIOAutorizationType
    {
        /// <summary>
        /// Авторизация в хосте всех устройств отключена
        /// </summary>
        AUTORIZATION_DISABLED = 0,
        /// <summary>
        /// Хост должен автоматически авторизовывать все устройства
        /// </summary>
        AUTORIZATION_ALL = 1
    }

    /// <summary>
    /// Состояние цикла для этапа сбора данных
    /// </summary>
    public enum MELRILIOControllerCycleStageState
    {
        /// <summary>
        /// Цикл запущен
        /// </summary>
        STAGE_STARTED = 0,
        /// <summary>
        /// Выполняется задания цикла
        /// </summary>
        STAGE_WORKING = 1,
        /// <summary>
        /// Цикл выполнен полностью
        /// </summary>
        STAGE_COMPLETED = 2
    }
}

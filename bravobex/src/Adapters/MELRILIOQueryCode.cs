using telrara;
using telrara.Objects;

namespace bravobex.Adapters
{
  /// <summary>
  /// Members after the first take implicit values counting up from 2000, so
  /// SHOW_SCENARIO_TREE_CONTEXT_MENU is 2001 and ADD_ONE_DATA_RECORD is 2002. Inserting, removing
  /// or reordering a member shifts the number of every member after it. Add new codes only at the
  /// end if the numbers are stored or passed between modules.
  /// </summary>
  public enum MELRILIOQueryCode
  {
    /// <summary>
    /// Показать контекстное меню объекта анализа по дереву объектов программы
    /// </summary>
    SHOW_SPECIFIED_OBJECT_TREE_CONTEXT_MENU = 2000,

    /// <summary>
    /// Показать контекстное меню дерева сценариев
    /// </summary>
    SHOW_SCENARIO_TREE_CONTEXT_MENU,

    /// <summary>
    /// Добавить одну запись данных
    /// </summary>
    ADD_ONE_DATA_RECORD,

    /// <summary>
    /// Добавить простой массив записей данных
    /// </summary>
    ADD_DATA_RECORDS,

    /// <summary>
    /// Сбросить добавленные записи в БД
    /// </summary>
    FLUSH_DATA_RECORDS,

    /// <summary>
    /// опрос регистратора
    /// </summary>
    START_DATA_AQUISITION,

    /// <summary>
    /// This gets 2006, directly after START_DATA_AQUISITION at 2005. It takes no doc comment, but
    /// moving it would renumber every later code.
    /// </summary>
    START_DATA_AQUISITION_IMITATION,
    
    /// <summary>
    /// прервать опрос регистратора
    /// </summary>
    STOP_DATA_AQUISITION,

    /// <summary>
    /// This is 2008. Codes without summaries still hold their slot in the sequence, so deleting one
    /// that looks unused changes the values of all the codes below it.
    /// </summary>
    CALCULATE_POINTS_PARAMETERS,

    SHOW_RESULT_TREE_CONTEXT_MENU,

    /// <summary>
    /// This is 2010. It follows SHOW_RESULT_TREE_CONTEXT_MENU at 2009.
    /// </summary>
    GET_DATA_SOURCES_LIST,

    /// <summary>
    /// Запросить у хоста подтверждение на разрешение
    /// </summary>
    ENABLE_HOST,

    /// <summary>
    /// Запросить у хоста подтверждение на возобновление опроса
    /// </summary>
    RESTORE_HOST,

    /// <summary>
    /// Записать данные в устройство
    /// </summary>
    SEND_DATA_TO_DEVICE,

    /// <summary>
    /// Запросить у модуля доступа конкретное устройство
    /// </summary>
    AUTORIZE_DEVICE,

    /// <summary>
    /// Получить устройство из глобального кэша по его ID
    /// </summary>
    GET_DEVICE_BY_UID,

    /// <summary>
    /// Получить устройство из глобального кэша по его серийному номеру
    /// </summary>
    GET_DEVICE_BY_SERIAL_NUMBER,

    /// <summary>
    /// Создать устройство - заглушку
    /// </summary>
    CREATE_DEVICE,

    /// <summary>
    /// Восстановить иерархию устройства
    /// </summary>
    RESTORE_DEVICE_HIERARCHY,

    /// <summary>
    /// Установка отображаемого канала измерений для объекта, ссылающегося на него
    /// </summary>
    SET_MULTIPLEXOR_CHANNEL,

    /// <summary>
    /// Запрос данных текущего опроса устройства
    /// </summary>
    GET_CURRENT_DEVICE_DATA,

    /// <summary>
    /// проверка связи между двумя заданными устройствами          
    /// </summary>
    DEVICE_TEST,

    /// <summary>
    /// Начать пинг системы
    /// </summary>
    SEND_PING,

    /// <summary>
    /// This sits between SEND_PING and START_DEVICE_PINGING. Its position, not just its name, fixes
    /// its value.
    /// </summary>
    RECEIVE_PING,

    /// <summary>
    /// Начать пинг системы
    /// </summary>
    START_DEVICE_PINGING,

    /// <summary>
    /// Остановить пинг системы
    /// </summary>
    STOP_DEVICE_PINGING,

    /// <summary>
    /// Добавить перечень пакетов сообщений
    /// </summary>
    ADD_MESSAGE_PACK,

    /// <summary>
    /// Получить время устройства
    /// </summary>
    GET_DEVICE_TIME,

    /// <summary>
    /// Установить время устройства
    /// </summary>
    SET_DEVICE_TIME,

    /// <summary>
    /// Получить период опроса для указанного устройства
    /// </summary>
    GET_DEVICE_PERIOD,

    /// <summary>
    /// Установить период опроса для указанного устройства
    /// </summary>
    SET_DEVICE_PERIOD,

    /// <summary>
    /// This has no explicit value, so it is one more than SET_DEVICE_PERIOD.
    /// </summary>
    SET_DEVICE_POWER_STATE,

    /// <summary>
    /// Получить декодер для устройства в виде объеата
    /// </summary>
    GET_DECODER_FOR_DEVICE,

    /// <summary>
    /// Запросить оставшуюся память устройства
    /// </summary>
    GET_FREE_MEMORY,

    /// <summary>
    /// Запросить данные о расходе батареи устройства
    /// </summary>
    GET_BATTERY_VOLTAGE,

    GET_FLASH_MEMORY_DATA,
    
    ERASE_FLASH_MEMORY,

    /// <summary>
    /// Запросить версию прошивки устройства
    /// </summary>
    GET_FIRMWARE_VERSION,
    
    ADD_DUMP_VALUES,
    
    PARSE_DUMP,

    ADD_HARDWARE_EVENT_LIST,

    FLUSH_HARDWARE_EVENTS,

    THIN_OUT_MESSAGES_ENABLE,

    GET_PROJECTS_LIST,

    /// <summary>
    /// Запрос на смену префикса для имён таблиц
    /// </summary>
    SET_TABLE_PREFIX,

    /// <summary>
    /// Запросить добавление события в таблицу сообщений
    /// </summary>
    ADD_NOTIFICATION,
     
    /// <summary>
    /// запрос перечня диалоговых объектов для таблицы сообщений
    /// </summary>
    GET_NOTIFICATION_TABLES,

    /// <summary>
    /// запрос список диалоговых объекторв для таблицы сообщений
    /// </summary>
    SAVE_NOTIFICATION_TABLES,

    /// <summary>
    /// Запрос линии связи
    /// </summary>
    GET_LINE_ADAPTER,

    /// <summary>
    /// Запрос списка датчиков
    /// </summary>
    FIND_SENSORS,

    /// <summary>
    /// Запрос списка трактов
    /// </summary>
    FIND_TRAILS,

    /// <summary>
    /// Запрос списка регистраторов
    /// </summary>
    FIND_REGISTRATORS,

    /// <summary>
    /// Запрос на получение последних данных датчика
    /// </summary>
    START_GET_LAST_DATA,

    /// <summary>
    /// Запрос на остановку получения последних данных датчика
    /// </summary>
    STOP_GET_LAST_DATA,

    /// <summary>
    /// Запрос на получения данных от датчика по прошествии интервала 
    /// </summary>
    GET_LAST_DATA,

    /// <summary>
    /// Запрос к модулю доступа для получения списка типов датчиков
    /// </summary>
    GET_SENSOR_TYPES_LIST,

    /// <summary>
    /// This is the change counterpart of GET_SENSOR_TYPES_LIST and comes right after it in the
    /// numbering.
    /// </summary>
    CHANGE_SENSOR_TYPES,

    /// <summary>
    /// Запрос на получение списка шаблонов импорта
    /// </summary>
    GET_IMPORT_TEMPLATES_LIST,

    /// <summary>
    /// Запрос на изменение списка шаблонов импорта
    /// </summary>
    CHANGE_IMPORT_TEMPLATES_LIST,

    /// <summary>
    /// Запрос на создание шаблона импорта
    /// </summary>
    CREATE_IMPORT_TEMPLATE,

    /// <summary>
    /// The spelling of the name is part of the public contract. Renaming it breaks every caller
    /// that refers to it by name.
    /// </summary>
    ENABLE_SCHEDULLER,

    EXECUTE_SCHEDULLER_TASKS,

    /// <summary>
    /// Изменить настройки хранилища данных (FILE, DB)
    /// </summary>
    CHANGE_DATA_STORAGE_SETTINGS, 

    /// <summary>
    /// Запросить список событий аппаратуры
    /// </summary>
    GET_HARDWARE_EVENTS,

    /// <summary>
    /// Запросить список событий аппаратуры с учётом стратегии кэширования
    /// </summary>
    GET_HARDWARE_EVENTS_BY_CACHE_STRATEGY,

    /// <summary>
    /// Очистить локальный кэш событий аппаратуры
    /// </summary>
    CLEAN_HARDWARE_EVENTS_CACHE,

    /// <summary>
    /// This is implicitly numbered like its neighbours. Keep it in place so that the later codes
    /// keep their values.
    /// </summary>
    ENABLE_TIMER_MESSAGE,

    /// <summary>
    /// Запросить подключения к серверу базы данных
    /// </summary>
    TRY_CONNECT_TO_DATABASE_SERVER,

    /// <summary>
    /// Запросить подключения к базе данных
    /// </summary>
    TRY_CONNECT_TO_DATABASE,

    /// <summary>
    /// Запросить подключения к базе данных с указанием префикса
    /// </summary>
    TRY_SET_TABLE_PREFIX,

    /// <summary>
    /// Запрос возможность пользователя писать в таблицу БД
    /// </summary>
    IS_USER_HAS_WRITE_PRIVS,

    /// <summary>
    /// This comes after IS_USER_HAS_WRITE_PRIVS and before CREATE_DATABASE in the sequence.
    /// </summary>
    GET_DATABASE_LIST,

    /// <summary>
    /// Запрос на создание БД
    /// </summary>
    CREATE_DATABASE,
     
    /// <summary>
    /// This is the start of a block of codes without summaries. Each one still takes the next
    /// number in turn.
    /// </summary>
    UPDATE_PROJECT_SETTINGS,

    UPDATE_FIRMWARE,

    CALCULATE_PARAMETER_VALUE,

    ADD_TEMPLATE,

    DELETE_TEMPLATE,

    SAVE_TEMPLATES,

    COPY_TEMPLATE,

    /// <summary>
    /// REFRESH_TEMPLATES and FULL_REFRESH_TEMPLATES are separate codes with consecutive values.
    /// Handlers that treat them differently depend on both existing.
    /// </summary>
    REFRESH_TEMPLATES,
    
    /// <summary>
    /// создает заново доступные шаблоны 
    /// </summary>
    FULL_REFRESH_TEMPLATES,

    GET_TEMPLATE_BY_NAME,

    GET_CURRENT_TEMPLATES,

    GET_TEMPLATE_BY_CAPTION,

    /// <summary>
    /// Запросить сохранение шаблона в папку глобальных шаблонов
    /// </summary>
    SAVE_TEMPLATE_AS_GLOBAL,

    /// <summary>
    /// Получить категорию шаблонов
    /// </summary>
    GET_TEMPLATE_CATEGORY,

    CALCULATE_FUNCTION_BY_VALUES_AND_SPAN,

    IMPORT_EXCHANGE_FILE,
   
    /// <summary>
    /// Запрос на выбор проекта
    /// </summary>
    SELECT_PROJECT,

    UPDATE_PARAMETERS_CHILD_OBJECTS,

    /// <summary>
    /// Запрос на подписку на прогресс
    /// </summary>
    SUBSCRIBE_TO_PROGRESS,

    /// <summary>
    /// Запрос на отписку от прогресса
    /// </summary>
    OPTOUT_FROM_PROGRESS,

    START_CHECK_VALUES,

    GET_SETTINGS_CATEGORIES,

    HARDWARE_ACCIDENTS_LIST,

    MEASURE_ACCIDENTS_LIST,

    SET_PARAMETER_PROPERTIES_DEFAULT,

    SET_DEVICE_PROPERTIES_DEFAULT,

    SET_PROPERTY_ALL_PARAMETERS,

    SET_PROPERTY_ALL_DEVICES,

    /// <summary>
    /// Запрос обновления списка проектов
    /// </summary>
    UPDATE_PROJECTS_LIST,

    /// <summary>
    /// Запрос настроек таблицы проектов
    /// </summary>
    GET_PROJECTS_TABLE,
    
    /// <summary>
    /// Запрос на добавление нового проекта к списку
    /// </summary>
    ADD_NEW_PROJECT_TO_PROJECT_LIST,

    /// <summary>
    /// Запрос на сохранение списка проектов
    /// </summary>
    SAVE_PROJECTS_LIST_CHANGES,

    FIND_ZIGBEE_ADAPTER,

    /// <summary>
    /// START_HOST, STOP_HOST and DISABLE_HOST are far apart in the list, so their values are not
    /// consecutive.
    /// </summary>
    START_HOST,

    SELECT_DB_PROJECT,

    LOAD_TEMPLATE_CONTAINER_FROM_DB,

    SAVE_TEMPLATE_CONTAINER_TO_DB,

    LOAD_TEMPLATE_FROM_DB,

    SAVE_TEMPLATE_TO_DB,

    /// <summary>
    /// Запрос обновления списка проектов
    /// </summary>
    DB_UPDATE_PROJECTS_LIST,

    /// <summary>
    /// Запрос настроек таблицы проектов
    /// </summary>
    DB_GET_PROJECTS_TABLE,
    
    /// <summary>
    /// Запрос на добавление нового проекта к списку
    /// </summary>
    DB_ADD_NEW_PROJECT_TO_PROJECT_LIST,

    /// <summary>
    /// Запрос на сохранение списка проектов
    /// </summary>
    DB_SAVE_PROJECTS_LIST_CHANGES,

    /// <summary>
    /// SET_GLOBAL_PERIOD, GET_GLOBAL_PERIOD and CHANGE_GLOBAL_PERIOD are three distinct codes.
    /// BRAVOBEXQueryCode also has a GET_GLOBAL_PERIOD, but it is a different type with a different
    /// value.
    /// </summary>
    SET_GLOBAL_PERIOD,

    /// <summary>
    /// Запрос настроек таблицы проектов по умолчанию
    /// </summary>
    DB_GET_DEFAULT_PROJECTS_TABLE,

    DB_DEVICE_WAS_DRAGGED,

    GET_GLOBAL_PERIOD,

    CHANGE_GLOBAL_PERIOD,

    /// <summary>
    /// запрос удаления объекта из базы данных
    /// </summary>
    DB_DELETE_ITEM,

    SET_TIME_OFFSET,

    GET_SETTINGS_TEMPLATE_FIELD_VALUE,

    SHOW_MASK,

    HIDE_MASK,

    GET_DEVICE_MEMORY_DATA_COUNT,
    
    STOP_HOST,

    DISABLE_HOST,

    SET_ADDITIONAL_APPLY_CHANGE_PROCESSOR,

    DELETE_ADDITIONAL_APPLY_CHANGE_PROCESSOR,

    SET_ADDITIONAL_SEND_CHANGE_PROCESSOR,

    DELETE_ADDITIONAL_SEND_CHANGE_PROCESSOR,

    /// <summary>
    /// This sits in the same enum region as the host and processor codes and takes its number from
    /// its position.
    /// </summary>
    SET_ZERO_PERIOD_MODE,

    SHOW_INDICATOR_WINDOW,

    GET_LAST_DATARECORD_DATETIME,

    ENABLE_EVENT_LISTENERS,

    UPDATE_VALUE_TYPE_BY_DEVICE_TYPE,

    UPDATE_CATALOGUE_PROPERTIES,

    GET_ALL_DEVICES_NAMES,

    SEND_DATA_TO_END_DEVICE,

    SET_ALL_PARAMETERS_RANGES,

    SIMPLE_CALCULATE_PARAMETER_VALUE,

    ADDITIONAL_BEFORE_REMOVE,

    /// <summary>
    /// Запускает поток опроса состояния устройства
    /// </summary>
    START_DEVICE_STATE_MONITORING,

    /// <summary>
    /// Останавливает поток опроса состояния устройства
    /// </summary>
    STOP_DEVICE_STATE_MONITORING,

    DROP_DATABASE_SCHEMA,

    RESET_PING_TIMER,

    SET_PROPERTY_ALL_WIDGETS,

    /// <summary>
    /// Запрос подоключения контроллера к хосту
    /// </summary>
    CONNECT_TO_HOST,

    /// <summary>
    /// Начать автоматическое выкачивание данных из контроллера
    /// </summary>
    START_HOST_CONTROLLER_INTERROGATION,

    /// <summary>
    /// Прекратить автоматическое выкачивание данных из контроллера
    /// </summary>
    STOP_HOST_CONTROLLER_INTERROGATION,

    START_SAVE_DEVICE_STATE_TO_DB,

    SHOW_OBJECTS_WPF_TREE_MENU,

    GET_HANDBOOK_DEVICE_DESCRIPTION,

    /// <summary>
    /// The spelling of the name is part of the contract, so do not correct it without updating
    /// every user of the name.
    /// </summary>
    GENERATE_DEFAUL_DB_STRUCTURE,

    START_FUSED_APPLICATIONS,

    CREATE_DB_ONLY,

    IMPORT_BRAVOBEX_FILE_WITH_MEASURES_AND_OBJECTS,

    SHOW_IMPORT_FILE_FORM_FROM_DRIVE,

    /// <summary>
    /// запрос на импорт файла топологии
    /// </summary>
    IMPORT_TOPLOGY_FILE,

    /// <summary>
    /// Запрос подоключения контроллера к хосту через сокет
    /// </summary>
    CONNECT_TO_HOST_VIA_SOCKET,
    
    LISTEN_SOCKET_PORT,

    /// <summary>
    /// The remote host codes from here onward are numbered consecutively. Inserting one among them
    /// renumbers the rest of the list.
    /// </summary>
    START_REMOTE_HOST,
    
    STOP_REMOTE_HOST,
    
    SINGLE_REQUEST_REMOTE_HOST,

    READ_DEVICE_MEMORY_REMOTE_HOST,

    MOVE_HOST_FORM_ON_TOP,

    CLOSE_REMOTE_HOST,

    SET_COMPONENT_MANAGER_REMOTE_HOST_EXECUTOR,

    GET_AVAILABLE_DATES,

    GET_CURRENT_HOST_STATE,

    NOTIFY_CLIENT_HOST_STARTED,

    NOTIFY_CLIENT_HOST_STOPPED,

    SEND_MESSAGE_ALL_CLIENTS,

    SEND_PROCESS_ALL_CLIENTS,

    CREATE_CHART_CONTEXT_MENU,

    SELECT_SETTINGS_CATEGORY,

    GET_SENSOR_ERROR,

    SET_SETTINGS_CATEGORIES_PANELS,

    SAVE_DEVICE_STATE_TO_DB,

    CREATE_NEW_DB_PROJECT,

    SAVE_CURRENT_DB_PROJECT,

    /// <summary>
    /// запрос на импорт файла топологии из монитора в БД
    /// </summary>
    IMPORT_MPRJ_FILE_TO_DB,

    GET_GRAPH_PRINT_COMMENT,

    READ_DEVICE_MEMORY,

    GET_DATES_DEVICE_HAS_DATA,

    CREATE_DEFAULT_DB_PROJECT,

    WRITE_DATA_RECORD_TO_SENSOR,

    CREATE_TABLE_CONTEXT_MENU,

    GET_CURRENT_PROJECT_PROPERTIES,

    SET_CURRENT_PROJECT_PROPERTIES,

    UPDATE_DEVICE_FILE_LIST_TABLE,

    CHECK_ELECTRONIC_MARK_PROPERTIES,

    UPDATE_HARDWARE_STATE_FROM_DB,

    IS_REMOTE_HOST_CONNECTED,

    SET_ZERO_VALUE_WAS_REQUESTED,

    CHANGE_SENSOR_VALUE_TYPE,

    /// <summary>
    /// BRAVOBEXQueryCode has a member with the same name. The two are different types with different
    /// numeric values.
    /// </summary>
    CAN_RESTART_HOST_QUERY,

    GET_CURRENT_PROJECT_DB_PROPERTIES,

    SET_SOCKET_EXECUTOR_COMPONENT_MANAGER,

    CHANGE_PROPERTY_CONFIRMATION_STATE,

    CHANGE_PROPERTY_CONFIRMATION_STATE_CLIENT,

    DECODE_HARDWARE_MESSAGE,

    PARSE_COMMAND_STRING,

    GET_DEFAULT_PROJECT_PROPERTIES,

    DELETE_EVENTS_FROM_DB,

    CREATE_PROJECT_MENU,

    CREATE_MEASURES_MENU,

    CREATE_HELP_MENU,

    EDIT_LINK_PROPERTY,

    EDIT_DATE_INTERVAL_PROPERTY,

    REMOVE_RECORDS_FROM_LISTS,

    CHANGE_RECORD_VISIBILITY,

    START_HOST_CONTROLLER_FTP_INTERROGATION,
    
    STOP_HOST_CONTROLLER_FTP_INTERROGATION,

    IMPORT_HOST_CONTROLLER_FTP_DATA,

    STOP_SAVE_DEVICE_STATE_TO_DB,

    READ_DEVICE_MEMORY_WITH_CONFIRMATION,

    SAVE_CHANGES_QUERY,

    GET_REPORT_DATA_FROM_WIDGET,

    HOST_CONTROLLER_FTP_UPLOAD_FIRMWARE,

    EXPORT_REPORT_DOCX,

    EDIT_DATASOURCE_PARAMETERS,

    SET_TABLE_STYLE_PROPERTY_ALL_DEVICES,

    GET_DOCS_LOCAL_FOLDER,

    EXPORT_REPORT_PDF,

    GET_DEFAULT_DOCUMENT,

    GET_CONVERTOR_PLUGIN,

    DELETE_TREE_OBJECT,

    GET_CONVERTOR_PLUGIN_LIST,

    ADD_MONITORING_OBJECT_EVENT_LIST,

    GET_MONITORING_OBJECT_EVENTS,

    GET_MONITORING_OBJECT_EVENTS_BY_CACHE_STRATEGY,

    CLEAN_MONITORING_OBJECT_EVENTS_CACHE,

    FLUSH_MONITORING_OBJECT_EVENTS,

    ADD_MONITORING_OBJECT_EVENT,

    REMOVE_MONITORING_OBJECT_EVENT,

    UPDATE_MONITORING_OBJECT_EVENT,

    HOST_CONTROLLER_GET_DATA_SYNCHRONOUSLY,

    GET_DEVICE_INFO_FROM_PRODUCER_DB,

    ADD_DEVICE_TO_PRODUCER_DB,

    SET_HOST_CONTROLLER_TIME,

    GET_ZERO_VALUE_PROPERTY_STRING,

    GET_STRING_DATA_FROM_OBJECT,

    CHECK_NOTIFICATION_TIMER,

    FIND_DOCUMENT_PARENT,

    SHOW_WIDGET_TREE_CONTEXT_MENU,

    GET_TEMPERATURE_COEFFICIENT,

    CHANGE_RECORDS_VISIBILITY,

    CREATE_DOCUMENT_IN_WIDGET_CONTEXT_MENU,

    SET_CUSTOM_AUTORIZATION,

    GET_DEFAULT_TEMPLATE,

    CLEAN_LOCAL_MO_EVENTS_LIST,

    CHANGE_AUTORIZATION_TYPE,

    SET_CUSTOM_MESSAGE_DECODING,

    LOGIN_USER_PRODUCER_DB,

    ADD_DEVICE_TEST_RESULT_PRODUCER_DB,

    GET_STATE_MONITORING_DEVICES,

    IMPORT_EMAIL,

    SAVE_AND_SEND_SYNC_TEMPLATES,

    FORCE_APPLY_SYNC,

    FORCE_SEND_SYNC,

    SET_PIN,

    FIND_KEY,

    GET_KEY_TIME,

    BEGIN_NEW_DATARECORD_SEGMENT,

    MERGE_WITH_NEXT_DATARECORD_SEGMENT,

    MERGE_WITH_PREVIOUS_DATARECORD_SEGMENT,

    MERGE_DATARECORDS_IN_ONE_SEGMENT,

    SPLIT_DATA_RECORDS_IN_SEGMENTS,

    ENCODE_OBJECT_DATA_MATRIX,

    READ_DEVICE_MEMORY_SPECIFIED_EXECUTOR,

    REMOVE_MONITORING_OBJECT_EVENT_LIST,

    SET_CONTROLLER_REDIRECTOR,

    SEND_SYNC_TEMPLATES,

    FIND_ADAPTER_DEVICE,

    CHECK_DB_STRUCTURE,

    SET_MEASUREMENT_INFO_TO_DISPLAY,

    GET_MEASUREMENT_INFO_TO_DISPLAY_BY_INDEX,

    GET_MEASUREMENT_INFO_TO_DISPLAY_BY_UID,

    GET_ALL_MEASUREMENT_INFO_TO_DISPLAY,

    SAVE_PROJECT_SETTINGS,

    LOAD_PROJECT_SETTINGS,

    FIND_DATALOGGERS,

    BEGIN_NEW_TEST,

    EXPORT_DATARECORDS_TO_BRAVOBEX,

    GET_SENSOR_SETTINGS_OBJECT,

    UPDATE_SENSOR_SETTINGS_OBJECT,

    GET_ALL_SENSORS_SETTINGS_OBJECTS,

    FILTER_DATA_RECORDS,

    LOAD_SURFACE_DESCRIPTOR_FILE,

    SAVE_SURFACE_DESCRIPTOR_FILE,

    IMPORT_DATA_FROM_EXTERNAL_DB,

     /// <summary>
     /// The extra leading space has no effect. This value is still one more than
     /// IMPORT_DATA_FROM_EXTERNAL_DB.
     /// </summary>
     CREATE_DASHBOARD_WINDOW,

    DELETE_DASHBOARD_WINDOW,

    HIDE_DASHBOARD_WINDOW,

    SHOW_DASHBOARD_WINDOW,

    UPDATE_DASHBOARD_WINDOW,

    SHOW_CONTROL_PLATFORM_WINDOW,

    SAVE_WIDGET_AS_STYLE,

    GET_WIDGET_TEMPLATES_BY_GAUGE_TYPE,

    RENAME_DASHBOARD_WINDOW,

    CREATE_NEW_DASHBOARD_WINDOW,


    /// <summary>
    /// This is the last member and currently the highest value. New codes appended after it do not
    /// disturb existing numbers.
    /// </summary>
    FILL_PARAMETER_DESCRIPTOR_LIST,
  }
}

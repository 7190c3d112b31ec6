namespace bravobex.Adapters
{
    /// <summary>
    /// Определения сообщений 
    /// </summary>
    public enum MELRILIOMessageCode
    {
        /// <summary>
        /// Codes start at 2000 and each later member takes the previous value plus one, so
        /// inserting or reordering members shifts every following value; append new codes at the
        /// end if values are stored or exchanged outside this build.
        /// </summary>
        COM_PORT_SETTINGS_CHANGED = 2000,           // Изменились параметры COM-порта
        PAN_STATE_CHANGED,                          // Изменилось состояние PAN
        LONG_OPERATION_FINISHED,                    // Закончилась длительная операция
        HARDWARE_PARAMETERS_CHANGED,                // Изменились параметры оборудования
        NEW_HARDWARE_EVENT,                         // Новое событие
        /// <summary>
        /// Same description as NEW_HARDWARE_EVENT but a separate value, so handlers must check for
        /// each code explicitly; one is not matched by testing the other.
        /// </summary>
        NEW_HARDWARE_EVENT_CORE,                    // Новое событие
        COM_PORT_NEW_DATA,                          // CОМ-порт получил новую посылку
        UPDATE_VIEWS_THIN_OUT,                      // перерисовать view с прореживанием
        /// <summary>
        /// Per its note, this code is raised synchronously, unlike HARDWARE_PARAMETERS_CHANGED,
        /// which does not carry that note.
        /// </summary>
        HARDWARE_PARAMETERS_CHANGED_THIN_OUT,       // изменились параметры оборудования вызывать сообщения синхронно
        CONNECTION_STATE_CHANGED,                   // Состояние канала связи (COM-порт) в чатике изменилсоь, надо перерисовать CNX.MONITOR для хоста
        POWER_STATE_CHANGED,                        // Состояние питания изменилось, обновить состояние питания для устройства
        HOST_POWER_STATE_CHANGED,                   // Состояние питания host'a изменилось (внешний источни или аккумулятор)
        HOST_BATTERY_LOW,                           // Низкий заряд батареи
        ALIVE_MESSAGE,                              // Мигающая надпись, что программа живая
        PROGRAMM_MODE_CHANGED,                      // Режим программы изменился (нормальный, быстрый, оффлайн)
        VIEWER_SETTINGS_CHANGED,                    // Состояние программы изменилось, скорректировать внешний вид.
        SERVER_SETTINGS_CHANGED,                    // Состояние радиомодема изменилось (активно или нет)
        STORAGE_SETTINGS_CHANGED,                   // Состояние диска было изменено, перерисовать все
        TIMER_EVENT,                                // Событие таймера
        PARAMETER_MEASURE_STATE_CHANGED,            // Состояние параметра изменилось
        DEVICE_MEASURE_STATE_CHANGED,               // Состояние устройства изменилось
        PROJECT_CURSOR_CHANGED,                     // Изменилось положение курсора
        DASHBOARD_SETTINGS_CHANGED,                 // Изменения параметров окна
        /// <summary>
        /// Raised when a synchronization message arrives, so every clock view is redrawn at once
        /// rather than on its own timer.
        /// </summary>
        UPDATE_CLOCKS_VIEW,                         // Перерисовать все часы (пришло сообщение синхронизации)
        NEW_PROCESS,                                // Создан новый процесс
        /// <summary>
        /// DEVICE_STATE_CHANGED, DEVICE_MEASURE_STATE_CHANGED and DEVICE_ONAIR_STATE_CHANGE share a
        /// description but are distinct values.
        /// </summary>
        DEVICE_STATE_CHANGED,                       // Состояние устройства изменилось
        CLOSE_APPLICATION,                          // Закрыть приложение
        DEVICE_ONAIR_STATE_CHANGE,                  // Состояние устройства изменилось
        CREATE_NEW_PROJECT,                         // Создать новый проект
        SHOW_DEFAULT_PERIOD,                        // Показать период по умолчанию
        SYSTEM_TIME_CHANGED,                        // Системное время изменилось
        WIDGET_SETTINGS_CHANGED,                    // Изменения параметров виджета
        ZERO_VALUE_RECORD_CHANGED,                  // Установлен новый нулевой отсчет для записи таблицы показаний
        MEASURES_TABLE_SELECTION_CHANGED,           // Изменилось состояние записи таблицы показаний
        NEW_VISIBLE_WIDGET_ADDED,                   // Добавили новый видимый виджет
        TOOLSTRIP_BUTTON_MEASURES_CHECKED,          // Нажата кнопка на верхней панели измерений
        UPDATE_GLOBAL_PERIOD_VIEW,                  // Пересчитать глобальный период в окне настройкии параметров
        SELECT_WIDGETS_BY_DATA_SOURCE,              // Выделить все виджеты, использующие источник данных;
        QUANTITY_ADDED,                             // В окне параметров добавили величину
        /// <summary>
        /// TEMPLATES_LOADED covers the project's templates, while AFTER_TEMPLATES_LOADED covers all
        /// templates; both are separate codes.
        /// </summary>
        TEMPLATES_LOADED,                           // Все шаблоны проекта загружены
        AFTER_TEMPLATES_LOADED,                     // Все шаблоны загружены
        SHOW_EVENT_EXTENDED_PROPERTIES,             // Окно свойств события прибора
        SELECT_WIDGET,                              // Выделить в списке виджет
        SHOW_DOCUMENT_EXTENDED_PROPERTIES,          // Окно свойств документа прибора
        NEW_MONITORING_OBJECT_EVENT_ADDDED,         // Добавлено новое событие объекта
        UPDATE_EVENTS_IN_EXTENDED_PROPERTIES,       // Обновились события объекта
        MONITORING_OBJECT_EVENT_DELETED,            // Удалили событие объекта
        MONITORING_OBJECT_EVENT_TIME_CHANGED,       // Изменилось время события объекта
        UPDATE_WIDGET_SETTINGS_FORMS,               // Перерисовать формы выбора свойств виджета
        SET_GRAPH_INSTRUMENTS_ENABLED,              // Доступность инструментов в окне графика
        SET_MEASURE_TABLE_INSTRUMENTS_ENABLED,      // Доступность инструментов в окне таблицы показаний
        UPDATE_DOCUMENTS_IN_EXTENDED_PROPERTIES,    // Обновить документацию в окне свойств событий прибора
        GRAPH_SELECTED_PARAMS_CHANGED,              // Изменилось состояние параметра в графике мероприятия
        UPDATE_TIMESPAN_VIEWS,                      // Обновить масштаб в по времени в зависимости от состояния проверки
        HOST_STARTED,                               // Запустили сбор данных в хосте
        HOST_STOPED,                                // Остановили сбор данных в хосте
        MEASUREMENT_INFO_TO_DISPLAY_CHANGED,        //Отображаемая информация мероприятия изменилась
        NEW_TEST_BEGAN,			                    // Начало нового испытания
        /// <summary>
        /// SHOW_PROGRESS and HIDE_PROGRESS have no description; they follow each other, so their
        /// values are 2058 and 2059.
        /// </summary>
        SHOW_PROGRESS,
        HIDE_PROGRESS,
        SENSOR_SETTINGS_CHANGED,                    //Изменены настойки датчика
        NEW_DASHBOARD_WINDOW_ADDED,                 //Добавлено новое окно на дашборд
        DASHBOARD_WINDOW_CLOSED,                    //Закрыто окно на дашборде
        DASHBOARD_WINDOW_DELETED,                   //Удалено окно на дашборде
        DASHBOARD_WIDGETS_ADDED,                    //Добавлен список виджетов на дашборд
        EDIT_MODE_CHANGED,                          //Смена режима дашборда на режим редактирования
        /// <summary>
        /// Last member; with 67 members from 2000 it takes the value 2066. Appending here keeps
        /// earlier values unchanged.
        /// </summary>
        RANDOM_DATA_MODE_CHANGED                    //Изменено состояние режима случайных данных

    };

    /// <summary>
    /// Определения устрйоства, с которого пришло сообщение
    /// </summary>
    public enum MELRILIOInterfaceType
    {
        /// <summary>
        /// UNKNOWN is 0, the default of an unset field of this enum type.
        /// </summary>
        UNKNOWN,        // Неопределенный тип
        CAN,            // протокол CAN
        ZIGBEE,         // ZigBee
        /// <summary>
        /// Explicit 11 leaves 3 to 10 unused; CAN_2 follows as 12. CAN (1) names the protocol,
        /// while CAN_1 and CAN_2 name ports.
        /// </summary>
        CAN_1 = 11,     // порт CAN_1
        CAN_2           // порт CAN_2
    }

    /// <summary>
    /// Определения событий хоста
    /// </summary>
    public enum MELRILIOHardwareEventCode
    {
        /// <summary>
        /// Codes fall into ranges by their high part: 0xFF for program and time events, 0x200
        /// sensor and parameter ranges, 0x300 host controller, 0x400 dll, 0x500 display, 0x600
        /// database, 0x1000 network devices, 0x2000 outgoing requests, 0x4000 device replies,
        /// 0x6000 network and adapter, 0x7000 firmware file, 0x8000 FTP, 0x8500 mail, 0x9000
        /// sending mail. Adding a member inside a group shifts the rest of that group, and a group
        /// that grows past the next explicit value would produce a duplicate.
        /// </summary>
        INFORMATION = 0,                    // События информации
        /// <summary>
        /// INFORMATION stays 0; the first time-related event starts at 0xFF, so ALIVE_MESSAGE is
        /// 0x100 and EXTRACT_FILE_ERROR is 0x10B.
        /// </summary>
        SYNC_TIME_SERVER_BEGIN = 0xFF,      //запрос на синхронизацию времени
        /// <summary>
        /// Shares its name with MELRILIOMessageCode.ALIVE_MESSAGE, but the two enums carry different
        /// values, so casting one to the other does not map them.
        /// </summary>
        ALIVE_MESSAGE,                      //сообщение,что программа живая
        HOST_POWER_SOURCE_ADAPTER,          //хост-контроллер переключился с батареи на сетевой адаптер
        HOST_POWER_SOURCE_BATTERY,          //хост-контроллер переключился с сетевого адаптера на батерею
        HOST_BATTERY_VOLTAGE_LOW,           //напряжение на батерее устройства критическое, системе программа выключается
        SYNC_TIME_SERVER_SUCCESS,           //Синхронизация часов с time-сервером. завершается успешно. Ошибка сервера  
        SYNC_TIME_SERVER_ERROR,             //Синхронизация часов с time-сервером. завершается с ошибкой.
        SYNC_TIME_KEY_ERROR,                //При синхронизации системных часов по ключу произошла ошибка
        SYNC_TIME_KEY_SUCCESS,              //Сихронизация системных часов успешна
        /// <summary>
        /// Also named in MELRILIOMessageCode, with a different value there.
        /// </summary>
        SYSTEM_TIME_CHANGED,                //Системное время было изменено
        SYNC_TIME_SYSTEM_CLOCK,             //Синхронизация системных часов по ключу операционной системы
        EXTRACT_FILE_ERROR,                 //Ошибка при распаковке zip файла
        //Сообщения оборудования
        SENSOR_VALUE_OUT_RANGE_CRITICAL = 0x200,    //значение сенсора вышло за крититеческий диапазон
        SENSOR_VALUE_IN_RANGE,                      //значение вернулось в норму
        SENSOR_VALUE_OUT_RANGE_WARNING,             //значение сенсора вышло за диапазон предупреждения
        PARAMETER_VALUE_IN_RANGE,                   //значение параметра в норме
        PARAMETER_VALUE_OUT_RANGE_WARNING,          //значение параметра вышло за диапазон предупреждения
        PARAMETER_VALUE_OUT_RANGE_CRITICAL,         //значение параметра вышло за крититеческий диапазон
        //Сообщения host-контроллера     
        MANY_ERRORS_IN_MESSAGES = 0x300,    //слишком много неправильных сообщений получено
        /// <summary>
        /// The note records the condition in use: more than 5 bad dates.
        /// </summary>
        DATE_FORMAT_ERROR,                  //дата час вошла в не корректное (count > 5)
        /// <summary>
        /// Per the note, raised when attemptCount*timeout*2 exceeds 300; for example 3 attempts
        /// with timeout 60 gives 360 and the code is raised.
        /// </summary>
        CORRECT_MESSAGES_ACTIVITY_TIMEOUT,  //долго не получалось корректное сообщение attemptCount*timeout*2 > 300
        ERROR_IN_DEVICE_MESSAGE,            //в сообщении от оборудования контрольная сумма не совпала 
        // Сообщения dll        
        COM_PORT_ACTIVITY_TIMEOUT = 0x400,  //слишком много времени ожидания доступа к COMPORT (bCount > 5)
        // Сообщения отобрадения информации                        
        ETHERNET_BUS_DISCONNECT = 0x500,    //стадия подключения к хосту, хост не доступен             
        ERROR_READING_ETHERNER_BUS_DATA,    //стадия обработки данных, ошибка чтения данных с EthernetBusDisconnect
        // Сообщения БД                        
        DB_UNAVAILABLE = 0x600,             //Для обработки, сообщение о первом отсутсвии подключения                        
        // Сообщения сетевых устройств
        AUTORIZATION = 0x1000,              //занят, запрос направлен к другому хосту
        DEVICE_IN_AIR,                      //оффлайн-связь закончена
        DEVICE_IS_LOST,                     //не отвечает, контроллер направил второе сообщение с запросом
        /// <summary>
        /// Per the notes, DEVICE_IS_LOST follows the second request from the controller and
        /// TRAIL_IS_LOST the third, where the event is passed on to the host.
        /// </summary>
        TRAIL_IS_LOST,                      //связь с хостом потеряна, передаем событие на него, контроллер направил третье сообщение
        SENSOR_IS_LOST,                     //не обнаружен
        /// <summary>
        /// Per the note, raised after more than 2 minutes without an answer, and written to the
        /// log.
        /// </summary>
        DEVICE_ANSWER_TIMEOUT,              //ожидание ответа более 2х минут, сообщение в лог
        COMMAND_REMOVED_FROM_QUERY,         //команда удалена из обработки
        DEVICE_WAIT_CHANNEL_FREE,           //устройство ждет освобождения канала
        DEVICE_WAIT_CHANNEL_FREE_FINISHED,  //устройства перестало ждать канал
        DEVICE_NAME_CHANGED,                //не совпадение имени прибора, смена имени в проекте
        DEVICE_IS_NOT_AVAIBLE,              //устройство недоступно
        /// <summary>
        /// Device power events in this group are separate from the HOST_POWER_SOURCE_* codes in the
        /// 0xFF group, so host and device power changes are told apart by value.
        /// </summary>
        POWER_SOURCE_ADAPTER,               //устройство переключилось с батареи на сетевой адаптер
        POWER_SOURCE_BATTERY,               //устройство переключилось с сетевого адаптера на батерею
        BATTERY_VOLTAGE_LOW,                //напряжение на батерее устройства критическое, программа сейчас выключится
        OPERATION_CANCELLED_BY_USER,        //Операция отменена пользователем
        AUTORIZATION_REQUEST,               //операция запроса авторизации
        AUTORIZATION_DENY,                  //отказ в авторизации с другого прибора

        /// <summary>
        /// Requests sent to the hardware run from 0x2000 to 0x201E; replies to them sit in the
        /// 0x4000 group, so a request and its reply have no fixed numeric offset.
        /// </summary>
        SEND_SET_TIME_COMMAND = 0x2000,     //запрос к оборудованию, установить время оборудования равным текущему в компьютере
        SEND_GET_DATA_COMMAND,              //запрос к оборудованию, чтение данных с датчиков
        SEND_SLEEP_COMMAND,                 //запрос к оборудованию, перевести прибор в режим сна
        SEND_SET_PERIOD_COMMAND,            //запрос к оборудованию, установить период измерения прибора равным ...        
        SEND_GET_DATA_COUNT_COMMAND,        //запрос к оборудованию, получить количество сохраненных записей
        /// <summary>
        /// DATA_COUNT_RECEIVED, MEMORY_DATA_RECEIVED and SD_CARD_ERASED are results placed among
        /// the requests, so this group holds replies too; test for individual codes, not the range.
        /// </summary>
        DATA_COUNT_RECEIVED,                //пришло сообщение о количество сохраненных записей
        SEND_GET_DATA_FROM_MEMORY_COMMAND,  //запрос к оборудованию, прочитать данные с флешки
        MEMORY_DATA_RECEIVED,               //из флешки были прочитаны данные
        SEND_ERASE_SD_CARD_COMMAND,         //запрос к оборудованию, очистить флешку
        SD_CARD_ERASED,                     //флешка была очищена
        SEND_GET_FIRMWARE_COMMAND,          //запрос к оборудованию, получена версия прибора
        SEND_SET_DEVICE_PARAMETER_COMMAND,  //запрос к оборудованию, установить параметр прибора
        SEND_GET_DEVICE_PARAMETER_COMMAND,  //запрос к оборудованию, получить параметр прибора
        SEND_GET_EXTENDED_INFO_COMMAND,     //запрос к оборудованию, получить дополнительную информацию о приборе
        SEND_WRITE_EXTENDED_INFO_COMMAND,   //запрос к оборудованию, записать дополнительную информацию в прибор
        SEND_GET_DEVICE_STATUS_COMMAND,     //запрос к оборудованию, получить информацию о состоянии устрйоства
        SEND_CHANGE_DIRECTORY_COMMAND,      //запрос к оборудованию, сменить дирректорию в приборе
        SEND_GET_FILE_LIST_COMMAND,         //запрос к оборудованию, получить список файлов
        SEND_FIRMWARE_DATABLOCK,            //запрос к оборудованию, сохранить блок файла прошивки
        SEND_FIRMWARE_BLOCK_MOVE,           //запрос к оборудованию, перезаписать сохраненый блок файла
        SEND_START_PROGRAMMING,             //запрос к оборудованию, обновить память
        SEND_ERASE_FIRMWARE_MEMORY_COMMAND, //запрос к оборудованию, очистить данные файла прошивки
        SEND_PING,                          //запрос к оборудованию, проверить связь с прибором
        /// <summary>
        /// REPEAT_MESSAGE_SENDING and MESSAGE_SENDING_ATTEMPT_OVER are controller states, not
        /// requests, despite being in this group.
        /// </summary>
        REPEAT_MESSAGE_SENDING,             //контроллер запускае операцию повторной отправки запроса
        MESSAGE_SENDING_ATTEMPT_OVER,       //закончились попытки отправить запрос
        SEND_UPDATE_SENSORS_DATA,           //запрос обновления данных.
        SEND_HOST_INFO_COMMAND,             //запрос к оборудованию, сохранить данные о приложении устройства
        SEND_GET_TIME_COMMAND,              //запрос к оборудованию, получить время устройства
        SEND_ROTATE_TO_DEFAULT_COMMAND,     //запрос к оборудованию, повернуть к отсчетной точке
        SEND_ROTATE_COMMAND,                //запрос к оборудованию, повернуть на определенный угол
        SEND_STOP_ENGINE_COMMAND,           //запрос к оборудованию, остановить двигатель

        /// <summary>
        /// Device replies and results run from 0x4000 to 0x4035.
        /// </summary>
        DEVICE_TIME_CHANGED = 0x4000,       //время прибора было изменено
        FIRMWARE_VERSION_RECEIVED,          //пришла команда - версия прошивки
        /// <summary>
        /// Per the note, the base time is relative and in milliseconds.
        /// </summary>
        DEVICE_BASE_TIME_RECEIVED,          //пришла команда - базовый период прибора (относительное время мс)
        /// <summary>
        /// The note gives 6 seconds as an example of a measurement period.
        /// </summary>
        DEVICE_PERIOD_RECEIVED,             //пришла команда - период измерения прибора (например 6 сек)
        DEVICE_ZIGBEE_TIMEOUT_RECEIVED,     //пришла команда - таймаут для zigbee
        GET_SENSOR_DATA_ERROR,              //ошибка пря чтении данных с датчика
        GET_SENSOR_DATA_SUCCESS,            //данные с датчика успешно прочитаны
        DEVICE_NAME_RECEIVED,               //пришла команда - имя прибора
        DEVICE_DESCRIPTION_RECEIVED,        //пришла команда - описание прибора
        EXCHANGE_FINISH_ERROR,              //устройство завершило обмен с ошибкой, сервер запросил периодическую синхронизацию
        EXCHANGE_FINISHED,                  //устройство завершило обмен отдыхает
        EXTENDED_INFO_RECEIVED,             //пришла дополнительная информация о приборе
        EXTENDED_INFO_WRITE_SUCCESS,        //запись дополнительной информации успешна
        GET_MEMORY_DATA_COUNT_ERROR,        //приняли ошибку, получения количества записей  
        GET_MEMORY_DATA_ERROR,              //приняли ошибку, получения записи от устройства
        ERASE_MEMORY_DATA_BEGIN,            //начали чистить память прибора.
        ERASE_MEMORY_DATA_ERROR,            //ошибка при очистки памяти
        ERASE_MEMORY_DATA_FINISHED,         //очистка памяти закончена успешно
        UPDATE_SENSORS_DATA_BEGIN,          //Запрос обновления данных сенсоров начат
        UPDATE_SENSORS_DATA_FINISHED,       //обновление закончено
        UPDATE_SENSORS_DATA_ERROR,          //ошибка обновления
        /// <summary>
        /// Per the note, this reports failure to reset netSchedulerUpdateSensorsDataFlag.
        /// </summary>
        RESET_DEVICE_FLAGS_ERROR,           //ошибка сброса флага netSchedulerUpdateSensorsDataFlag
        SEND_FIRMWARE_DATA_ERROR,           //ошибка при отправке запроса записи фрагмента файла прошивки
        SEND_FIRMWARE_DATA_SUCCESS,         //успешная запись фрагмента файла прошивки
        FIRMWARE_MEMORY_CLEARED,            //очистка памяти для файла прошивки выполнена успешно
        FIRMWARE_MEMORY_CLEARED_ERROR,      //очистка памяти для файла прошивки выполнена с ошибкой
        DATA_BLOCK_SAVED,                   //блок данных сохранен успешно
        FIRMWARE_UPDATING_STARTED,          //обновление прошивки начато
        FIRMWARE_UPDATING_SUCCESS,          //обновление прошивки завершено успешно
        FIRMWARE_UPDATING_ERROR,            //обновление прошивки завершено с ошибкой
        FIRMWARE_CRC_ERROR,                 //неверная контрольная сумма файла прошивки
        DIRECTORY_CHANGED,                  //директория изменена успешно
        DIRECTORY_CHANGE_ERROR,             //ошибка при попытке изменить директорию
        GET_FILE_LIST_ERROR,                //ошибка получения списка файлов
        GET_FILE_LIST_RECORD,               //прочитана запись таблицы файлов
        PING_RESPONCE,                      //пришел ответ на запрос Ping
        OC_STATE_RECEIVED,                  //получен ответ - состояние устройства
        MEMORY_WAS_CLEARED,                 //пришел ответ - память устройства была очищена
        SET_PARAMETER_VALUE_ERROR,          //запрос установки значения параметра прошел с ошибкой
        GET_PARAMETER_VALUE_ERROR,          //запрос получения значения параметра прошел с ошибкой
        SET_DEVICE_PARAMETER_RECEIVED,      //параметр прибора был установлен
        GET_DEVICE_PARAMETER_RECEIVED,      //параметр прибора был прочитан
        DEVICE_TIME_RECEIVED,               //было прочитано время прибора
        GET_FILE_DATA_BLOCK,                //пришел  блок данных записи таблицы флешек
        ROTATE_TO_DEFAULT_COMMAND_ERROR,    //ошибка при вращении серводвигателя в исходное положения
        ROTATE_TO_DEFAULT_COMMAND_RECEIVED, //пришел ответ на запрос вращения в базовую точку.
        SENSOR_5V_SIGNAL_ERROR,             //получено сообщение об ошибке приёма сигнала на датчике
        SENSOR_5V_SIGNAL_RECEIVED,          //получено сообщение о принятии сигнала на датчиоке
        ROTATE_COMMAND_ERROR,               //получено сообщение об ошибке при выполнении серводвигателем шагов
        ROTATE_COMMAND_RECEIVED,            //пришел ответ на запрос сделать предопределенный шаг вращения.
        ROTATION_ERROR,                     //получен ответ об ошибке при осуществлении завершающих процесс целевого действия шагов
        ROTATION_COMPLETE,                  //ответ об успешном осуществелнии процесса целевого действия шагов
        STOP_ENGINE_ERROR,                  //ошибка при остановке двигателя
        STOP_ENGINE_COMPLETE,               //двигатель успешно остановлен    

        /// <summary>
        /// Network creation, adapter search and host connection events start at 0x6000.
        /// </summary>
        PAN_CREATING_STARTED = 0x6000,      //Создание сети запущено
        PAN_CREATED_SUCCESS,                //Создание сети успешно завершено
        PAN_CREATED_ERROR,                  //Создание сети завершилось увы в ошибкой
        COM_PORT_ERROR,                     //Ошибка при чтении пакетов с COMPORT
        FINDING_ADAPTER_STARTED,            //Поиск порта начался
        FINDING_ADAPTER_SUCCESS,            //Адаптер найден
        FINDING_ADAPTER_FALTURE,            //Адаптер не найден
        ERROR_CONNECTION_HOST_ETHERNET,     //Ошибка подключения к хост контроллеру через ethernet, таймаут tcp-connection
        REMOTE_HOST_IS_NOT_AVAILABLE,       //Удаленный хост не доступен
        SUCCESS_CONNECT_TO_REMOTE_HOST,     //Удалнный хост доступен свзяь установлена
        /// <summary>
        /// HOST_STOPPED here differs from MELRILIOMessageCode.HOST_STOPED, which is a separate enum with
        /// another value.
        /// </summary>
        HOST_STOPPED,                       //Хост остановлен
        SOFTWARE_HOST_WAS_CREATED,          //Хост создан
        SOFWARE_HOST_USING,                 //Хост используется

        /// <summary>
        /// Firmware file checks start at 0x7000, apart from the update events in the 0x4000 group,
        /// such as FIRMWARE_CRC_ERROR.
        /// </summary>
        UPDATING_FIRMWARE_ERROR = 0x7000,   //ошибка обновления прошивки
        FIRMWARE_DEVICE_TYPE_ERROR,         //обнаружена ошибка в типе устройства, назначении прошивки                  
        FIRMWARE_HASH_CODE_ERROR,           //ошибка в контрольной сумме файла прошивки
        FIRMWARE_FILE_READING_ERROR,        //ошибка при чтени файла прошивки

        /// <summary>
        /// FTP events run from 0x8000 to 0x8006; the group can take up to 0x500 members before
        /// reaching the mail group at 0x8500.
        /// </summary>
        FTP_GET_FILE_LIST_STARTED = 0x8000, //Ftp-команда получения списка файлов запущена
        FTP_ERROR,                          //Ftp-ошибка
        FTP_DOWNLOAD_FILE,                  //Ftp-пошла загрузка файла с сервера
        FTP_UPLOAD_FILE,                    //Ftp-пошла загрузка файла на фтп-сервер
        FTP_DOWNLOAD_FILE_FINISHED,         //Ftp-загрузка файла с сервера закончена
        FTP_UPLOAD_FILE_FINISHED,           //Ftp-загрузка файла на сервер закончена
        FTP_GET_FILE_LIST_FINISHED,         //Ftp-команда получения списка файлов закончена

        /// <summary>
        /// Receiving mail uses 0x8500 to 0x8502; sending has its own value 0x9000.
        /// </summary>
        GET_EMAIL_STARTED = 0x8500,         //Выполняется запрос на получения данных электронной почты
        GET_EMAIL_ERROR,                    //Ошибка при получении email-сообщений
        GET_EMAIL_FINISHED,                 //Получение почты закончило с результатом успеш.

        /// <summary>
        /// Last member; a code appended after it would take 0x9001.
        /// </summary>
        SEND_EMAIL_ERROR = 0x9000           //Ошибка отправки письма
    };
}

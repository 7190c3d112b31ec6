using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using telrara.Objects;
using telrara.Buses;



namespace bravobex.Adapters
{
    

    /// <summary>
    /// Класс функций, специфичных для локаторов Игла.
    /// </summary>
    public class CIglaDecoderHelper : CZigBeeDecoderHelper
    {
        /// <summary>
        /// Метод отправляет параметры фильтра устройства.
        /// </summary>
        /// <param name="device">Устройство, которому надо отправить параметры.</param>
        public static void sendFilterSettingsParameters(object device)
        {
            if (null == device)
                return;

            // Функция предназначена для работы с контроллерами.
            IObjectController dc = device as IObjectController;
            if (null == dc)
                return;

            // Формируем параметры.
            byte[] parameter_array = BitConverter.GetBytes(dc.FilterMaxFrequency);
            // Отправляем их устройству.
            setDeviceParameter(dc.DataObjectUid, dc, false, 11, parameter_array);
        }




        /// <summary>
        /// Общий метод получения данных с контроллера/устройства... видимо, устарел.
        /// </summary>
        /// <param name="controller_uid">UID устройства для управления, например, коммутатора</param>
        /// <param name="sensor_uid">UID запрашиваемого сенсора, если передать нули, то в ответ прийдут данные со всех сенсоров.</param>
        public static void sendGetDataCommand(string controller_uid, string sensor_uid)
        {
            // проверяем длину UID и если она неправильная - меняем UID на нулевой
            if (String.IsNullOrEmpty(sensor_uid) || sensor_uid.Length != 16)
                sensor_uid = "0000000000000000";

            // The lookup result may be null. Both the expected-count update and the event name
            // check for that, so the command is still sent for an unknown controller.
            telrara.Objects.IObject controller = CHardwareHelper.getDeviceByUID(controller_uid);

            IObjectControllerBase controller_base = controller as IObjectControllerBase;
            if (controller_base != null)
            {
                IDataReceivedTable received_table = controller_base.DataReceivedTable;
                if (received_table != null)
                {
                    // An all-zero sensor UID asks for every sensor. The table therefore waits for
                    // one reply per connected sensor instead of just one.
                    if (sensor_uid == "0000000000000000")
                        received_table.NeedReceivedDataCount = controller_base.ConnectedSensorsCount;
                    else
                        received_table.NeedReceivedDataCount = 1;
                }
            }


            IHardwareMessage message = new CHardwareMessage();
            // The channel type comes from the looked-up controller, which may be null here.
            message.ChannelType = getChannelType(controller);
            // Заполняем данные
            message.CommandCode = 64;

            // Это поле не используется.
            message.DestinationAddress = "";
            // Заполняем UID контроллера и запрашиваемого сенсора   
            message.DestinationDeviceUID = controller_uid;
            // The payload is the command header followed by the 16-character sensor UID. The UID
            // is sent as given, without byte rotation, unlike the commands that rotate sensor
            // UIDs.
            message.MessageString = createCommandHeader(message.CommandCode, 0) + sensor_uid;
            // запрос на сервер отправки сообщений
            if (null != AdaptersOwner)
                AdaptersOwner.sendMessageToDeviceControlTimeout(message);

            // Фиксируем событие "отправлена команда запроса данных с сенсора".
            string message_string = "";
            if (controller != null)
                message_string = controller.getName() + ". ";
            message_string = message_string + LocalizerBus.getL("SendGetDataCommand");
            // The event is raised even when AdaptersOwner is null and nothing was actually sent.
            CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.SEND_GET_DATA_COMMAND, controller, message_string);
        }



        //****************************************
        // Команды работы с устройствами.
        //****************************************



        /// <summary>
        /// Отправить команду получения количества записей в памяти устройства.
        /// </summary>
        /// <param name="uid">UID устройства.</param>
        /// <param name="device">Устройство, если задано, при uid=null будет интерпретирован как устройство для отправки.</param>
        /// <param name="start_time">Начальное время для фильтрации записей.</param>
        /// <param name="end_time">Конечное время для фильтрации записей.</param>
        /// <param name="block_size">Размер блока.</param>
        /// <param name="add_to_queue">Добавить ли команду в очередь.</param>
        public static void sendGetMemoryDataCount(string uid, object device, DateTime start_time, DateTime end_time, int block_size, bool add_to_queue)
        {
            // Переводим время в строки.
            string start_time_string = AdaptersCommonFunctions.encodeTimeString(start_time);
            // Both times are encoded before the device lookup, so an invalid device still pays for
            // the encoding before the early return.
            string end_time_string = AdaptersCommonFunctions.encodeTimeString(end_time);

            // Проверяем UID.
            if (device == null)
                device = CHardwareHelper.getDeviceByUID(uid);

            // Only controllers are handled. For anything else the method returns without touching
            // any dump or sending anything.
            IObjectControllerBase controller = device as IObjectControllerBase;
            if (controller == null)
                return;

            // Перед отправкой команды стираем думп устройства.
            IMemoryDataReceivedTable dump = controller.MemoryDataReceivedTable;
            // The dump is cleared and reset before the count request goes out, so the reply
            // handler and the later record replies start from an empty table. The dump is
            // dereferenced without a null check here.
            dump.clear();

            // Определяем интервал времени, за который получаем данные.
            dump.start_time = start_time;
            dump.end_time = end_time;
            // The block size goes into NeedDataCount; the payload itself carries only the start
            // and end times.
            dump.NeedDataCount = block_size;
            dump.ReceivedDataCount = 0;

            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = getChannelType(device);
            // Заполняем данные.
            message.CommandCode = 68;

            // Это поле не используется.
            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;
            // The payload is the header, then the start time, then the end time, each in the
            // encoded time format.
            message.MessageString = createCommandHeader(message.CommandCode, 0) + start_time_string + end_time_string;
            // Memory commands allow 30 seconds for the reply.
            message.AnswerTimeout = new TimeSpan(0, 0, 30);

            // With add_to_queue false the message is sent at once, but only if AdaptersOwner
            // exists. Otherwise it is handed to the queue helper, which raises no event here.
            if (add_to_queue == false)
            {
                if (null != AdaptersOwner)
                {
                    // Отсылаем набранную строку.
                    MessageBus.sendMessage(focusCodes.RefreshProgress, (int)controllers.IglaController);
                    AdaptersOwner.sendMessageToDeviceControlTimeout(message);

                    // Фиксируем событие "отправлена команда получения данных из памяти".
                    string message_string = "";
                    telrara.Objects.IObject dev = device as telrara.Objects.IObject;
                    if (dev != null)
                        message_string = dev.getName() + ". ";
                    message_string = message_string + LocalizerBus.getL("SendGetDataCountCommand") + " (" + start_time.ToString() + " - " + end_time.ToString() + ")";
                    // The event is attributed to the controller interface rather than to the raw
                    // device object.
                    CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.SEND_GET_DATA_COUNT_COMMAND, controller, message_string);
                }
            }
            else
            {
                addMessageToQueue(uid, device, message);
            }
        }



        /// <summary>
        /// Обработать полученный ответ на запрос количества записей в памяти устройства.
        /// </summary>
        /// <param name="message">Полученное сообщение.</param>
        public static void getMemoryDataCountResponce(IHardwareMessage message)
        {
            // Any reply refreshes the progress indicator, even one that is later rejected for
            // being too short.
            if (message == null)
                return;

            MessageBus.sendMessage(focusCodes.RefreshProgress, (int)controllers.IglaController);

            string message_string = message.MessageString;
            if (message_string == null)
                return;

            // Получаем количество данных.
            if (message_string.Length < 2)
                return;

            int count = 0;
            // Only the first two hex characters are read, so the count is at most 255. If the text
            // is not hex, TryParse leaves count at 0.
            int.TryParse(message_string.Substring(0, 2), System.Globalization.NumberStyles.HexNumber, null, out count);

            // Извещаем контроллер об изменении количества данных в памяти.
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            // If the sender is not a controller, the parsed count is dropped.
            if (controller == null)
                return;

            IMemoryDataReceivedTable dump = controller.MemoryDataReceivedTable;
            // AvaibleDataCount is what sendGetMemoryData falls back to when it is called with
            // count <= 0.
            if (dump != null)
                dump.AvaibleDataCount = count;


            // Фиксируем событие "получено Количество записей в памяти."
            string message_string2 = "";
            IObject dev = controller as IObject;
            if (dev != null)
                message_string2 = dev.getName() + ". ";
            // dump is used here without a null check, even though the assignment above tolerated a
            // null dump.
            message_string2 = message_string2 + LocalizerBus.getL("MemoryDataCount") + ": " + count.ToString() + " (с " + dump.start_time.ToString() + ")";
            CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.DATA_COUNT_RECEIVED, controller, message_string2);
        }



        /// <summary>
        /// Отправить команду получения записей из памяти устройства.
        /// </summary>
        /// <param name="uid">UID устройства.</param>
        /// <param name="device">Устройство, если задано, при uid=null будет интерпретирован как устройство для отправки.</param>
        /// <param name="start_time">Время, с которого необходимо получить записи (включительно).</param>
        /// <param name="end_time">Время, до которого необходимо получить записи (включительно).</param>
        /// <param name="count">Количество записей для запроса.</param>
        /// <param name="add_to_queue">Добавить ли команду в очередь, или выполнить сразу.</param>
        public static void sendGetMemoryData(string uid, object device, DateTime start_time, DateTime end_time, int count, bool add_to_queue)
        {
            // Переводим время в строки.
            string start_time_string = AdaptersCommonFunctions.encodeTimeString(start_time);
            // The end time is encoded but not put into this command's payload; only the start time
            // and the count are sent.
            string end_time_string = AdaptersCommonFunctions.encodeTimeString(end_time);

            // Проверяем UID.
            if (device == null)
                device = CHardwareHelper.getDeviceByUID(uid);


            // Количество записей для запроса.
            IObjectControllerBase controller = device as IObjectControllerBase;
            if (controller == null)
                return;

            // The dump is used below without a null check whenever count <= 0.
            IMemoryDataReceivedTable dump = controller.MemoryDataReceivedTable;

            // A zero or negative count means "request everything the last count reply reported".
            // If that is also 0, there is nothing to ask for, so nothing is sent.
            if (count <= 0)
                count = dump.AvaibleDataCount;


            if (count == 0)
                return;


            // RequestedDataCount is recorded before the send, so it is set even if the message is
            // later queued or AdaptersOwner is null.
            dump.RequestedDataCount = count;

            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = getChannelType(device);
            // Заполняем данные.
            message.CommandCode = 69;

            // Это поле не используется.
            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;
            // The count is written as two hex digits. For example, 20 becomes "14". Values above
            // 255 produce three or more digits and change the payload length.
            message.MessageString = createCommandHeader(message.CommandCode, 0) + start_time_string + count.ToString("X2");
            message.AnswerTimeout = new TimeSpan(0, 0, 30);

            if (add_to_queue == false)
            {
                if (null != AdaptersOwner)
                {
                    // Отсылаем набранную строку.
                    MessageBus.sendMessage(focusCodes.RefreshProgress, (int)controllers.IglaController);
                    AdaptersOwner.sendMessageToDeviceControlTimeout(message);

                    // Фиксируем событие "отправлена команда получения данных из памяти".
                    string message_string = "";
                    telrara.Objects.IObject dev = device as telrara.Objects.IObject;
                    if (dev != null)
                        message_string = dev.getName() + ". ";
                    message_string = message_string + LocalizerBus.getL("SendGetMemoryData") + " (" + start_time.ToString() + ", Count:" + count.ToString() + ")";
                    CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.SEND_GET_DATA_FROM_MEMORY_COMMAND, controller, message_string);
                }
            }
            else
            {
                addMessageToQueue(uid, device, message);
            }
        }



        /// <summary>
        /// Обработать полученный ответ на запрос записей из памяти устройства.
        /// </summary>
        /// <param name="message">Полученное сообщение.</param>
        public static void getMemoryDataResponce(IHardwareMessage message)
        {
            if (message == null)
                return;

            string message_string = message.MessageString;
            if (message_string == null)
                return;

            // Получаем данные.
            if (message_string.Length < 2)
                return;

            // Progress is refreshed and the timeslot is updated only after the reply is known to
            // come from a controller.
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;

            MessageBus.sendMessage(focusCodes.RefreshProgress, (int)controllers.IglaController);

            // фиксируем получение ответа в таймслоте, в котором производился опрос
            COCDecoderHelper.updateTimeslotParameters(message.SenderDeviceUID);

            int index = -1;
            // The first two hex characters are the record index. If they are not hex, TryParse
            // gives 0 rather than a negative number, so the index < 0 check does not catch bad
            // input.
            int.TryParse(message_string.Substring(0, 2), System.Globalization.NumberStyles.HexNumber, null, out index);
            // The index prefix is stripped before the time is read, so the time starts at offset 0
            // of what remains, and the stored record excludes the index.
            message_string = message_string.Remove(0, 2);
            if (index < 0)
                return;

            // Получаем время записи.
            DateTime time = DateTime.MinValue;
            // At least 12 characters are required, but only 10 are parsed as the time. Shorter
            // records keep MinValue, and the time is then left out of the event text.
            if (message_string.Length >= 12)
                time = AdaptersCommonFunctions.parseTimeString(message_string.Substring(0, 10));

            // Дямпим данные.
            IMemoryDataReceivedTable dump = controller.MemoryDataReceivedTable;
            if (dump == null)
                return;

            // The received counter is incremented once per record reply, whether or not that index
            // was already stored.
            dump.ReceivedDataCount = dump.ReceivedDataCount + 1;
            dump.addRecord(index, message_string);
            
            // Фиксируем событие "получены записи из памяти."
            string message_string2 = "";
            IObject dev = controller as IObject;
            if (dev != null)
                message_string2 = dev.getName() + ". ";
            message_string2 = message_string2 + "Получена запись ";
            if (time > DateTime.MinValue)
                message_string2 = message_string2 + time.ToString() + " ";
            message_string2 = message_string2 + " #" + index.ToString();
            CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.MEMORY_DATA_RECEIVED, controller, message_string2);
        }



        // НАБОР МЕТОДОВ, ОТНОСЯЩИХСЯ К СБОРУ ДАННЫХ.



        /// <summary>
        /// Отправляет команду записи расширенной информации устройства.
        /// </summary>
        /// <param name="uid">UID устройства для управления.</param>
        /// <param name="device">Ссылка на устройство, если устройство указано как null, то оно будет найдено по uid.</param>
        /// <param name="add_to_queue">Добавить ли команду в очередь.</param>
        /// <param name="sensor_uid">UID датчика (устройства, для которого пишутся данные).</param>
        /// <param name="page_number">Номер страницы (от 3 до 7).</param>
        /// <param name="data_string">Строка данных для записи (ровно 16 символов).</param>
        public static void sendWriteExtendedInfoCommand(string uid, object device, bool add_to_queue, string sensor_uid, int page_number, string data_string)
        { // для данной команды, если работается через контроллер сенсоров, то в UID должен быть прописан UID сенсора
            // проверяем переданный номер страницы EEPROM
            if (page_number < 3 || page_number > 7)
                return; // в пути - уже ошибка

            // The length is checked, but the content is not checked to be hex.
            if ((data_string == null) || (data_string.Length != 16))
                return; // в пути - уже ошибка

            // проверяем UID
            if (device == null)
                device = CHardwareHelper.getDeviceByUID(uid);

            // Unlike the memory commands, this message sets no AnswerTimeout, so it uses whatever
            // CHardwareMessage defaults to.
            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = getChannelType(device);
            message.CommandCode = 71;

            // Это поле не используется.
            message.DestinationAddress = "";
            // The payload is the header, the byte-rotated sensor UID, the page as two hex digits
            // (page 5 becomes "05"), and the raw 16-character data.
            message.DestinationDeviceUID = uid;

            // формируем заголовок с кодом команды
            string message_string = createCommandHeader(message.CommandCode, 0);
            // дописываем UID сенсора
            message_string = message_string + AdaptersCommonFunctions.rotateBytes(sensor_uid);
            // дописываем номер страницы расширенной информации
            message_string = message_string + page_number.ToString("X2");
            // дописываем передаваемые данные
            message_string = message_string + data_string;
            // сохраняем сформированное информационное сообщение
            message.MessageString = message_string;

            if (add_to_queue == false)
            {
                if (null != AdaptersOwner)
                {
                    // Отсылаем набранную строку.
                    AdaptersOwner.sendMessageToDeviceControlTimeout(message);

                    // Фиксируем событие "отправлена команда записи расширенной информации устройства".
                    string message_string2 = "";
                    telrara.Objects.IObject dev = device as telrara.Objects.IObject;
                    if (dev != null)
                        message_string2 = dev.getName() + ". ";
                    message_string2 = message_string2 + LocalizerBus.getL("SendExtendedInfo") + " (UID: " + sensor_uid + ", Page: " + page_number.ToString() + ", Data:" + data_string + ")";
                    CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.SEND_WRITE_EXTENDED_INFO_COMMAND, device, message_string2);
                }
            }
            else
            {
                addMessageToQueue(uid, device, message);
            }
        }



        /// <summary>
        /// Отправляет запрос "Последний статус котнроллера".
        /// </summary>
        /// <param name="uid">Идентификатор устройства.</param>
        /// <param name="device">Объект устройства.</param>
        /// <param name="add_to_queue">Добавить ли команду в очередь, или выполнить сразу.</param>
        public static void sendLastControllerState(string uid, object device, bool add_to_queue)
        {
            // проверяем UID
            if (device == null)
                device = CHardwareHelper.getDeviceByUID(uid);

            // Command 72 has no payload beyond the header. The reply is handled by
            // updateControllerStateCommandResponce.
            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = getChannelType(device);
            message.CommandCode = 72;

            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;

            // формируем заголовок с кодом команды
            string message_string = createCommandHeader(message.CommandCode, 0);
            message.MessageString = message_string;

            if (add_to_queue == false)
            {
                if (null != AdaptersOwner)
                {
                    // Отсылаем набранную строку.
                    AdaptersOwner.sendMessageToDeviceControlTimeout(message);

                    // Фиксируем событие "отправлена команда получения последнего состояния контроллера".
                    telrara.Objects.IObject dev = device as telrara.Objects.IObject;
                    string message_string2 = dev != null ? dev.getName() + ". " : "";
                    message_string2 = message_string2 + LocalizerBus.getL("SEND_GET_DEVICE_STATUS_COMMAND");
                    CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.SEND_GET_DEVICE_STATUS_COMMAND, device, message_string2);
                }
            }
            else
            {
                addMessageToQueue(uid, device, message);
            }
        }



        /// <summary>
        /// Отправить запрос получить статус контроллера.
        /// </summary>
        /// <param name="uid">Идентификатор устройства.</param>
        /// <param name="device">Объект устройства.</param>
        /// <param name="add_to_queue">Добавить ли команду в очередь, или выполнить сразу.</param>
        public static void sendUpdateControllerState(string uid, object device, bool add_to_queue)
        {
            // проверяем UID
            if (device == null)
                device = CHardwareHelper.getDeviceByUID(uid);

            // Command 74 also has only a header. Its event reuses the
            // SEND_GET_DEVICE_STATUS_COMMAND code that command 72 uses, but with a fixed Russian
            // text instead of a localized key.
            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = getChannelType(device);
            message.CommandCode = 74;

            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;

            // формируем заголовок с кодом команды
            string message_string = createCommandHeader(message.CommandCode, 0);
            message.MessageString = message_string;

            if (add_to_queue == false)
            {
                if (null != AdaptersOwner)
                {
                    // Отсылаем набранную строку.
                    AdaptersOwner.sendMessageToDeviceControlTimeout(message);

                    // Фиксируем событие "отправлена команда получения статуса устройства".
                    telrara.Objects.IObject dev = device as telrara.Objects.IObject;
                    string message_string2 = dev != null ? dev.getName() + ". " : "";
                    message_string2 = message_string2 + "Отправлена команда получить статус устройства";
                    CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.SEND_GET_DEVICE_STATUS_COMMAND, device, message_string2);
                }
            }
            else
            {
                addMessageToQueue(uid, device, message);
            }
        }



        //!updateControllerStateCommandResponce - обработчик ответа на команду получения последнего состояния контроллера
        static public IDataRecord updateControllerStateCommandResponce(IHardwareMessage message)
        {
            if (null == message)
                return null;

            string message_string = message.MessageString;
            if (null == message_string)
                return null;
            // The reply layout is a 10-character time, a 16-character UID, and then the state
            // block of 18 characters, for 44 in total. The 18 characters of the block are read
            // twice: once through parseControllerStateDataString and once inline below.
            if (message_string.Length < 44)
                return null;


            string uid = message.SenderDeviceUID;

            // проверяем время (берем первые 5 байт, перекладываем, переводим в int - это и будет время в секундах)
            int index = 0;
            DateTime last_caused_state_time = AdaptersCommonFunctions.parseTimeString(message_string.Substring(index, 10));
            index += 10;


            // The UID read from the payload is not used. The record takes its UID from the sender
            // device instead.
            string data_string = AdaptersCommonFunctions.rotateBytes(message_string.Substring(index, 16));
            index += 16;



            // Выставляем разницу времени между устройством и компьютером.
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            // The device's clock offset is the device time minus the host hardware time. For
            // example, a device 5 seconds ahead gets +00:00:05.
            IActiveDevice adevice = controller as IActiveDevice;
            if (adevice != null)
            {
                DateTime now = CHardwareHelper.getHardwareTime();

                // получение текущего времени от контроллера, приведенного к системному часовому поясу.
                // обновляем системное время и разницу в часовых поясах
                adevice.HardwareTimeDifference = last_caused_state_time - now;
            }


            CDataRecord measure_record = new CDataRecord();
            // When adevice is null, the sender UID from the message is used instead.
            measure_record.Uid = adevice != null ? adevice.DataObjectUid : uid;
            measure_record.MeasureTime = last_caused_state_time;
            measure_record.Value = parseControllerStateDataString(message_string.Substring(index, 18), controller);



            // Читаем данные из строки.

            byte sensors_count;
            // The inline parse starts at the same index as the substring passed to
            // parseControllerStateDataString, so it reads the same 18 characters.
            byte.TryParse(message_string.Substring(index, 2), System.Globalization.NumberStyles.HexNumber, null, out sensors_count);
            index += 2;

            // Особой функции для чтения внешнего напряжения нету. Не определено.
            byte ExternalVoltage;
            byte.TryParse(message_string.Substring(index, 2), System.Globalization.NumberStyles.HexNumber, null, out ExternalVoltage);
            index += 2;

            ushort battery_voltage;
            ushort.TryParse(AdaptersCommonFunctions.rotateBytes(message_string.Substring(index, 4)), System.Globalization.NumberStyles.HexNumber, null, out battery_voltage);
            float fbattery_voltage = battery_voltage / 1000.0f; // в В
            index = index + 4;

            // Особой функции для чтения внешнего напряжения нету. Не определено.
            ushort ExternalVoltage2;
            ushort.TryParse(AdaptersCommonFunctions.rotateBytes(message_string.Substring(index, 4)), System.Globalization.NumberStyles.HexNumber, null, out ExternalVoltage2);
            float fExternalVoltage2 = ExternalVoltage2 / 1000.0f; // в В
            index = index + 4;

            // температура
            byte Temperature; // в градусах Цельсия
            // The temperature is read as an unsigned byte here, while
            // parseControllerStateDataString reads it as sbyte. Negative temperatures appear as
            // 128..255 in this event text only.
            byte.TryParse(message_string.Substring(index, 2), System.Globalization.NumberStyles.HexNumber, null, out Temperature);
            index += 2;

            // флаги/ошибки
            ushort flags;
            ushort.TryParse(AdaptersCommonFunctions.rotateBytes(message_string.Substring(index, 4)), System.Globalization.NumberStyles.HexNumber, null, out flags);
            index += 4;


            // Сохраняем считанные данные.
            if (controller != null)
            {
                controller.ConnectedSensorsCount = sensors_count;

                // Старшие биты флагов устройства сохраняются, младшие 16 бит берутся из ответа.
                int save_flags = controller.Flags;
                // Bit 31 and the low 16 bits of the stored flags are cleared. Bits 16..30 are kept
                // and the low 16 come from the reply. For example, stored 0x00030005 with a reply
                // of 0x0012 gives 0x00030012.
                save_flags = (save_flags & 0x7FFF0000) | (flags & 0xFFFF);
                controller.Flags = save_flags;

                // The time the flags were updated is the device's own time from the reply, not the
                // host time.
                controller.FlagsUpdateDateTime = last_caused_state_time;
            }


            // Печать для дебага.
            StringBuilder debug_str = new StringBuilder();
            debug_str.Append(LocalizerBus.getL("OKState") + " ");
            IObject dev = adevice as IObject;
            if (dev != null)
                debug_str.Append(dev.getName() + ": ");
            debug_str.Append("Time: " + last_caused_state_time.ToString() + "; ");
            debug_str.Append("Sensors: " + sensors_count.ToString() + "; ");
            debug_str.Append("B_V: " + fbattery_voltage.ToString() + "; ");
            debug_str.Append("E_V: " + fExternalVoltage2.ToString() + "; ");
            debug_str.Append("T: " + Temperature.ToString() + "; ");
            debug_str.Append("Flags: " + flags.ToString());

            StringBuilder flags_str = new StringBuilder();
            // Each set bit adds a name to flags_str, separated by " | ". Bits 5..7 and 15 are not
            // named.
            if ((flags & (1 << 0)) != 0)
            {
                if (flags_str.Length > 0)
                    flags_str.Append(" | ");
                flags_str.Append(IglaFlags.MEMORY_CARD_ERROR.ToString());
            }
            if ((flags & (1 << 1)) != 0)
            {
                if (flags_str.Length > 0)
                    flags_str.Append(" | ");
                flags_str.Append(IglaFlags.BATTERY_VOLTAGE_LOW.ToString());
            }
            if ((flags & (1 << 2)) != 0)
            {
                if (flags_str.Length > 0)
                    flags_str.Append(" | ");
                flags_str.Append(IglaFlags.CONTROLLER_CRITICAL_ERROR.ToString());
            }
            // Bits 3 and 4 are appended straight to debug_str, without a separator and outside the
            // parenthesized flag list.
            if ((flags & (1 << 3)) != 0)
                debug_str.Append(IglaFlags.SOFTWARE_ERROR.ToString());
            if ((flags & (1 << 4)) != 0)
                debug_str.Append(IglaFlags.EXTERNAL_POWER_BAD.ToString());
            if ((flags & (1 << 8)) != 0)
            {
                if (flags_str.Length > 0)
                    flags_str.Append(" | ");
                flags_str.Append(IglaFlags.WDT_RESET.ToString());
            }
            if ((flags & (1 << 9)) != 0)
            {
                if (flags_str.Length > 0)
                    flags_str.Append(" | ");
                flags_str.Append(IglaFlags.PERIOD_IS_SHORT.ToString());
            }
            if ((flags & (1 << 10)) != 0)
            {
                if (flags_str.Length > 0)
                    flags_str.Append("|  ");
                flags_str.Append(IglaFlags.CAN_TIMEOUT.ToString());
            }
            if ((flags & (1 << 11)) != 0)
            {
                if (flags_str.Length > 0)
                    flags_str.Append(" | ");
                flags_str.Append(IglaFlags.ZIGBEE_TIMEOUT.ToString());
            }
            if ((flags & (1 << 12)) != 0)
            {
                if (flags_str.Length > 0)
                    flags_str.Append(" | ");
                flags_str.Append(IglaFlags.TOPOLOGY_WAS_CHANGED.ToString());
            }
            if ((flags & (1 << 13)) != 0)
            {
                if (flags_str.Length > 0)
                    flags_str.Append(" | ");
                flags_str.Append(IglaFlags.PARAMETERS_CHANGED_SD.ToString());
            }
            if ((flags & (1 << 14)) != 0)
            {
                if (flags_str.Length > 0)
                    flags_str.Append(" | ");
                flags_str.Append(IglaFlags.DATA_READY.ToString());
            }
            
            if (flags_str.Length > 0)
                debug_str.Append(" (" + flags_str.ToString() + ")");

            // Фиксируем событие получения ответа на запрос запроса состояния устройства
            CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.OC_STATE_RECEIVED, message.SenderDevice, debug_str.ToString());

            // The record is returned even when parseControllerStateDataString gave null, that is,
            // for a controller without a data source description.
            return measure_record;
        }



        //****************************************
        // Команды работы с топологией устройства.
        //****************************************



        static public void sendGetTopologyCommand(string uid, object device, bool add_to_queue)
        {
            // проверяем UID
            if (device == null)
                device = CHardwareHelper.getDeviceByUID(uid);

            // Command 77 asks for topology. Each reply becomes one entry, added by
            // getTopologyCommandResponce.
            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = getChannelType(device);
            message.CommandCode = 77;

            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;

            // формируем заголовок с кодом команды
            string message_string = createCommandHeader(message.CommandCode, 0);
            message.MessageString = message_string;

            // чистим таблицу топологии
            IObjectControllerBase controller = device as IObjectControllerBase;
            // The topology table is cleared when the command is built, even if it is only queued,
            // so entries already received are dropped before new replies arrive.
            if (controller != null)
            {
                IOCTopologyTable topology = controller.TopologyTable;
                if (topology != null)
                    topology.clear();
            }

            if (add_to_queue == false)
            {
                if (null != AdaptersOwner)
                {
                    // Отсылаем набранную строку.
                    AdaptersOwner.sendMessageToDeviceControlTimeout(message);
                }
            }
            else
            {
                addMessageToQueue(uid, device, message);
            }
        }



        //!getTopologyCommandResponce - обработчик ответа на команду получения топологии устройства
        static public void getTopologyCommandResponce(IHardwareMessage message)
        {
            if (message == null)
                return;

            string message_string = message.MessageString;
            if (message_string == null)
                return;

            // Выделяем описывающий узел контроллер, для которого пришло сообщение.
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;


            // Replies shorter than 34 characters are skipped.
            IOCTopologyTableRecord new_record = parseTopologyDataString(message_string, controller);
            if (new_record == null)
                return;

            // Проверяем необходимость запроса дополнительной информации.
            CDecoderHelper.checkNeedGetExtendedInfo(new_record);


            // добавляем в таблицу элемент топологии
            IOCTopologyTable topology = controller.TopologyTable;
            if (topology != null)
                topology.add(new_record);
        }
        
        
        
        /// <summary>
        /// Отправить запрос сброса флагов в контроллере.
        /// </summary>
        /// <param name="uid">Идентификатор устройства в системе.</param>
        /// <param name="device">Объект устройства.</param>
        /// <param name="flags">Значение флагов для установки.</param>
        /// <param name="add_to_queue">Добавить ли команду в очередь, или выполнить сразу.</param>
        static public void sendResetDeviceFlagsCommand(string uid, object device, ushort flags, bool add_to_queue)
        {
            // проверяем UID
            if (device == null)
                device = CHardwareHelper.getDeviceByUID(uid);

            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = getChannelType(device);
            // Command 78 carries the flags as four hex digits with the bytes rotated. This command
            // sends no event.
            message.CommandCode = 78;

            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;

            // формируем заголовок с кодом команды
            string message_string = createCommandHeader(message.CommandCode, 0);
            message_string += AdaptersCommonFunctions.rotateBytes(flags.ToString("X4"));
            message.MessageString = message_string;

            if (add_to_queue == false)
            {
                if (null != AdaptersOwner)
                {
                    // Отсылаем набранную строку.
                    AdaptersOwner.sendMessageToDeviceControlTimeout(message);
                }
            }
            else
            {
                addMessageToQueue(uid, device, message);
            }
        }



        //****************************************
        // Команды работы с прошивкой устройства.
        //****************************************


        /// <summary>
        /// Отправить данные для перепрошивки в устройство.
        /// </summary>
        /// <param name="uid">UID устройства.</param>
        /// <param name="device">Объект устройства.</param>
        /// <param name="add_to_queue">Добавить ли команду в очередь.</param>
        /// <param name="address">Адрес первого байта в памяти.</param>
        static public void sendFirmwareDataCommand(string uid, object device, bool add_to_queue, int address)
        {
        }



        /// <summary>
        /// Отправить команду переноса/перепрошивки блока в памяти контроллера.
        /// </summary>
        /// <param name="uid">UID устройства.</param>
        /// <param name="device">Объект устройства.</param>
        /// <param name="add_to_queue">Добавить ли команду в очередь.</param>
        /// <param name="block_index">Номер блока для перепрошивки.</param>
        static public void sendMoveDataBlockCommand(string uid, object device, bool add_to_queue, int block_index)
        {
            // проверяем UID
            if (device == null)
                device = CHardwareHelper.getDeviceByUID(uid);

            // The block index is written as four hex digits, so only the low 16 bits fit in that
            // width. Larger values produce more digits.
            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = getChannelType(device);
            message.CommandCode = 81;

            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;

            // формируем заголовок с кодом команды
            string message_string = createCommandHeader(message.CommandCode, 0);
            message_string += AdaptersCommonFunctions.rotateBytes(block_index.ToString("X4"));
            // сохраняем сформированное информационное сообщение
            message.MessageString = message_string;

            if (add_to_queue == false)
            {
                if (null != AdaptersOwner)
                {
                    // Отсылаем набранную строку.
                    AdaptersOwner.sendMessageToDeviceControlTimeout(message);

                    // Событие.
                    string err_str = "";
                    telrara.Objects.IObject dev = device as telrara.Objects.IObject;
                    if (dev != null)
                        err_str = dev.getName() + ". ";
                    err_str = err_str + "Отправлена команда перемещения блока. Блок: " + block_index.ToString();
                    CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.SEND_FIRMWARE_BLOCK_MOVE, device, err_str);
                }
            }
            else
            {
                addMessageToQueue(uid, device, message);
            }
        }



        /// <summary>
        /// Отправить команду начала перепрошивки контроллера.
        /// </summary>
        /// <param name="uid">UID устройства.</param>
        /// <param name="device">Объект устройства.</param>
        /// <param name="add_to_queue">Добавить ли команду в очередь.</param>
        static public void sendStartProgrammingCommand(string uid, object device, bool add_to_queue)
        { 
        }



        /// <summary>
        /// Отправить команду очистки области памяти контроллера, куда записывается новая прошивка.
        /// </summary>
        /// <param name="uid">UID устройства.</param>
        /// <param name="device">Объект устройства.</param>
        /// <param name="add_to_queue">Добавить ли команду в очередь.</param>
        static public void sendEraseFirmwareMemoryCommand(string uid, object device, bool add_to_queue)
        {
            // проверяем UID
            if (device == null)
                device = CHardwareHelper.getDeviceByUID(uid);

            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = getChannelType(device);
            message.CommandCode = 83;

            // Это поле не используется.
            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;

            // формируем заголовок с кодом команды
            string message_string = createCommandHeader(message.CommandCode, 0);
            // сохраняем сформированное информационное сообщение
            message.MessageString = message_string;

            if (add_to_queue == false)
            {
                if (null != AdaptersOwner)
                {
                    // Отсылаем набранную строку.
                    AdaptersOwner.sendMessageToDeviceControlTimeout(message);
                    
                    string err_str = "";
                    telrara.Objects.IObject dev = device as telrara.Objects.IObject;
                    if (dev != null)
                        err_str = dev.getName() + ". ";
                    err_str = err_str + LocalizerBus.getL("SendEraseFirmwareMemoryCommand");

                    CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.SEND_ERASE_FIRMWARE_MEMORY_COMMAND, device, err_str);
                    
                    
                    // Возводим флаг, чтобы активировать кнопку Set Ready.
                    MessageBus.sendMessage(focusCodes.RefreshProgress, (int)controllers.IglaNeedFirmware);
                }
            }
            else
            {
                addMessageToQueue(uid, device, message);
            }
        }


        /// <summary>
        /// Отправить команду смены текущего каталога устройства.
        /// </summary>
        /// <param name="uid">UID устройства.</param>
        /// <param name="device">Интерфейс устройства.</param>
        /// <param name="folder_name">Полный путь к каталогу, если не задан - корневой каталог.</param>
        static public void sendChangeDirectoryCommand(string uid, object device, string folder_name)
        {
            // A null or empty path means the root "\\". sendChangeToDataDirectoryCommand passes a
            // path that starts with "/".
            if ((folder_name == null) || (folder_name == ""))
                folder_name = "\\";

            // проверяем UID.
            if (device == null)
                device = CHardwareHelper.getDeviceByUID(uid);


            // The path is sent as ASCII hex bytes followed by a "00" terminator. For example, "\\"
            // gives "5C00". Non-ASCII characters are encoded as '?' by the ASCII encoder.
            byte[] name_bytes = Encoding.ASCII.GetBytes(folder_name);
            string command_params = AdaptersCommonFunctions.arrayToHexNoRotate(name_bytes, 0, name_bytes.Length) + "00";

            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = getChannelType(device);
            message.CommandCode = 96;

            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;
            message.MessageString = createCommandHeader(message.CommandCode, 0) + command_params;



            // The directory commands have no queue option. Without AdaptersOwner nothing is sent
            // and no event is raised.
            if (null != AdaptersOwner)
            {
                // Отсылаем набранную строку.
                AdaptersOwner.sendMessageToDeviceControlTimeout(message);

                string message_string = "";
                telrara.Objects.IObject dev = device as telrara.Objects.IObject;
                if (dev != null)
                    message_string = dev.getName() + ". ";
                message_string = message_string + "Отправлена команда смены каталога: " + folder_name;
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.SEND_CHANGE_DIRECTORY_COMMAND, device, message_string);
            }
        }


        /// <summary>
        /// Отправить команду получить список файлов в текущем каталоге устройства.
        /// </summary>
        /// <param name="uid">UID устройства.</param>
        /// <param name="device">Интерфейс устройства.</param>
        static public void sendGetDirectoryFilesCommand(string uid, object device)
        {
            // проверяем UID.
            if (device == null)
                device = CHardwareHelper.getDeviceByUID(uid);


            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = getChannelType(device);
            message.CommandCode = 97;

            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;
            message.MessageString = createCommandHeader(message.CommandCode, 0);

            IObjectControllerBase controller = device as IObjectControllerBase;
            if (controller != null)
            {
                // The file list is cleared and its timeout timer is armed before the send. On a
                // timeout, onGetFileListTimeout resends the command while attempts remain.
                controller.FileListReceivedTable.clear();
                // Время ожидания выбрал с потолка.
                controller.FileListReceivedTable.enableTimeoutTimer(10, onGetFileListTimeout);
            }

            if (null != AdaptersOwner)
            {
                // Отсылаем набранную строку.
                AdaptersOwner.sendMessageToDeviceControlTimeout(message);

                string err_str = "";
                telrara.Objects.IObject dev = device as telrara.Objects.IObject;
                if (dev != null)
                    err_str = dev.getName() + ". ";
                err_str = err_str + "Отправлена команда получения списка файлов.";
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.SEND_GET_FILE_LIST_COMMAND, device, err_str);
            }
        }


        // УТИЛИТЫ.


        //!parseDataString - декодировать строку данных
        static public IDataRecord parseDataString(string message_string)
        {
            if (null == message_string)
                return null;
            // A data string is a 10-character time, a 16-character UID and three 2-character type
            // fields, 32 characters in all, followed by the measured values.
            if (message_string.Length < 32)
                return null;

            int index = 0;

            // проверяем время (берем первые 5 байт, перекладываем, переводим в int - это и будет время в секундах)
            DateTime measure_time = AdaptersCommonFunctions.parseTimeString(message_string.Substring(index, 10));
            index += 10;


            // The UID comes from the payload with its bytes rotated, not from the sender device.
            string uid = AdaptersCommonFunctions.rotateBytes(message_string.Substring(index, 16));
            index += 16;

            int device_group_id;
            int.TryParse(message_string.Substring(index, 2), System.Globalization.NumberStyles.HexNumber, null, out device_group_id);
            index += 2;

            int device_type_id;
            int.TryParse(message_string.Substring(index, 2), System.Globalization.NumberStyles.HexNumber, null, out device_type_id);
            index += 2;

            // The two-character serial number is parsed but not used in the record.
            int serial_number;
            int.TryParse(message_string.Substring(index, 2), System.Globalization.NumberStyles.HexNumber, null, out serial_number);
            index += 2;



            CDataRecord data_record = new CDataRecord();
            data_record.Uid = uid;
            data_record.MeasureTime = measure_time;



            CCustomizeDataRecordValue record_value = new CCustomizeDataRecordValue();

            // Формируем список параметров, в зависимости от типа данных.
            string parameter_name = getParameterListName(device_group_id, device_type_id);
            // Unknown groups fall back to the vibrating-wire parameter list, so the record is
            // never left without parameters.
            if(String.IsNullOrWhiteSpace(parameter_name))
                parameter_name = "Vibrating Wire";
            record_value.updateParametersList(parameter_name);
            data_record.Value = record_value;


            // Groups not listed here return the record with its parameter list set but no values
            // filled in.
            if ((device_group_id == 0) || // сенсор вибраторного провода
                (device_group_id == 255) || // сенсор вибраторного провода
                (device_group_id == 1) || // датчики (тензометр, пьезометр, трещиномер и т.д.)
                (device_group_id == 11) || // датчик тензометра (новые)
                (device_group_id == 12)) // датчик пьезометра (новые)
            {
                parseSensorDataString(message_string, record_value);
            }
            else if (device_group_id == 2)
            {
                parseControllerDataString(message_string, record_value);
            }


            return data_record;
        }


		
		

        /// <summary>
        /// Раскодировать показания датчика.
        /// </summary>
        /// <param name="message_string">Строка с параметрами.</param>
        /// <param name="record_value">Объект результата, в котором будут сохранены
        /// раскодированные значения параметров.</param>
        /// <returns>Возвращает true, если прочитанные данные корректны.</returns>
        static private bool parseSensorDataString(string message_string, CCustomizeDataRecordValue record_value)
        {
            // 48 characters means the 32-character header plus 8 hex characters for the frequency
            // and 8 for the temperature, both floats with rotated bytes. Shorter input leaves the
            // record unset and returns false, which the callers ignore.
            if (message_string.Length < 48)
                return false;

            int index = 32;

            // frequency in hex
            string data_string = message_string.Substring(index, 8); index += 8;
            float frequency = AdaptersCommonFunctions.hexToFloat(AdaptersCommonFunctions.rotateBytes(data_string));

            // temperature in hex
            data_string = message_string.Substring(index, 8); index += 8;
            float temperature = AdaptersCommonFunctions.hexToFloat(AdaptersCommonFunctions.rotateBytes(data_string));


            // Сохраняем значения.
            record_value.setParameterValue("Temperature", temperature);
            record_value.setParameterValue("Frequency", frequency);

            return true;
        }



        /// <summary>
        /// Раскодировать информацию описывающую состояние устройства.
        /// </summary>
        /// <param name="message_string">Строка с параметрами.</param>
        /// <param name="record_value">Объект результата, в котором будут сохранены
        /// раскодированные значения параметров.</param>
        /// <returns>Возвращает true, если прочитанные данные корректны.</returns>
        static private bool parseControllerDataString(string message_string, CCustomizeDataRecordValue record_value)
        {
            // The 32-character header is followed by 18 characters of state. The check asks for 50
            // exactly.
            if (message_string.Length < 50)
                return false;


            int index = 32;

            byte sensors_count;
            byte.TryParse(message_string.Substring(index, 2), System.Globalization.NumberStyles.HexNumber, null, out sensors_count);
            index += 2;

            // Особой функции для чтения внешнего напряжения нету. Не определено.
            byte ExternalVoltage;
            byte.TryParse(message_string.Substring(index, 2), System.Globalization.NumberStyles.HexNumber, null, out ExternalVoltage);
            index += 2;

            ushort battery_voltage;
            ushort.TryParse(AdaptersCommonFunctions.rotateBytes(message_string.Substring(index, 4)), System.Globalization.NumberStyles.HexNumber, null, out battery_voltage);
            float fbattery_voltage = battery_voltage / 1000.0f; // в В
            index = index + 4;

            ushort ExternalVoltage2;
            ushort.TryParse(AdaptersCommonFunctions.rotateBytes(message_string.Substring(index, 4)), System.Globalization.NumberStyles.HexNumber, null, out ExternalVoltage2);
            float fExternalVoltage2 = ExternalVoltage2 / 1000.0f; // в В
            index = index + 4;

            // температура
            sbyte temperature; // в градусах Цельсия
            // sbyte.TryParse with HexNumber accepts "FF" as -1, so temperatures below zero come
            // through signed. Values it cannot parse become 0.
            sbyte.TryParse(message_string.Substring(index, 2), System.Globalization.NumberStyles.HexNumber, null, out temperature);
            index += 2;

            // флаги/ошибки
            ushort flags;
            ushort.TryParse(AdaptersCommonFunctions.rotateBytes(message_string.Substring(index, 4)), System.Globalization.NumberStyles.HexNumber, null, out flags);
            // The flags are read here but not stored in the record.
            index += 4;


            // Сохраняем значения.
            record_value.setParameterValue("Temperature", temperature);
            record_value.setParameterValue("BatteryVoltage", fbattery_voltage);
            record_value.setParameterValue("ExternalVoltage", fExternalVoltage2);

            return true;
        }



        /// <summary>
        /// Вычленяет из ответа от датчика параметры, описывающие параметры измерителя.
        /// </summary>
        /// <param name="str">Строка-ответ, из которой нужно вычленить параметры.</param>
        /// <param name="controller">Объект-котроллер.</param>
        /// <returns>Возвращает последние зафиксированные строкой-ответом.</returns>
        static public IDataRecordValue parseControllerStateDataString(string str, IObjectControllerBase controller)
        {
            // This parses the 18-character state block: count, an unused byte, battery mV,
            // external mV, signed temperature, and flags.
            if (null == str || str.Length < 18)
                return null;

            int start_index = 0;

            byte sensors_count;
            byte.TryParse(str.Substring(start_index, 2), System.Globalization.NumberStyles.HexNumber, null, out sensors_count);
            start_index += 2;

            // Особой функции для чтения внешнего напряжения нету. Не определено.
            byte ExternalVoltage;
            byte.TryParse(str.Substring(start_index, 2), System.Globalization.NumberStyles.HexNumber, null, out ExternalVoltage);
            start_index += 2;

            ushort battery_voltage;
            ushort.TryParse(AdaptersCommonFunctions.rotateBytes(str.Substring(start_index, 4)), System.Globalization.NumberStyles.HexNumber, null, out battery_voltage);
            // Voltages arrive in millivolts with rotated bytes. For example, "E40C" becomes 0x0CE4
            // = 3300, which gives 3.3 V.
            float fbattery_voltage = battery_voltage / 1000.0f; // в В
            start_index += 4;

            ushort ExternalVoltage2;
            ushort.TryParse(AdaptersCommonFunctions.rotateBytes(str.Substring(start_index, 4)), System.Globalization.NumberStyles.HexNumber, null, out ExternalVoltage2);
            float fExternalVoltage2 = ExternalVoltage2 / 1000.0f; // в В
            start_index = start_index + 4;

            // температура
            sbyte temperature; // в градусах Цельсия
            sbyte.TryParse(str.Substring(start_index, 2), System.Globalization.NumberStyles.HexNumber, null, out temperature);
            start_index += 2;

            // флаги/ошибки
            ushort flags;
            ushort.TryParse(AdaptersCommonFunctions.rotateBytes(str.Substring(start_index, 4)), System.Globalization.NumberStyles.HexNumber, null, out flags);

            // The parameter list comes from the controller's own description. Without one, the
            // values are discarded and null is returned.
            IDataSourceDescriptionOwner object_context = controller as IDataSourceDescriptionOwner;
            if (object_context == null) // данное устройство не знает как должны выглядеть его данные
                return null;

            CCustomizeDataRecordValue record = new CCustomizeDataRecordValue();
            record.updateParametersList(object_context.getParameterDescriptors());

            record.setParameterValue("BatteryVoltage", fbattery_voltage);
            record.setParameterValue("ExternalVoltage", fExternalVoltage2);
            record.setParameterValue("Temperature", temperature);

            return record;
        }



        //!parseDeviceParameterValue - обработка значения параметра устройства
        static public object parseDeviceParameterValue(object device, byte tag, string message_string)
        {
            // Tags 0..2 hold a 4-byte integer with rotated bytes in the first 8 characters, and
            // tags 6..10 hold an ASCIIZ hex string. Other tags, and strings that are short or not
            // hex, return null. message_string is not checked for null.
            if (device == null)
                return null;

            IActiveDevice active_device = device as IActiveDevice;
            if (active_device == null)
                return null;


            string device_name = "";
            telrara.Objects.IObject SourceObject = device as telrara.Objects.IObject;
            if (SourceObject != null)
                device_name = SourceObject.getName();


            // Базовое время
            if (tag == 0)
            {
                // Должно быть 4 байта.
                if (message_string.Length < 8)
                    return null;

                int base_time;
                // For example, "3C000000" rotates to 0x0000003C, which is 60 seconds.
                if (!int.TryParse(AdaptersCommonFunctions.rotateBytes(message_string.Substring(0, 8)), System.Globalization.NumberStyles.HexNumber, null, out base_time))
                    return null;

                // Необходимо перевести базовое время из секунд в таймспан.
                active_device.StateParameters.setParameterValue("DeviceBaseTime", AdaptersCommonFunctions.SecondsToTimeSpan(base_time));

                string event_str = device_name + ". Получено значение параметра. Базовое время: " + base_time.ToString();
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.DEVICE_BASE_TIME_RECEIVED, device, event_str);
                // The return value is the raw number of seconds, while the state parameter stores
                // a TimeSpan.
                return base_time;
            }
            // Период
            else if (tag == 1)
            {
                // Должно быть 4 байта.
                if (message_string.Length < 8)
                    return null;

                int period;
                if (!int.TryParse(AdaptersCommonFunctions.rotateBytes(message_string.Substring(0, 8)), System.Globalization.NumberStyles.HexNumber, null, out period))
                    return null;

                string event_str = device_name + ". Получено значение параметра. Период: " + period.ToString();
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.DEVICE_PERIOD_RECEIVED, device, event_str);

                // Гоним настройки времени на контроллер.
                COCDecoderHelper.setPeriodSettingsToController(device as IObjectControllerBase, period);
                return period;
            }
            // Таймаут ZigBee.
            else if (tag == 2)
            {
                // Должно быть 4 байта.
                if (message_string.Length < 8)
                    return null;

                int timeout;
                if (!int.TryParse(AdaptersCommonFunctions.rotateBytes(message_string.Substring(0, 8)), System.Globalization.NumberStyles.HexNumber, null, out timeout))
                    return null;

                // The ZigBee timeout is stored only if the device already has that state
                // parameter. The value is marked relevant and the event is raised either way.
                CStateParameter zb_timeout_state = active_device.StateParameters.getParameter("DeviceZigBeeTimeout");
                if (zb_timeout_state != null)
                {
                    zb_timeout_state.Value = AdaptersCommonFunctions.SecondsToTimeSpan(timeout);
                    zb_timeout_state.IsRelevant = true;
                }

                string event_str = device_name + ". Получено значение параметра. Таймаут Zigbee: " + timeout.ToString();
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.DEVICE_ZIGBEE_TIMEOUT_RECEIVED, device, event_str);
                return timeout;
            }
            // Дополнительная информация
            else if ((tag >= 6) && (tag <= 10))
            {
                return decodeAscHexString(message_string);
            }

            return null;
        }


        /// <summary>
        /// Раскодирует строку в формате ASCIIZ, которая записана в шестнадцатеричном формате.
        /// </summary>
        /// <param name="message_string">Закодированная строка.</param>
        /// <returns>Возвращает раскодированную строку.</returns>
        static public string decodeAscHexString(string message_string)
        {
            // Проверку на парность длины не делаем, если что, то просто будет взят последний символ,
            // а предпоследний будет проигнорирован (согласно логике Substring()).

            string res = "";
            // Odd lengths lose the last hex character, because only whole bytes are counted. An
            // empty string returns "".
            int str_length = message_string.Length / 2;
            if (str_length > 0)
            {
                byte[] str_data = new byte[str_length];
                AdaptersCommonFunctions.hexToArrayNoRotate(str_data, 0, message_string);
                // Поиск \0
                int int_length = 0;
                // Decoding stops at the first zero byte. If there is no zero byte, every byte is
                // used.
                for (; int_length < str_length; int_length++)
                {
                    if (str_data[int_length] == 0)
                        break;
                }
                if (int_length > 0)
                {
                    // Code page 1251 is used. GetEncoding throws rather than returning null when
                    // the code page is unavailable, so the ASCII fallback is reached only if it
                    // returns null.
                    Encoding e = Encoding.GetEncoding(1251); // Win1251
                    if (null == e)
                        e = Encoding.ASCII; // Just ASCII
                    res = e.GetString(str_data, 0, int_length);
                }
            }
            return res;
        }


        //!parseTopologyDataString - разобрать строку с данными и заполнить запись топологии
        static public IOCTopologyTableRecord parseTopologyDataString(string str, IObjectControllerBase controller)
        {
            if (null == str)
                return null;
            // 0-16 байт - UID родителя
            // 16-18 байт - номер канала для связи с потомком
            // 18-34 байт - UID потомка
            if (str.Length < 34)
                return null;

            int index = 0;

            // Both UIDs are 16 hex characters with their bytes rotated. The channel is the two hex
            // characters between them, at positions 16..17.
            string parent_uid = AdaptersCommonFunctions.rotateBytes(str.Substring(index, 16));
            index += 16;


            int channel_number = 0;
            int.TryParse(str.Substring(index, 2), System.Globalization.NumberStyles.HexNumber, null, out channel_number);
            index += 2;


            string uid = AdaptersCommonFunctions.rotateBytes(str.Substring(index, 16));
            index += 16;


            // сохраняем объект топологии
            COCTopologyTableRecord new_record = new COCTopologyTableRecord();
            new_record.parentUID = parent_uid;
            new_record.UID = uid;
            new_record.ChannelNumber = channel_number;
            // The child device may not be known yet, in which case Device is null.
            new_record.Device = CHardwareHelper.getDeviceByUID(uid);

            return new_record;
        }






        //!parseOldTxtDataFileString - декодировать строку из старых файлов данных.
        static public void parseOldTxtDataFileString(IDataRecord record, string str)
        {
            if (null == record)
                return;
            if (string.IsNullOrEmpty(str))
                return;

            // Stored UIDs are byte-rotated in place before the lookup, so calling this twice on
            // the same record would rotate them back.
            record.Uid = AdaptersCommonFunctions.rotateBytes(record.Uid);

            IActiveDevice adev = CHardwareHelper.getDeviceByUID(record.Uid) as IActiveDevice;
            if (null == adev)
                return;

            IDataSourceDescriptionOwner device_context = adev as IDataSourceDescriptionOwner;
            if (null == device_context)
                return; // устройство не знает что с этим делать





            if (null == record.Value)
                record.Value = new CCustomizeDataRecordValue();

            CCustomizeDataRecordValue value = record.Value as CCustomizeDataRecordValue;
            if (null == value)
                return;

            // Обновляем параметры записи следует делать до декодирования самой строки.
            if (value.getParameters().Count == 0)
                value.updateParametersList(device_context);


            if (adev is ISensor)
            {
                // Вместо парсинга сигнала парсится таблица.
                parseSensorDataString(new string('0', 30) + str, value); // str contains data dom 30-th symbol.
            }
            else if (adev is IObjectController)
            {
                parseOldTxtDataControllerDataString(str, value);
            }
        }





        //!parseOldTxtDataControllerDataString, - декодировать строку данных контроллера из старых файлов данных
        static public void parseOldTxtDataControllerDataString(string str, CCustomizeDataRecordValue record_value)
        {
            // The old controller layout is external byte, battery mV, external mV, temperature
            // byte, SD voltage, flag, and reserved, which is 18 characters. Only the two voltages
            // and the temperature are stored.
            if (str == null || str.Length < 18)
                return;


            int index = 0;

            byte ExternalVoltage;
            byte.TryParse(str.Substring(index, 2), System.Globalization.NumberStyles.HexNumber, null, out ExternalVoltage);
            index = index + 2;


            ushort battery_voltage;
            ushort.TryParse(AdaptersCommonFunctions.rotateBytes(str.Substring(index, 4)), System.Globalization.NumberStyles.HexNumber, null, out battery_voltage);
            index = index + 4;

            ushort ExternalVoltage2;
            ushort.TryParse(AdaptersCommonFunctions.rotateBytes(str.Substring(index, 4)), System.Globalization.NumberStyles.HexNumber, null, out ExternalVoltage2);
            index = index + 4;

            // Температура в градусах Цельсия.
            byte temperature;
            byte.TryParse(str.Substring(index, 2), System.Globalization.NumberStyles.HexNumber, null, out temperature);
            index = index + 2;

            byte sd_voltage;
            byte.TryParse(str.Substring(index, 2), System.Globalization.NumberStyles.HexNumber, null, out sd_voltage);
            index += 2;

            // Флаги состояния.
            byte flag;
            byte.TryParse(str.Substring(index, 2), System.Globalization.NumberStyles.HexNumber, null, out flag);
            index += 2;

            byte reserved;
            byte.TryParse(str.Substring(index, 2), System.Globalization.NumberStyles.HexNumber, null, out reserved);
            index += 2;


            record_value.setParameterValue("BatteryVoltage", battery_voltage / 1000.0f);
            record_value.setParameterValue("ExternalVoltage", ExternalVoltage2 / 1000.0f);
            record_value.setParameterValue("Temperature", temperature);
        }



        /// <summary>
        /// Получить наименование списка параметров устройства согласно его типу.
        /// </summary>
        /// <param name="device_group">Тип устройства - значение класса.</param>
        /// <param name="device_type">Тип устройства - значение вида.</param>
        /// <returns>Возвращает наименование списка параметров для данного типа устройства.</returns>
        static private string getParameterListName(int device_group, int device_type)
        {
            string res = "";
            // Groups 0 and 255 are both vibrating wire. Group 1 is split by type, and unknown
            // types fall back to vibrating wire. Unknown groups return "".
            if (device_group == 0 || device_group == 255)
                res = "Vibrating Wire";
            else if (device_group == 1)
            {
                if (device_type == 1)
                    res = "Tensiometer";
                else if (device_type == 2)
                    res = "Piezometer";
                else if (device_type == 3)
                    res = "Crackmeter";
                else if (device_type == 6)
                    res = "Pressuremeter";
                else if (device_type == 9)
                    res = "LoadSensor";
                else
                    res = "Vibrating Wire";
            }
            else if (device_group == 2)
                res = "Object Controller";
            else if (device_group == 11)
                res = "Tensiometer";
            else if (device_group == 12)
                res = "Piezometer";

            return res;
        }


        /// <summary>
        /// Decode a file info string.
        /// </summary>
        /// <param name="controller">Controller object.</param>
        /// <param name="message_string">String of file info.</param>
        /// <returns>Returns the file info descriptor.</returns>
        static public CHardwareFileDescriptor parseFileInfoString(IObjectControllerBase controller, string message_string)
        {
            // The minimum is a 4-character index, an 8-character size, and a 10-character time, 22
            // in all. The name follows as ASCIIZ hex. All numbers have rotated bytes, and fields
            // that are not hex become 0.
            if (message_string == null || message_string.Length < 22)
                return null;

            int index = 0;

            string file_index_str = message_string.Substring(index, 4);
            int file_index = 0;
            int.TryParse(AdaptersCommonFunctions.rotateBytes(file_index_str), System.Globalization.NumberStyles.HexNumber, null, out file_index);
            index += 4;

            string file_size_str = message_string.Substring(index, 8);
            int file_size = 0;
            int.TryParse(AdaptersCommonFunctions.rotateBytes(file_size_str), System.Globalization.NumberStyles.HexNumber, null, out file_size);
            index += 8;


            DateTime modify_time = AdaptersCommonFunctions.parseTimeString(message_string.Substring(index, 10));
            index += 10;



            CHardwareFileDescriptor descriptor = new CHardwareFileDescriptor();
            descriptor.FileIndex = file_index;
            descriptor.FileSize = file_size;
            descriptor.ModifyTime = modify_time;
            descriptor.FileName = decodeAscHexString((message_string.Length > 22) ? message_string.Substring(index) : "");


            return descriptor;
        }
        static public string getDeviceExtendedInfoString(object device, int page_number)
        {
            return "";
        }






        static public void sendWriteDataRecordCommand(IDataRecord data_record)
        {
        }
        
        
        
        /// <summary>
        /// Отправить команду смены каталога на каталог хранящий файлы данных.
        /// </summary>
        /// <param name="controller">Контроллер, для которого менять каталог.</param>
        /// <remarks>Контроллер посылаем потому, что можно будет поменять вообще на любое устройство.</remarks>
        static public void sendChangeToDataDirectoryCommand(IObjectControllerBase controller)
        {
            if (controller == null)
                return;

            // The assignment is an implicit conversion, so ad is null only when controller is
            // null, which was already checked above.
            IActiveDevice ad = controller;
            if (ad == null)
                return;

            string dir_name = "/";
            // The name is the group number, the type number as two digits, the serial number, and
            // then ".DAT". For example, group 2, type 1, serial 15 gives "/20115.DAT".
            dir_name += String.Format("{0:0}{1:00}{2}.DAT", ad.GroupNumber, ad.TypeNumber, ad.SerialNumber);
            sendChangeDirectoryCommand(controller.DataObjectUid, controller, dir_name);
        }
        
        
        /// <summary>
        /// Обработать превышение времени ожидания сообщения ответа системой автоматического восстановления.
        /// </summary>
        /// <param name="obj">Объект в котором произошло.</param>
        static public void onGetFileListTimeout(object obj)
        {
            IFileListReceivedTable fl_table = obj as IFileListReceivedTable;
            if (fl_table != null)
            {
                IObjectControllerBase controller = fl_table.Owner;
                if (controller != null)
                {
                    // Each timeout uses up one attempt and resends. sendGetDirectoryFilesCommand
                    // clears the list and arms the timer again, so retries stop when
                    // TimeoutAttempts reaches 0.
                    if (fl_table.TimeoutAttempts > 0)
                    {
                        fl_table.TimeoutAttempts--;
                        sendGetDirectoryFilesCommand(controller.DataObjectUid, controller);
                    }
                }
            }
        }
    }
}

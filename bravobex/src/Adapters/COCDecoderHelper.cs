/*
 * Builds, queues and sends the controller protocol commands and handles their replies. The
 * commands cover host info, sleep or reset, ping, memory record counts and reads, memory erase,
 * sensor update, controller state, extended info and the work timetable. Each outgoing command is
 * a header from CDecoderHelper.createCommandHeader followed by hex-text fields. It is either sent
 * at once through CDecoderHelper.AdaptersOwner or appended to the device's queue with
 * CZigBeeDecoderHelper.addMessageToQueue. checkMessageQueue drives a controller's queue: it
 * matches replies, retries, drops commands after three sends and arms a timeout that re-enters it.
 * Static fields record which device sent data last and when, for time-slot checks shared by all
 * devices.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using telrara;
using telrara.Buses;
using telrara.Objects;

#endregion

namespace bravobex.Adapters
{
    /// <summary>
    /// Класс-помощник для протокола Octopus-5
    /// </summary>
    public class COCDecoderHelper: CZigBeeDecoderHelper
    {
        /// <summary>
        /// UID of the device whose data was received last. It is static, so one value is shared by
        /// every device, and checkFreeTimeSlot compares each device against it.
        /// </summary>
        private static string _last_received_data_uid = "";
        /// <summary>
        /// Local clock time (DateTime.Now) of the last received data. MinValue means nothing
        /// received yet, so the interval computed in checkFreeTimeSlot is huge and no device is
        /// held back.
        /// </summary>
        private static DateTime _last_data_received = DateTime.MinValue;
        /// <summary>
        /// Reset to null only by clearCacheValues.
        /// </summary>
        private static IMonitoringObject _monitoring_object = null;
        /// <summary>
        /// Reset to null only by clearCacheValues.
        /// </summary>
        private static IMMEProjectSettings _project_settings = null;
        #region Common

        /// <summary>
        /// Prepares a controller for a new data cycle. It clears the get-data flag, the
        /// received-data table, the cycle stage and the topology table. For archive modes that
        /// continue from stored data, it moves the memory table start time past the last stored
        /// record. A null controller is ignored. The stage state is set to STAGE_STARTED only after
        /// all resets are done.
        /// </summary>
        public static void setReadyToDataExchange(IObjectControllerBase controller)
        {
            if (controller == null)
                return;
            controller.IsGetDataCommandSended = false;
            controller.DataReceivedTable.clear();
            controller.CycleStage = 0;
            IOCTopologyTable topology = controller.TopologyTable;
            if (topology != null)
                topology.clear();

            // Only these two archive modes resume from the last stored record. Other modes keep
            // whatever start time the memory table already holds.
            if (controller.GetArchiveDataMode == MELRILIOGetArchiveDataMode.GET_DATA_EMPTY_BASE || controller.GetArchiveDataMode == MELRILIOGetArchiveDataMode.GET_DATA_LAST_VALUE)
            {
                DateTime start_time;

                //Время последней считанной записи
                start_time = CHardwareHelper.getLastDataRecordDateTime(controller.DeviceUID);

                IMemoryDataReceivedTable table = controller.MemoryDataReceivedTable;
                if (table != null)
                {
                    // One second is added so that the record already stored is not read again. For
                    // example, a last record at 12:00:00 gives a start of 12:00:01. MinValue,
                    // meaning no stored record, is assigned unchanged.
                    if (start_time != DateTime.MinValue)
                        start_time = start_time.AddSeconds(1);
                    table.start_time = start_time;
                }
            }
            controller.CycleStageState = MELRILIOControllerCycleStageState.STAGE_STARTED;
        }

        /// <summary>
        /// Advances the command queue of one controller. The controller is taken from obj, or
        /// failing that from the message's sender. Returns true only when the queue is found empty
        /// and the empty-queue action (callback, or disabling the queue by default) has run.
        /// Returns false after sending a command, when the reply is not the awaited one, or when
        /// nothing can be sent. A null message comes from the timeout handler; the in-flight
        /// command is then resent or dropped rather than treated as answered.
        /// </summary>
        public static bool checkMessageQueue(IHardwareMessage message, object obj, Action<IObjectControllerBase> is_queue_empty)
        {
            IObjectControllerBase controller = obj as IObjectControllerBase;
            if (controller == null && message != null)
            {
                controller = message.SenderDevice as IObjectControllerBase;
            }
            if (controller == null)
                return false;

            CHardwareMessageQueue queue = controller.getMessageQueue();
            if (queue == null)
                return false;

            // With an empty queue the wait flag is cleared, so a later call does not expect an
            // answer. The callback, or onCommandQueueEmpty when no callback is given, decides what
            // happens next.
            if (queue.isEmpty())
            {
                queue.isWaitAnswer = false;
                if (is_queue_empty != null)
                {
                    is_queue_empty.Invoke(controller);
                }
                else
                {
                    onCommandQueueEmpty(controller);
                }
                return true;
            }

            IHardwareMessagePackItem current_message = queue.getCurrentMessage();
            // The queue advances only when a command is in flight and the reply carries the same
            // command code. With a null message this block is skipped, so the head command stays
            // in place and is resent below.
            if (current_message != null && message != null)
            {
                if (queue.isWaitAnswer)
                {
                    //Если получена команда, которую мы не ожидаем в ответ, то выходим
                    if (current_message.Message.CommandCode != message.CommandCode)
                    {
                        return false;
                    }
                    // The timer is stopped before moving to the next command, so the timeout for
                    // the answered command cannot fire and trigger a resend.
                    queue.disableTimeoutTimer();
                    queue.isWaitAnswer = false;
                    current_message = queue.getNextMessage();
                }
            }

            // SendingAttempt is raised on each send below, so a command is dropped after three
            // unanswered sends. The trace is: send (1), timeout, resend (2), timeout, resend (3),
            // timeout, then 3 >= 3 and it is removed. Removal raises a COMMAND_REMOVED_FROM_QUERY
            // event naming the code in two hex digits, and the next command is taken.
            if (current_message != null && current_message.SendingAttempt >= 3)
            {
                queue.disableTimeoutTimer();
                queue.isWaitAnswer = false;
                string code_name = current_message.Message.CommandCode.ToString("X2");
                string log_message_string = string.Format(LocalizerBus.getL("CommandRemovedFromQuery"), code_name);
                CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.COMMAND_REMOVED_FROM_QUERY), obj, log_message_string);
                current_message = queue.getNextMessage();
            }

            // No command after advancing means either the queue has emptied, which is handled like
            // the empty case above and returns true, or getNextMessage gave nothing while items
            // remain, which returns false without sending.
            if (current_message == null)
            {
                if (queue.isEmpty())
                {
                    if (is_queue_empty != null)
                    {
                        is_queue_empty.Invoke(controller);
                    }
                    else
                    {
                        onCommandQueueEmpty(controller);
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            // Sending needs an adapter owner and a controller that is an IActiveDevice. Otherwise
            // the head command stays unsent, no timer is armed and false is returned.
            if (CDecoderHelper.AdaptersOwner != null)
            {
                IActiveDevice device = controller as IActiveDevice;
                if (device != null)
                {
                    current_message.SendingAttempt++;
                    // The message is actualized with the current hardware time on every send,
                    // including retries.
                    current_message.Message.actualize(CHardwareHelper.getHardwareTime());
                    CDecoderHelper.AdaptersOwner.sendMessageToDevice(device.DataObjectUid, current_message.Message);
                    // The wait flag and the timer are set after the send. The timer calls
                    // onTimeoutTimer, which feeds back into checkMessageQueue for a retry or
                    // removal.
                    queue.isWaitAnswer = true;
                    queue.setTimeoutTimer(new Action<object>(onTimeoutTimer));
                }
            }

            return false;
        }

        /// <summary>
        /// Default action for an empty queue. It disables the queue and leaves controllers without
        /// a queue untouched.
        /// </summary>
        private static void onCommandQueueEmpty(IObjectControllerBase controller)
        {
            CHardwareMessageQueue command_queue;
            command_queue = controller.getMessageQueue();
            if (command_queue != null)
                command_queue.IsEnabled = false;
        }

        /// <summary>
        /// Timeout action armed in checkMessageQueue. It logs DEVICE_ANSWER_TIMEOUT and re-enters
        /// checkMessageQueue with no message. obj is used both as the event source and as the
        /// controller, so a resend happens only if obj is an IObjectControllerBase.
        /// </summary>
        private static void onTimeoutTimer(object obj)
        {
            string log_message_string = LocalizerBus.getL("DeviceAnswerTimeout");
            CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.DEVICE_ANSWER_TIMEOUT), obj, log_message_string);
            checkMessageQueue(null, obj, null);
        }

        /// <summary>
        /// Отправить данные о встроенном контроллере
        /// </summary>
        /// <param name="controller"></param>
        public static void sendHostInfo(IObjectControllerBase controller)
        {
            // Sends command 0x10 with fixed identification fields, but only when the controller is
            // an IObject whose getObject yields an ISoftwareHost. Otherwise nothing is sent or
            // logged. The host is used only for that check.
            if (controller == null)
                return;
            IObject obj = controller as IObject;
            if (obj == null)
                return;
            ISoftwareHost host = obj.getObject<ISoftwareHost>() as ISoftwareHost;
            if (host == null)
                return;

            // The payload concatenates fixed hex-text fields in this order: developer id (16
            // chars), device sign, software code and software version (2 chars each), then device
            // code (4 chars), 26 chars in all.
            StringBuilder message_string = new StringBuilder();
            // 1234567890123456	string	16	Идентификатор разработчика
            string developer_id = "1234567890123456";
            message_string.Append(developer_id);

            // 07 byte	1	Признак устройства
            string device_code = "07";
            message_string.Append(device_code);

            // 01 byte	1	Код ПО
            string soft_code = "01";
            message_string.Append(soft_code);

            // 01 byte	1	Версия ПО
            /*
                01	Сервисное приложение	 
             */
            string soft_version = "01";
            message_string.Append(soft_version);

            // 0100 string	4	Код устройства
            /*
                0100	Платформа подсистемы питания и сбора данных	 
             */
            string device_codex = "0100";
            message_string.Append(device_codex);

            string device_uid = controller.DeviceUID;
            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = CDecoderHelper.getChannelType(controller);
            message.CommandCode = (byte)0x10;
            // Like every command built in this file, the message is addressed by device UID with
            // an empty destination address.
            message.DestinationAddress = "";
            message.DestinationDeviceUID = device_uid;
            // The header takes the command code with 0 as its second argument, and the payload
            // text follows it directly.
            message.MessageString = CDecoderHelper.createCommandHeader(message.CommandCode, 0) + message_string.ToString();

            // Sent directly, not queued. The event is logged even when there is no adapter owner.
            if (CDecoderHelper.AdaptersOwner != null)
                CDecoderHelper.AdaptersOwner.sendMessageToDevice(message);

            string log_string = "";
            telrara.Objects.IObject _obj = controller as telrara.Objects.IObject;
            if (_obj != null)
                log_string = _obj.getName() + ": ";
            log_string = log_string + LocalizerBus.getL("SendHostInfoCommand");
            CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.SEND_HOST_INFO_COMMAND), controller, log_string);

        }

        /// <summary>
        /// Sends either the wait command 0x42 with no payload or, when IsResetInsteadOfSleep is
        /// set, the reset command 0x4F with a one-byte interval. Nothing is sent for a null
        /// controller or when isCanSleep is false. Always sent directly. Both variants log
        /// SEND_SLEEP_COMMAND, with text from the localization key in command_name.
        /// </summary>
        public static void sendSleepCommand(IObjectControllerBase controller)
        {
            if (controller == null)
                return;
            if (!controller.isCanSleep())
                return;

            string device_uid = controller.DeviceUID;
            byte command_code = 0x42;   //4 Wait
            string command_name = "SendWaitCommand";
            IHardwareMessage message = new CHardwareMessage();
            if (controller.IsResetInsteadOfSleep)
            {
                command_code = 0x4F;    // 15 Вытолняет функцию сброса микросхемы, что приводит к рестарту прибора с последующим переходом в режим ожидания.
                command_name = "SendResetCommand";
                // ResetInterval is created in configuration with value 2 on first use, so the read
                // below always finds it.
                if (!ConfigBus.isParameterExists("ResetInterval"))
                    ConfigBus.setParameter("ResetInterval", 2);
                int interval = ConfigBus.getParameter<int>("ResetInterval");
                // The interval is written as hex with at least two digits, for example 2 → "02".
                // It fits one byte only for values 0–255.
                message.MessageString = CDecoderHelper.createCommandHeader(command_code, 0) + interval.ToString("X2");
            }
            else
                message.MessageString = CDecoderHelper.createCommandHeader(command_code, 0);

            message.ChannelType = CDecoderHelper.getChannelType(controller);
            message.CommandCode = command_code;
            message.DestinationAddress = "";
            message.DestinationDeviceUID = device_uid;

            if (CDecoderHelper.AdaptersOwner != null)
                CDecoderHelper.AdaptersOwner.sendMessageToDevice(message);

            string log_string = "";
            telrara.Objects.IObject _obj = controller as telrara.Objects.IObject;
            if (_obj != null)
                log_string = _obj.getName() + ": ";
            log_string = log_string + LocalizerBus.getL(command_name);
            CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.SEND_SLEEP_COMMAND), controller, log_string);
        }

        /// <summary>
        /// Collects all clients of the device's root router. Returns true when every client that is
        /// a controller is in WAIT_OTHER_DEVICE_SET_TIMESLOT, and then moves them all to
        /// NOT_IN_SET_TIMESLOT_MODE. A device that is not a controller returns true at once. An
        /// empty client list counts as all waiting. The scan stops at the first client in any other
        /// stage.
        /// </summary>
        private static bool checkAllDevicesSetTimeSlot(IActiveDevice device)
        {
            IObjectControllerBase cont = device as IObjectControllerBase;
            if (cont == null)
                return true;
            IObjectControllerBase root_router = cont.getRootRouter() as IObjectControllerBase;
            List<object> all_level_devices = new List<object>();
            root_router.getAllRouterClients(all_level_devices);

            bool all_in_timeslots = true;
            foreach (object dev in all_level_devices)
            {
                IObjectControllerBase cont_dev = dev as IObjectControllerBase;
                if (cont_dev == null)
                    continue;
                if (cont_dev.SetTimeSlotStage != SetTimeSlotStage.WAIT_OTHER_DEVICE_SET_TIMESLOT)
                {
                    all_in_timeslots = false;
                    break;
                }
            }
            // Reset runs only when every controller is waiting, so the whole router tree leaves
            // set-timeslot mode together.
            if (all_in_timeslots)
            {
                foreach (object dev in all_level_devices)
                {
                    IObjectControllerBase cont_dev = dev as IObjectControllerBase;
                    if (cont_dev == null)
                        continue;
                    cont_dev.SetTimeSlotStage = SetTimeSlotStage.NOT_IN_SET_TIMESLOT_MODE;
                }
            }

            // This information event is raised for the root router whichever result is returned.
            string log_string = "All devices in time slots";
            CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.INFORMATION), root_router, log_string);

            return all_in_timeslots;
        }

        /// <summary>
        /// Walks up the router chain starting at the controller's router. Each router marks the
        /// device's DataObjectUid as sleeping in its route table and is sent a sleep command if it
        /// can sleep. The controller itself is not marked. The walk ends when a Router is not an
        /// IObjectControllerBase.
        /// </summary>
        private static void notifyRouters(IObjectControllerBase controller)
        {
            if (controller == null)
                return;
            IActiveDevice device = controller as IActiveDevice;
            if (device == null)
                return;

            string device_uid = device.DataObjectUid;
            controller = controller.Router as IObjectControllerBase;
            while (controller != null)
            {
                controller.setRouteTableSleep(device_uid, true);
                if (controller.isCanSleep())
                    sendSleepCommand(controller);
                controller = controller.Router as IObjectControllerBase;
            }
        }

        #endregion

        #region Период

        /// <summary>
        /// Stores period (seconds) on the controller. For an active device it also updates the
        /// DevicePeriod state parameter and sets ActivityTimeout to twice the period. Every child
        /// active device found by getAllChilds receives that timeout, and child sensors get the
        /// period as their interval.
        /// </summary>
        public static void setPeriodSettingsToController(IObjectControllerBase controller, int period)
        {
            if (controller == null)
                return;
            controller.Period = period;
            IActiveDevice active_device = controller as IActiveDevice;
            IObject controller_dev = controller as IObject;
            if (active_device != null)
            {
                CStateParameter sp = active_device.StateParameters.getParameter("DevicePeriod");
                if (sp != null)
                {
                    // The DevicePeriod state parameter is also marked relevant.
                    sp.Value = AdaptersCommonFunctions.SecondsToTimeSpan(period);
                    sp.IsRelevant = true;
                }
                // new DateTime(0) equals DateTime.MinValue, so this yields TimeSpan.FromSeconds(2
                // * period). For example, period 300 gives 00:10:00.
                active_device.ActivityTimeout = (new DateTime(0) + TimeSpan.FromSeconds(period + period)) - DateTime.MinValue;

                List<IObject> ret_children = new List<IObject>();

                if (controller_dev != null)
                {
                    controller_dev.getAllChilds(ret_children);
                    foreach (IObject o in ret_children)
                    {
                        if (o is IActiveDevice)
                        {
                            IActiveDevice device = o as IActiveDevice;
                            if (device != null)
                            {
                                // Children copy the controller's already computed timeout rather
                                // than computing their own.
                                device.ActivityTimeout = active_device.ActivityTimeout;
                                ISensor sensor = device as ISensor;
                                if (sensor != null)
                                {
                                    // The sensor interval keeps hours, minutes and seconds of the
                                    // period. For example, period 3725 gives i0 = 3725 / 3600 = 1,
                                    // i1 = (3725 / 60) % 60 = 2 and i2 = 3725 % 60 = 5, so the
                                    // interval is 01:02:05.
                                    int i0 = period / 3600;
                                    int i1 = (period / 60) % 60;
                                    int i2 = period % 60;
                                    sensor.Interval = new TimeSpan(i0, i1, i2);
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Splits a parameter reply into a tag (first two hex chars) and a value (the rest), then
        /// hands both to parseDeviceParameterValue. An empty string or a non-hex tag ends it.
        /// </summary>
        public static void setDeviceParameterResponce(IHardwareMessage message)
        {
            string message_string = message.MessageString;
            if (string.IsNullOrEmpty(message_string))
                return;
            int tag = -1;
            // A one-character string skips the parse and leaves tag at -1, which the next check
            // rejects.
            if ((message_string.Length >= 2) && (!Int32.TryParse(message_string.Substring(0, 2), NumberStyles.HexNumber, null, out tag)))
                return;
            if (tag == -1)
                return;
            message_string = message_string.Remove(0, 2);
            // Two hex digits give 0–255, so the byte cast loses nothing.
            parseDeviceParameterValue(message.SenderDevice, (byte)tag, message_string);
        }

        /// <summary>
        /// Handles tag 0 (base time), 1 (period) and 2 (radio activity timeout). Each reads the
        /// first 8 chars, passes them through rotateBytes, parses them as hex and logs the number.
        /// Values are only logged, not stored. Other tags, strings shorter than 8 chars and non-hex
        /// text are ignored silently.
        /// </summary>
        private static void parseDeviceParameterValue(object device, byte tag, string message_string)
        {
            if (device == null)
                return;
            string device_name = "";
            IObject obj = device as IObject;
            if (obj != null)
                device_name = obj.getName();
            if (tag == 0x00)
            {
                //Базовое время
                if (message_string.Length < 8)
                    return;
                int value;
                // Parsed into Int32 as hex, so values above 7FFFFFFF come out negative.
                if (!Int32.TryParse(AdaptersCommonFunctions.rotateBytes(message_string.Substring(0, 8)), NumberStyles.HexNumber, null, out value))
                    return;
                string log_message_string = device_name + ". Получено значение параметра. Базовое время: " + value.ToString();
                CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.DEVICE_BASE_TIME_RECEIVED), device, log_message_string);
                return;
            }
            if (tag == 0x01)
            {
                //Период
                if (message_string.Length < 8)
                    return;
                int value;
                if (!Int32.TryParse(AdaptersCommonFunctions.rotateBytes(message_string.Substring(0, 8)), NumberStyles.HexNumber, null, out value))
                    return;
                string log_message_string = device_name + ". Получено значение параметра. Период: " + value.ToString();
                CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.DEVICE_PERIOD_RECEIVED), device, log_message_string);
                return;
            }
            if (tag == 0x02)
            {
                //Таймаут Zigbee
                if (message_string.Length < 8)
                    return;
                int value;
                if (!Int32.TryParse(AdaptersCommonFunctions.rotateBytes(message_string.Substring(0, 8)), NumberStyles.HexNumber, null, out value))
                    return;
                string log_message_string = device_name + ". Получено значение параметра. Таймаут Zigbee: " + value.ToString();
                CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.DEVICE_ZIGBEE_TIMEOUT_RECEIVED), device, log_message_string);
                return;
            }
        }

        #endregion

        #region MemoryData

        /// <summary>
        /// 3.19. Команда Octopus-5 GET_MEMORY_DATA_COUNT - Получение количества имеющихся в памяти устройства записей данных от заданного времени
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="device"></param>
        /// <param name="start_time"></param>
        public static void sendGetMemoryDataCount(string uid, object device, DateTime start_time, DateTime end_time, int block_size, bool add_to_queue)
        {
            // Command 0x44 asks for the number of stored records from start_time. The controller's
            // memory table is prepared first: cleared, given the start and end times, and given
            // block_size as NeedDataCount. The payload is the encoded start time plus block_size
            // as two hex digits. When device is null it is looked up by uid; if the result is not
            // a controller, nothing is sent.
            string start_time_string;
            start_time_string = AdaptersCommonFunctions.encodeTimeString(start_time);

            if (device == null)
                device = CHardwareHelper.getDeviceByUID(uid);
            IObjectControllerBase controller = device as IObjectControllerBase;
            if (controller == null)
                return;
            IMemoryDataReceivedTable table = controller.MemoryDataReceivedTable;
            // The table is reset before the request so that the count reply and the following
            // record replies work against this range and block size.
            table.clear();
            table.start_time = start_time;
            table.end_time = end_time;
            table.NeedDataCount = block_size;

            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = CDecoderHelper.getChannelType(device);
            message.CommandCode = (byte)0x44;
            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;
            // block_size is two hex digits, for example 16 → "10".
            message.MessageString = CDecoderHelper.createCommandHeader(0x44, 0) + start_time_string + block_size.ToString("X2");

            //Указываем максимально допустимое время, что бы ответ успевал прийти до того как сработает timeout
            message.AnswerTimeout = new TimeSpan(0, 1, 0);

            // The direct path sends with timeout control and logs the requested range. The queued
            // path leaves sending to the queue and logs nothing here.
            if (!add_to_queue)
            {
                if (CDecoderHelper.AdaptersOwner != null)
                {
                    CDecoderHelper.AdaptersOwner.sendMessageToDeviceControlTimeout(message);
                    string log_string = "";
                    IObject _device = device as IObject;
                    if (_device != null)
                        log_string = _device.getName() + ". ";
                        log_string = log_string + LocalizerBus.getL("SendGetDataCountCommand") + " (" + start_time.ToString() + " - " + end_time.ToString() + ")";
                    CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.SEND_GET_DATA_COUNT_COMMAND), controller, log_string);
                }
            }
            else
            {
                CZigBeeDecoderHelper.addMessageToQueue(uid, device, message);
            }

        }

        /// <summary>
        /// 3.19. Ответ Octopus-5 GET_MEMORY_DATA_COUNT - Получение количества имеющихся в памяти устройства записей данных от заданного времени
        /// </summary>
        /// <param name="message"></param>
        public static void getMemoryDataCountResponce(IHardwareMessage message)
        {
            // Reads the record count from the first two hex chars (0–255) and stores it as
            // AvaibleDataCount. A positive count queues a records request for that many records
            // from the table's start time. A non-hex count parses as 0, so no request follows.
            // Null or short strings and senders that are not controllers are ignored.
            if (message == null)
                return;
            string message_string = message.MessageString;
            if (message_string == null)
                return;
            if (message_string.Length < 2)
                return;
            int data_count;
            data_count = 0;
            Int32.TryParse(message_string.Substring(0, 2), NumberStyles.HexNumber, null, out data_count);
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;
            IMemoryDataReceivedTable table = controller.MemoryDataReceivedTable;
            if (table != null)
                table.AvaibleDataCount = data_count;

            string log_string = "";
            IObject _controller = controller as IObject;
            if (_controller != null)
                log_string = _controller.getName() + ". ";
            log_string = log_string + LocalizerBus.getL("MemoryDataCount") + data_count.ToString() + "(from " + table.start_time.ToString() + ")";
            CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.DATA_COUNT_RECEIVED), controller, log_string);

            // For example, reply "05" queues sendGetMemoryData for 5 records starting at
            // table.start_time.
            if (data_count > 0)
            {
                IActiveDevice active_device = controller as IActiveDevice;
                if (active_device != null)
                    sendGetMemoryData(active_device.DataObjectUid, active_device, table.start_time, data_count, true);
            }
        }

        /// <summary>
        /// Command 0x45 requests count records from start_time. A count of zero or less falls back
        /// to AvaibleDataCount; if that is also 0, nothing is sent. RequestedDataCount is recorded
        /// before the message is built.
        /// </summary>
        public static void sendGetMemoryData(string uid, object device, DateTime start_time, int count, bool add_to_queue)
        {
            string start_time_string;
            start_time_string = AdaptersCommonFunctions.encodeTimeString(start_time);

            if (device == null)
                device = CHardwareHelper.getDeviceByUID(uid);
            IObjectControllerBase controller = device as IObjectControllerBase;
            if (controller == null)
                return;
            IMemoryDataReceivedTable table = controller.MemoryDataReceivedTable;
            // For example, count -1 with AvaibleDataCount 12 sends 12, written as "0C".
            if (count <= 0)
                count = table.AvaibleDataCount;
            if (count == 0)
                return;
            table.RequestedDataCount = count;

            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = CDecoderHelper.getChannelType(device);
            message.CommandCode = (byte)0x45;
            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;
            // The payload is the encoded start time followed by the count as two hex digits.
            message.MessageString = CDecoderHelper.createCommandHeader(0x45, 0) + start_time_string + count.ToString("X2");

            //Указываем максимально допустимое время, что бы ответ успевал прийти до того как сработает timeout
            message.AnswerTimeout = new TimeSpan(0, 1, 0);

            if (!add_to_queue)
            {
                if (CDecoderHelper.AdaptersOwner != null)
                {
                    CDecoderHelper.AdaptersOwner.sendMessageToDeviceControlTimeout(message);
                    string log_string = "";
                    IObject _device = device as IObject;
                    if (_device != null)
                        log_string = _device.getName() + ". ";
                    log_string = log_string + LocalizerBus.getL("SendGetMemoryData") + " (" + start_time.ToString() + ", Count:" + count.ToString() + ")";
                    CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.SEND_GET_DATA_FROM_MEMORY_COMMAND), controller, log_string);
                }
            }
            else
            {
                CZigBeeDecoderHelper.addMessageToQueue(uid, device, message);
            }


        }

        /// <summary>
        /// 3.20. Команда Octopus-5 GET_MEMORY_DATA - Получение записей данных из памяти устройства
        /// </summary>
        /// <param name="message"></param>
        public static IDataRecord getMemoryDataResponce(IHardwareMessage message, Func<IHardwareMessage, IDataRecord> parse_function)
        {
            // Handles one record reply. It marks the sender as the latest data source for
            // time-slot checks, parses the record with parse_function, and counts the reply in
            // ReceivedDataCount. A parsed record is logged and may trigger a follow-up count
            // request. Returns null for a null message or string, a sender that is not a
            // controller, a missing parser result, a missing table, or a record past end_time.
            if (message == null)
                return null;
            if (message.MessageString == null)
                return null;
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return null;

            // Runs before parsing, so even an unparsable reply refreshes the last data source used
            // by checkFreeTimeSlot.
            updateTimeslotParameters(message.SenderDeviceUID);

            //Получаем разобранную запись
            IDataRecord rec = null;
            if (parse_function != null)
                rec = parse_function(message);

            //Таблица запрашиваемых данных в памяти
            IMemoryDataReceivedTable table = controller.MemoryDataReceivedTable;
            if (table == null)
                return null;

            //Увеличиваем количество полученных записей данных
            table.ReceivedDataCount = table.ReceivedDataCount + 1;

            // When the count reaches AvaibleDataCount and the record is still before end_time, a
            // new count request is sent directly, starting one second after this record. For
            // example, with 5 available and end 18:00, a fifth record at 12:04:00 asks again from
            // 12:04:01 with the same end and block size. A record after end_time is counted and
            // logged but returned as null.
            if (rec != null)
            {
                rec.IsCheckUnique = true;
                DateTime data_time = rec.MeasureTime;
                string data_time_string = rec.MeasureTime.ToString();
                string data_value_string = (rec.Value == null) ? "" : rec.Value.ToString();
                string log_string = "";
                IObject _controller = controller as IObject;
                if (_controller != null)
                    log_string = _controller.getName() + ". ";
                log_string = log_string + LocalizerBus.getL("DataReceived") + " #" + table.ReceivedDataCount.ToString() + ": " + data_time_string + " " + data_value_string;
                CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.MEMORY_DATA_RECEIVED), controller, log_string);

                //Получили все записи, выходим
                if (table.ReceivedDataCount == table.AvaibleDataCount)
                {
                    //Проверяем, может мы еще не получили все данные
                    if (rec.MeasureTime < table.end_time)
                        sendGetMemoryDataCount(message.SenderDeviceUID, message.SenderDevice, rec.MeasureTime.AddSeconds(1), table.end_time, table.NeedDataCount, false);
                }
                //Проверим, если дата полученной записи выходит за границы запрашиваемого диапазона
                if (rec.MeasureTime > table.end_time)
                    rec = null;
            }

            // Callers get null both for failures and for out-of-range records.
            return rec;
        }

        #endregion

        #region UpdateSensorsData

        /// <summary>
        /// 3.26. Команда Octopus-5 UPDATE_SENSORS_DATA - Обновление данных датчиков
        /// </summary>
        public static void sendUpdateSensorsData(string uid, object device, string sensor_uid, bool add_to_queue)
        {
            // Command 0x49 asks for fresh sensor data. The payload is the sensor UID passed
            // through rotateBytes. On the direct path it also sends the log text to clients and
            // the status bar, and posts a DATA_REQUEST process message on the message bus.
            if (device == null)
                device = CHardwareHelper.getDeviceByUID(uid);
            // A blank sensor_uid is replaced by sixteen '0' characters so the field is never
            // empty.
            if (string.IsNullOrWhiteSpace(sensor_uid))
                sensor_uid = "0000000000000000";
            IObjectControllerBase controller = device as IObjectControllerBase;
            if (controller != null)
                controller.LastDataAcquisitionTime = CHardwareHelper.getHardwareTime();

            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = CDecoderHelper.getChannelType(device);
            message.CommandCode = (byte)0x49;
            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;
            message.MessageString = CDecoderHelper.createCommandHeader(message.CommandCode, 0) + AdaptersCommonFunctions.rotateBytes(sensor_uid);

            if (!add_to_queue)
            {
                if (CDecoderHelper.AdaptersOwner != null)
                {
                    CDecoderHelper.AdaptersOwner.sendMessageToDevice(message);
                    string log_string = "";
                    IObject _device = device as IObject;
                    if (_device != null)
                        log_string = _device.getName() + ". ";
                    log_string += "Отправлена команда обновления данных.";
                    CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.SEND_UPDATE_SENSORS_DATA), device, log_string);
                    
                    //Дополнительные действия при ручном обновлении данных
                    CHardwareHelper.sendMessageToClients(log_string, false, 0, "");
                    CHardwareHelper.showStatusMessage(log_string);
                    telrara.Buses.MessageBus.sendMessage((int)MsgCode.PROCESS_TEXT_INFO, (object)(int)ProcessTextInfoCode.DATA_REQUEST);
                }
            }
            else
            {
                CZigBeeDecoderHelper.addMessageToQueue(uid, device, message);
            }

        }

        #endregion

        #region 3.22. Команда Octopus-5 ERASE_MEMORY - Стирание памяти

        /// <summary>
        /// 3.22. Команда Octopus-5 ERASE_MEMORY - Стирание памяти
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="device"></param>
        public static void sendEraseMemory(string uid, object device, bool add_to_queue)
        {
            // Command 0x48 with no payload. The direct path logs SEND_ERASE_SD_CARD_COMMAND; the
            // queued path does not.
            if (device == null)
                device = CHardwareHelper.getDeviceByUID(uid);

            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = CDecoderHelper.getChannelType(device);
            message.CommandCode = (byte)0x48;
            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;
            message.MessageString = CDecoderHelper.createCommandHeader(0x48, 0);

            if (!add_to_queue)
            {
                if (CDecoderHelper.AdaptersOwner != null)
                {
                    CDecoderHelper.AdaptersOwner.sendMessageToDevice(message);
                    string log_string = "";
                    IObject _device = device as IObject;
                    if (_device != null)
                    log_string = _device.getName() + ". ";
                    log_string = log_string + LocalizerBus.getL("SendEraseCardCommand");
                    CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.SEND_ERASE_SD_CARD_COMMAND), device, log_string);
                }
            }
            else
            {
                CZigBeeDecoderHelper.addMessageToQueue(uid, device, message);
            }
        }

        /// <summary>
        /// 3.22. Ответ Octopus-5 ERASE_MEMORY - Стирание памяти
        /// </summary>
        /// <param name="message"></param>
        public static void sendEraseMemoryResponce(IHardwareMessage message)
        {
            // Only logs the erase reply with the message Flags. No controller state changes. Null
            // messages, null strings and senders that are not controllers are ignored.
            if (message == null)
                return;
            if (message.MessageString == null)
                return;
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;
            string log_string = "";
            IObject _controller = controller as IObject;
            if (_controller != null)
                log_string = _controller.getName();
            log_string = log_string + LocalizerBus.getL("MemoryCardCleared") + " " + message.Flags.ToString();
            CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.SD_CARD_ERASED), controller, log_string);
        }

        #endregion

        #region 3.21. Команда Octopus-5 UPDATE_CONTROLLER_STATE - Обновление состояния всех датчиков в памяти контроллера

        /// <summary>
        /// 3.21. Команда Octopus-5 UPDATE_CONTROLLER_STATE - Обновление состояния всех датчиков в памяти контроллера
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="device"></param>
        public static void sendUpdateControllerState(string uid, object device, bool add_to_queue)
        {
            // Command 0x4A with no payload. It is logged on neither path.
            if (device == null)
                device = CHardwareHelper.getDeviceByUID(uid);

            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = CDecoderHelper.getChannelType(device);
            message.CommandCode = (byte)0x4A;
            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;
            message.MessageString = CDecoderHelper.createCommandHeader(0x4A, 0);
            if (!add_to_queue)
            {
                if (CDecoderHelper.AdaptersOwner != null)
                    CDecoderHelper.AdaptersOwner.sendMessageToDevice(message);
            }
            else
            {
                CZigBeeDecoderHelper.addMessageToQueue(uid, device, message);
            }

        }

        #endregion

        #region 3.29. Команда Octopus-5 GET_EXTENDED_INFO - Чтение расширенной информации устройства

        /// <summary>
        /// 3.29. Команда Octopus-5 GET_EXTENDED_INFO - Чтение расширенной информации устройства
        /// </summary>
        /// <param name="controller_uid">Устройство с которым работает приложение</param>
        /// <param name="device_uid">Устройство, информацию об известных которому устройствах нужно получить</param>
        /// <param name="page_number">Номер страницы</param>
        public static void sendGetExtendedInfoCommand(string controller_uid, string device_uid, int page_number)
        {
            //?512 костыль. Неведомое взаимодействие между ЗигБи модемом и Октапусом
            Thread.Sleep(100);
            // After the 100 ms pause above, command 0x46 is built. Its payload is device_uid
            // passed through rotateBytes and the page number as two hex digits. It is always sent
            // directly with timeout control, never queued, and only when an adapter owner exists.
            object controller = CHardwareHelper.getDeviceByUID(controller_uid);
            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = CDecoderHelper.getChannelType(controller);
            message.DestinationAddress = "";
            message.CommandCode = 0x46;
            message.DestinationDeviceUID = controller_uid;

            message.MessageString = CDecoderHelper.createCommandHeader(message.CommandCode, 0) + AdaptersCommonFunctions.rotateBytes(device_uid) + page_number.ToString("X2");
            if (CDecoderHelper.AdaptersOwner != null)
            {
                CDecoderHelper.AdaptersOwner.sendMessageToDeviceControlTimeout(message);

                string controller_name = (controller == null) ? "" : (controller as IObject).getName();
                object device = CHardwareHelper.getDeviceByUID(device_uid);
                // A device not found by UID is named in the log by its UID.
                string device_name = (device == null) ? "UID: " + device_uid : (device as IObject).getName();
                string log_string = controller_name + ". Отправлена команда чтения расширенной информации устройства " + device_name + ". Страница: " + page_number.ToString();
                CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.SEND_GET_EXTENDED_INFO_COMMAND), controller, log_string);
            }
        }

        /// <summary>
        /// Reads fixed offsets from device_info. At 24–27 it reads group, type, code and a serial
        /// byte. At 28 and 30 it reads two shorts, modification and serial number. At 32 it reads
        /// the interface bitmask. Each call replaces ExtendedInfo with a new
        /// COCExtendedInformation, which stops checkDeviceInfo from asking for page 3 again.
        /// Nothing happens for a null controller, a non-active device or null device_info.
        /// </summary>
        public static void readControllerExtendedInfo(IObjectControllerBase controller, CPrepareCreateDeviceInfo device_info)
        {
            if (controller == null)
                return;
            IActiveDevice active_device = controller as IActiveDevice;
            if (active_device == null)
                return;
            if (device_info == null)
                return;

            // 32 - Страница информации. 32-63
            COCExtendedInformation ext_info = new COCExtendedInformation();
            controller.ExtendedInfo = ext_info;

            // pos marks the start of a block and last_pos advances by the size of each field read,
            // 1 for bytes and 2 for shorts.
            int pos = 24;
            int last_pos = 0;
            byte group_code = device_info.getDeviceInfoByte(pos + last_pos); last_pos++;
            byte type_code = device_info.getDeviceInfoByte(pos + last_pos); last_pos++;
            byte code = device_info.getDeviceInfoByte(pos + last_pos); last_pos++;
            byte serial = device_info.getDeviceInfoByte(pos + last_pos); last_pos++;
            

            // IsDeviceSerial receives the raw serial byte read at offset 27.
            active_device.IsDeviceSerial = serial;  

            ushort modif = device_info.getDeviceInfoShort(pos + last_pos); last_pos += 2;
            // The serial number from offset 30 only appears in the log.
            ushort sn = device_info.getDeviceInfoShort(pos + last_pos); last_pos += 2;

            active_device.DeviceModify = modif;

            pos = 32;
            last_pos = 0;
            byte interfaces = device_info.getDeviceInfoByte(pos + last_pos);

            controller.NetworkInterfaces = interfaces;

            StringBuilder sb = new StringBuilder();
            IObject _controller = controller as IObject;
            if (_controller != null)
                sb.Append(_controller.getName() + ". ");
            sb.Append(LocalizerBus.getL("ExtendedInfo") + ": ");
            sb.Append("Group: " + group_code.ToString() + "; ");
            sb.Append("Type: " + type_code.ToString() + "; ");
            sb.Append("Code: " + code.ToString() + "; ");
            sb.Append("Modification: " + modif.ToString() + "; ");
            sb.Append("SN: " + sn.ToString() + "; ");
            sb.Append("Interfaces: ");
            // Bits 0–3 are logged as CAN, ZIGBee, GSM and Wi-Fi. For example, 0x03 logs "CAN;
            // ZIGBee; ".
            if ((interfaces & 0x01) != 0)
                sb.Append("CAN; ");
            if ((interfaces & 0x02) != 0)
                sb.Append("ZIGBee; ");
            if ((interfaces & 0x04) != 0)
                sb.Append("GSM; ");
            if ((interfaces & 0x08) != 0)
                sb.Append("Wi-Fi; ");
            CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.EXTENDED_INFO_RECEIVED), controller, sb.ToString());
        }

        /// <summary>
        /// Decides whether a device may exchange data now. It returns true when time slots are off
        /// or the device is in SET_ZERO_PERIOD. In CHECK_CORRECT_OWN_TIMESLOTS it returns true and
        /// moves the device to waiting if it is in its slot; otherwise it sends sleep and returns
        /// false. In other stages it returns false and sends sleep if a different device delivered
        /// data less than TimeSlotTimeout seconds ago.
        /// </summary>
        private static bool checkFreeTimeSlot(IActiveDevice device)
        {
            // Missing settings are created with defaults before being read: TimeSlotsEnable true,
            // TimeSlotTimeout 10 and TimeSlotSleepInterval 10.
            if (!ConfigBus.isParameterExists("TimeSlotsEnable"))
                ConfigBus.setParameter("TimeSlotsEnable", true);
            if (!ConfigBus.getParameter<bool>("TimeSlotsEnable"))
                return true;

            if (!ConfigBus.isParameterExists("TimeSlotTimeout"))
                ConfigBus.setParameter("TimeSlotTimeout", 10);
            int timeslot_timeout = ConfigBus.getParameter<int>("TimeSlotTimeout");

            if (!ConfigBus.isParameterExists("TimeSlotSleepInterval"))
                ConfigBus.setParameter("TimeSlotSleepInterval", 10);
            int sleep_interval = ConfigBus.getParameter<int>("TimeSlotSleepInterval");
                           
            string device_uid = device.DataObjectUid;

            IObjectControllerBase device_cont = device as IObjectControllerBase;

            if (device_cont.SetTimeSlotStage == SetTimeSlotStage.SET_ZERO_PERIOD)
                return true;

            if (device_cont.SetTimeSlotStage == SetTimeSlotStage.CHECK_CORRECT_OWN_TIMESLOTS)
            {
                if (device_cont.IsWorksInCorrectTimeSlot())
                {
                    string log_string = "Device in correct time slot";
                    CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.INFORMATION), device, log_string);
                    // After entering the waiting stage, the router tree is checked so that the
                    // last device to arrive releases all of them.
                    device_cont.SetTimeSlotStage = SetTimeSlotStage.WAIT_OTHER_DEVICE_SET_TIMESLOT;
                    checkAllDevicesSetTimeSlot(device);
                    return true;
                }
                else
                {
                    sendSleepCommand(device_cont);
                    return false;
                }
            }

            //Получаем разницу между текущим временем и временем последнего принятого сообщения
            TimeSpan interval = DateTime.Now - _last_data_received;
            // For example, with a timeout of 10, device B arriving 4 s after data from A is put to
            // sleep, while A itself passes at any time. Once 10 s have passed, any device passes.
            if ((device_uid != _last_received_data_uid) && (interval.TotalSeconds < timeslot_timeout))
            {
                //сбрасываем устройство в сон
                sendSleepCommand(device_cont);
                return false;
            }
            // A device that is let through becomes the latest data source, restarting the window
            // for others.
            updateTimeslotParameters(device_uid);
            return true;
        }

        /// <summary>
        /// Records uid and the current local time as the latest data source. Called from
        /// checkFreeTimeSlot and for every record reply.
        /// </summary>
        public static void updateTimeslotParameters(string uid)
        {
            _last_data_received = DateTime.Now;
            _last_received_data_uid = uid;
        }
        #endregion

        #region Checks

        /// <summary>
        /// Queues the setup sequence for a device. It asks for the firmware version when none is
        /// known or on the first cycle, then sets the device time. Next it sets base time (tag 0),
        /// period (tag 1) and radio timeout (tag 2) as 4-byte values. Finally it sends a direct
        /// extended info request for page 3 when ExtendedInfo is missing. It runs only for active
        /// controllers with a queue.
        /// </summary>
        public static void checkDeviceInfo(object obj)
        {
            if (obj == null)
                return;

            IActiveDevice device = obj as IActiveDevice;
            if (device == null)
                return;

            IObjectControllerBase device_cont = obj as IObjectControllerBase;
            if (device_cont == null)
                return;

            CHardwareMessageQueue message_queue = device_cont.getMessageQueue();
            // Setup is added only when the queue is empty, except on the first cycle, when it is
            // added regardless.
            if (message_queue == null || (!message_queue.isEmpty() && !device_cont.IsFirstCycle))
                return;

            string device_uid = device.DataObjectUid;

            if (device.FirmwareVersionSetTime == DateTime.MinValue || device_cont.IsFirstCycle || String.IsNullOrWhiteSpace(device.FirmwareVersion))
            {
                CZigBeeDecoderHelper.getFirmwareVersion(device_uid, obj, true);
            }

            CZigBeeDecoderHelper.setDeviceTime(device_uid, obj, true);

            TimeSpan base_time;
            TimeSpan period;
            int zigbee_timeout;
            // Individual settings come from the controller. Global ones come from
            // getGlobalTimeTableSettings.
            if (!device_cont.UseGlobalPeriod)
            {
                period = device_cont.IndividualPeriod;
                base_time = device_cont.BaseTime;
                zigbee_timeout = device_cont.ZigBeeActivityTimeout;
            }
            else
            {
                getGlobalTimeTableSettings(device_cont, out base_time, out period, out zigbee_timeout);
            }

            // TotalSeconds is truncated to uint, for example 00:01:00 → 60. BitConverter.GetBytes
            // writes the value in platform byte order.
            uint i_base_time = (uint)base_time.TotalSeconds;
            CZigBeeDecoderHelper.setDeviceParameter(device_uid, obj, true, 0x00, BitConverter.GetBytes(i_base_time));

            uint i_period = (uint)period.TotalSeconds;
            CZigBeeDecoderHelper.setDeviceParameter(device_uid, obj, true, 0x01, BitConverter.GetBytes(i_period));

            CZigBeeDecoderHelper.setDeviceParameter(device_uid, obj, true, 0x02, BitConverter.GetBytes((uint)zigbee_timeout));

            if (device_cont.ExtendedInfo == null)
            {
                // The device is both the addressee and the subject of the request. This request is
                // sent at once, not queued.
                sendGetExtendedInfoCommand(device_uid, device_uid, 3);
            }
        }


        /// <summary>
        /// Sends period (tag 1) and radio timeout (tag 2) directly, taking individual or global
        /// settings. The controller must be non-null and an IActiveDevice, because DeviceUID is
        /// read through that cast.
        /// </summary>
        public static void getDeviceBaseTime(IObjectControllerBase controller)
        {
            TimeSpan base_time;
            TimeSpan period;
            int zigbee_timeout;
            if (!controller.UseGlobalPeriod)
            {
                period = controller.IndividualPeriod;
                base_time = controller.BaseTime;
                zigbee_timeout = controller.ZigBeeActivityTimeout;
            }
            else
            {
                getGlobalTimeTableSettings(controller, out base_time, out period, out zigbee_timeout);
            }

            uint i_period = (uint)period.TotalSeconds;
            CZigBeeDecoderHelper.setDeviceParameter((controller as IActiveDevice).DeviceUID, controller, false, 0x01, BitConverter.GetBytes(i_period));

            CZigBeeDecoderHelper.setDeviceParameter((controller as IActiveDevice).DeviceUID, controller, false, 0x02, BitConverter.GetBytes((uint)zigbee_timeout));
        }


        /// <summary>
        /// Sends the timetable directly. Base time (tag 0) goes only when checkDeviceBaseTime has
        /// set NeedUpdateBaseTime, and then uses CalculatedBaseTime. Period then goes from
        /// individual or global settings. The controller must be an IActiveDevice.
        /// </summary>
        public static void setDeviceTimeTable(IObjectControllerBase controller)
        {
            TimeSpan base_time;
            TimeSpan period;
            int zigbee_timeout;
            if (!controller.UseGlobalPeriod)
            {
                period = controller.IndividualPeriod;
                base_time = controller.BaseTime;
            }
            else
            {
                getGlobalTimeTableSettings(controller, out base_time, out period, out zigbee_timeout);
            }

            if (controller.NeedUpdateBaseTime)
            {
                // The flag is cleared before sending, so one detected mismatch leads to one
                // base-time write.
                controller.NeedUpdateBaseTime = false;
                uint i_base_time = (uint)controller.CalculatedBaseTime.TotalSeconds;
                CZigBeeDecoderHelper.setDeviceParameter((controller as IActiveDevice).DeviceUID, controller, false, 0x00, BitConverter.GetBytes(i_base_time));
            }

            uint i_period = (uint)period.TotalSeconds;
            CZigBeeDecoderHelper.setDeviceParameter((controller as IActiveDevice).DeviceUID, controller, false, 0x01, BitConverter.GetBytes(i_period));

            // The timeout sent is always the controller's own ZigBeeActivityTimeout, replacing any
            // global value read above.
            zigbee_timeout = controller.ZigBeeActivityTimeout;
            CZigBeeDecoderHelper.setDeviceParameter((controller as IActiveDevice).DeviceUID, controller, false, 0x02, BitConverter.GetBytes((uint)zigbee_timeout));

        }


        /// <summary>
        /// Compares the base time reported by the device (value, in seconds) with the configured
        /// one and sets NeedUpdateBaseTime on a mismatch. The flag is cleared first, so it reflects
        /// only this check. A null controller is ignored.
        /// </summary>
        public static void checkDeviceBaseTime(IObjectControllerBase controller, int value)
        {
            if (controller == null)
                return;
            controller.NeedUpdateBaseTime = false;

            TimeSpan base_time;
            TimeSpan period;
            if (!controller.UseGlobalPeriod)
            {
                base_time = controller.BaseTime;
                period = controller.IndividualPeriod;
            }
            else
            {
                int zigbee_timeout;
                getGlobalTimeTableSettings(controller, out base_time, out period, out zigbee_timeout);
            }
            int i_base_time = (int)base_time.TotalSeconds;

            // Controllers that are IObjectController with firmware 1.2 or later are compared by
            // exact seconds. Any difference schedules the configured base time itself.
            if ((controller as IObjectController != null) && CHardwareHelper.isFWVersionGreaterEqual(controller, 1, 2))
            {
                if (value != i_base_time)
                {
                    controller.NeedUpdateBaseTime = true;
                    controller.CalculatedBaseTime = base_time;
                }
                return;
            }

            int i_period = (int)period.TotalSeconds;
            // Other devices are compared by the next measurement time each base gives with the
            // configured period. On a mismatch, the time of day of the configured next measurement
            // becomes the base to write.
            DateTime next_measure_time = CHardwareHelper.getNextMeasureTime(i_base_time, i_period);
            DateTime next_measure_time_2 = CHardwareHelper.getNextMeasureTime(value, i_period);
            if (next_measure_time != next_measure_time_2)
            {
                controller.NeedUpdateBaseTime = true;
                controller.CalculatedBaseTime = next_measure_time.TimeOfDay;
            }
        }


        /// <summary>
        /// Sends sleep (or reset) once the received-data table reports all data received. A null
        /// controller is ignored.
        /// </summary>
        public static void checkAllDataReceived(IObjectControllerBase controller)
        {
            if (controller == null)
                return;

            if (!controller.DataReceivedTable.isAllDataReceived())
                return;
            sendSleepCommand(controller);
        }

        /// <summary>
        /// Both out values are always null on return. The only effect is setting the sensor's
        /// parent to the controller when both are given.
        /// </summary>
        public static void checkPort(IObjectControllerBase controller, ISensor sensor, out IObject portAdded, out IObject portDeleted)
        {
            portAdded = null;
            portDeleted = null;
            if (controller == null)
                return;
            if (sensor == null)
                return;


            sensor.setParent(controller);
        }

        #endregion

        #region Work time

        /// <summary>
        /// Command 0x4B writes base time, period and radio timeout, each as 8 hex digits passed
        /// through rotateBytes. For example, period 60 starts as "0000003C" and -1 as "FFFFFFFF".
        /// The channel is fixed to "ZIGBee" instead of coming from getChannelType. The direct path
        /// uses the UID overload of sendMessageToDevice.
        /// </summary>
        public static void sendSetWorkTimeTable(string uid, object device, int base_time, int period, int zigbee_activity_timeout, bool add_to_queue)
        {
            if (device == null)
                device = CHardwareHelper.getDeviceByUID(uid);

            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = "ZIGBee";
            message.CommandCode = (byte)0x4B;
            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;

            StringBuilder sb = new StringBuilder();
            sb.Append(CDecoderHelper.createCommandHeader(0x4B, 0));
            sb.Append(AdaptersCommonFunctions.rotateBytes(base_time.ToString("X8")));
            sb.Append(AdaptersCommonFunctions.rotateBytes(period.ToString("X8")));
            sb.Append(AdaptersCommonFunctions.rotateBytes(zigbee_activity_timeout.ToString("X8")));

            message.MessageString = sb.ToString();

            if (!add_to_queue)
            {
                if (CDecoderHelper.AdaptersOwner != null)
                    CDecoderHelper.AdaptersOwner.sendMessageToDevice(uid, message);
            }
            else
            {
                CZigBeeDecoderHelper.addMessageToQueue(uid, device, message);
            }

        }

        /// <summary>
        /// Parses a set-timetable reply of at least 24 chars as three 8-char fields at offsets 0, 8
        /// and 16, each through rotateBytes and hex parsing. The result is only logged.
        /// </summary>
        public static void setWorkTimeTableResponce(IHardwareMessage message)
        {
            if (message == null)
                return;
            string message_string = message.MessageString;
            if (message_string == null)
                return;
            if (message_string.Length < 24)
                return;

            int base_time;
            base_time = 0;
            // TryParse leaves 0 on failure, so a bad field logs as 0 rather than stopping.
            Int32.TryParse(AdaptersCommonFunctions.rotateBytes(message_string.Substring(0, 8)), NumberStyles.HexNumber, null, out base_time);
            TimeSpan base_timespan = AdaptersCommonFunctions.SecondsToTimeSpan(base_time);

            int period;
            period = 0;
            Int32.TryParse(AdaptersCommonFunctions.rotateBytes(message_string.Substring(8, 8)), NumberStyles.HexNumber, null, out period);

            int zigbee_activity_timeout;
            zigbee_activity_timeout = 0;
            Int32.TryParse(AdaptersCommonFunctions.rotateBytes(message_string.Substring(16, 8)), NumberStyles.HexNumber, null, out zigbee_activity_timeout);

            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;

            string log_string = "";
            IObject _controller = controller as IObject;
            if (_controller != null)
                log_string = _controller.getName();
            log_string = log_string + LocalizerBus.getL("WorkTimetableUpdated");
            log_string = log_string + " Time: " + base_timespan.ToString() + ", ";
            log_string = log_string + "Period: " + period.ToString() + ", ";
            log_string = log_string + "Timeout: " + zigbee_activity_timeout.ToString();

            CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.DEVICE_PERIOD_RECEIVED), controller, log_string);
        }

        /// <summary>
        /// Command 0x4C with no payload on the fixed "ZIGBee" channel. No log is written on either
        /// path.
        /// </summary>
        public static void sendGetWorkTimeTable(string uid, object device, bool add_to_queue)
        {
            if (device == null)
                device = CHardwareHelper.getDeviceByUID(uid);

            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = "ZIGBee";
            message.CommandCode = (byte)0x4C;
            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;

            message.MessageString = CDecoderHelper.createCommandHeader(0x4C, 0);

            if (!add_to_queue)
            {
                if (CDecoderHelper.AdaptersOwner != null)
                    CDecoderHelper.AdaptersOwner.sendMessageToDevice(uid, message);
            }
            else
            {
                CZigBeeDecoderHelper.addMessageToQueue(uid, device, message);
            }

        }

        /// <summary>
        /// Same 24-char layout and parsing as setWorkTimeTableResponce. Only the localization key
        /// of the log text differs, and the values are not stored.
        /// </summary>
        public static void getWorkTimeTableResponce(IHardwareMessage message)
        {
            if (message == null)
                return;
            string message_string = message.MessageString;
            if (message_string == null)
                return;
            if (message_string.Length < 24)
                return;

            int base_time;
            base_time = 0;
            Int32.TryParse(AdaptersCommonFunctions.rotateBytes(message_string.Substring(0, 8)), NumberStyles.HexNumber, null, out base_time);
            TimeSpan base_timespan = AdaptersCommonFunctions.SecondsToTimeSpan(base_time);

            int period;
            period = 0;
            Int32.TryParse(AdaptersCommonFunctions.rotateBytes(message_string.Substring(8, 8)), NumberStyles.HexNumber, null, out period);

            int zigbee_activity_timeout;
            zigbee_activity_timeout = 0;
            Int32.TryParse(AdaptersCommonFunctions.rotateBytes(message_string.Substring(16, 8)), NumberStyles.HexNumber, null, out zigbee_activity_timeout);

            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;


            string log_string = "";
            IObject _controller = controller as IObject;
            if (_controller != null)
                log_string = _controller.getName();
            log_string = log_string + LocalizerBus.getL("WorkTimetableReceived");
            log_string = log_string + " Time: " + base_timespan.ToString() + ", ";
            log_string = log_string + "Period: " + period.ToString() + ", ";
            log_string = log_string + "Timeout: " + zigbee_activity_timeout.ToString();

            CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.DEVICE_PERIOD_RECEIVED), controller, log_string);

        }

        /// <summary>
        /// Returns the same values for every device: base time zero, period one minute and timeout
        /// 30.
        /// </summary>
        public static void getGlobalTimeTableSettings(object device, out TimeSpan base_time, out TimeSpan period, out int zigbee_timeout)
        {
            base_time = TimeSpan.Zero;
            period = new TimeSpan(0, 1, 0);
            zigbee_timeout = 30;
        }


        #endregion

        #region General

        /// <summary>
        /// Returns -1 for a null message, when bit 0 of Flags is clear, or when the string is blank
        /// or shorter than 2 chars. Otherwise it returns the first two hex chars. Non-hex text
        /// gives 0. For example, Flags 0x01 with "04..." gives 4.
        /// </summary>
        public static int getErrorCode(IHardwareMessage message)
        {
            if (message == null)
                return -1;
            if ((message.Flags & 1) == 0)
                return -1;
            string message_string = message.MessageString;
            if (string.IsNullOrWhiteSpace(message_string) || message_string.Length < 2)
                return -1;
            int error_code;
            Int32.TryParse(message_string.Substring(0, 2), NumberStyles.HexNumber, null, out error_code);
            return error_code;
        }

        /// <summary>
        /// Codes 1–7 and 9 map to fixed texts. Any other code, including 0 and 8, gives an empty
        /// string.
        /// </summary>
        public static string getStandartErrorDescription(int error_code)
        {
            string ret = "";

            if (error_code == 0x01)
                ret = "Данные отсутствуют";
            else if (error_code == 0x02)
                ret = "Превышено время ожидания выполнения команды";
            else if (error_code == 0x03)
                ret = "Ошибка контрольной суммы";
            else if (error_code == 0x04)
                ret = "Выход параметров за допустимый диапазон";
            else if (error_code == 0x05)
                ret = "Ошибка в процессе работы с оборудованием";
            else if (error_code == 0x06)
                ret = "Ошибка доступа";
            else if (error_code == 0x07)
                ret = "Ошибка переполнения";
            else if (error_code == 0x09)
                ret = "Неизвестная ошибка";
            return ret;
        }

        /// <summary>
        /// Отправляет Ping-команду
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="device"></param>
        public static void sendPingCommand(string uid, object device)
        {
            // Command 0x03 with no payload, sent directly. Nothing is sent or logged without an
            // adapter owner.
            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = CDecoderHelper.getChannelType(device);
            message.CommandCode = (byte)0x03;
            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;
            message.MessageString = CDecoderHelper.createCommandHeader(message.CommandCode, 0);

            if (CDecoderHelper.AdaptersOwner != null)
            {
                CDecoderHelper.AdaptersOwner.sendMessageToDevice(message);
                string log_message_string = "";
                IObject _obj = device as IObject;
                if (_obj != null)
                    log_message_string = _obj.getName() + ": ";
                log_message_string = log_message_string + "Отправлен Ping";
                CHardwareEventSender.sendNewHardwareEvent((int)(MELRILIOHardwareEventCode.SEND_PING), device, log_message_string);
            }
        }

        public static void sendProcessProgressMessage(string text, int process_percent)
        {


        }


        public static void sendProcessProgressMessage(string text, int process_percent, Action<object> cancel_action, object cancel_argument)
        {


        }

        public static void sendProcessProgressMessage(string text, int process_percent, Action<object> cancel_action, object cancel_argument, int timeout)
        {
        }

        /// <summary>
        /// Only sets the cancel flag on the controller's memory table; no command is sent. Objects
        /// that are not controllers are ignored.
        /// </summary>
        public static void cancelMemoryReadOperation(object obj)
        {
            IObjectControllerBase controller = obj as IObjectControllerBase;
            if (controller == null)
                return;
            controller.MemoryDataReceivedTable.IsOperationCancelled = true;
        }

        /// <summary>
        /// Only sets the cancel flag on the controller's firmware table. Objects that are not
        /// controllers are ignored.
        /// </summary>
        public static void cancelUpdateFirmwareOperation(object obj)
        {
            IObjectControllerBase controller = obj as IObjectControllerBase;
            if (controller == null)
                return;
            controller.getFirmwareTable().IsOperationCancelled = true;
        }

        /// <summary>
        /// Создает объект описывающий источник данных
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public static IDeviceDataRecordSourceDescriptor createDeviceRecordSourceDescriptor(IObjectControllerBase controller)
        {
            // Always returns a descriptor marked reliable. With a null controller nothing else is
            // filled.
            IDeviceDataRecordSourceDescriptor ret = new CDeviceDataRecordSourceDescriptor();
            ret.IsReliable = true;

            if (controller != null)
            {
                IObject _controller = controller as IObject;
                if (_controller != null)
                {
                    // UID and name are set only when the controller is also an IObject. Protocol,
                    // serial number and session start are filled for any non-null controller, the
                    // serial only for an IActiveDevice.
                    ret.UID = controller.UID;
                    ret.DeviceName = _controller.getName();
                }
                ret.ProtocolName = "ZigBee";
                IActiveDevice ActiveController = controller as IActiveDevice;
                if (ActiveController != null)
                    ret.SerialNumber = ActiveController.SerialNumber;
                ret.SessionStartTime = CHardwareHelper.getHardwareTime();
            }

            return ret;
        }


        /// <summary>
        /// Restores all four static fields to their initial values. Afterward checkFreeTimeSlot
        /// sees no last data source and lets the next device through.
        /// </summary>
        public static void clearCacheValues()
        {
            _last_received_data_uid = "";
            _last_data_received = DateTime.MinValue;
            _monitoring_object = null;
            _project_settings = null;
        }

        #endregion
    }
}

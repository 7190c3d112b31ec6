/*
 * Decodes responses from field controllers, routes each one by its command code to a handler, and
 * drives a per-controller exchange cycle that is numbered by CycleStage. A handler updates device
 * state, raises hardware events, feeds data records to the collector and usually calls
 * nextCycleStage. That call marks the stage as started and checks the message queue with
 * onCommandQueueEmpty, which runs checkExchangeCycle to send the request for the new stage.
 * Extended-info pages are buffered in _pre_create_info under a 16-character device UID and then
 * turned into controller settings or a pair of sensor devices. Memory reads chain count requests,
 * data responses, a timeout table and parseMemoryDataTable, which can issue further count
 * requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

using bravobex;
using bravobex.Objects;
using telrara.Executors;
using telrara.Objects;
using telrara.Buses;

namespace bravobex.Adapters
{
    /// <summary>
    /// Each controller's cycle runs in three stage ranges, 0–16 (then 17 and up to 31, which lead
    /// to sleep), 32–35 and 48–50; only nextCycleStage and checkExchangeCycle move CycleStage,
    /// apart from one direct increment in changeDirectoryHandler.
    /// </summary>
    public class CIglaDecoder : CHardwareMessageDecoder
    {
        private COCDecoderHelper _decoder_helper;
        private List<string> _old_connection_id = new List<string>();
        /// <summary>
        /// Keyed by the byte-rotated 16-character device UID. readExtendedInfoPage writes the 8
        /// data bytes of a page at page*8, and parseExtededInfo reads the entry and then removes
        /// it, so an entry lasts only from the arrival of one page to the parsing of that same
        /// message.
        /// </summary>
        private Dictionary<string, CPrepareCreateDeviceInfo> _pre_create_info = new Dictionary<string, CPrepareCreateDeviceInfo>(); // информация о датчиках, передаваемая в расширенной информации
        /// <summary>
        /// Holds one pending record per device UID while a memory-data batch is incomplete; the
        /// record's callback is parseMemoryDataTable, which casts its argument to the controller
        /// and removes the record again before parsing.
        /// </summary>
        private CTimeoutTable _timeout_table = new CTimeoutTable();
        /// <summary>
        /// Command codes that Decode lets through without the sender timeslot check: by the
        /// dispatch below these are current data, update-sensors start, controller state and
        /// update-sensors completed.
        /// </summary>
        private int[] _non_checked_timeslot_commands = new int[] { 0x40, 0x49, 0x4A, 0x4C };

        /// <summary>
        /// Конструктор
        /// </summary>
        public CIglaDecoder()
            : base()
        {
            _decoder_helper = new COCDecoderHelper();
        }

        /// <summary>
        /// Returns true when the device may use the channel now and false when it must wait. Any
        /// missing prerequisite (not an IObject, no ISoftwareHost, timeslots switched off, no
        /// AdaptersOwner, not a controller) counts as permission. readyToExchangeHandler stops the
        /// exchange on false.
        /// </summary>
        public bool checkDeviceTimeslot(object obj)
        {
            IObject obj_bravobex = obj as IObject;
            if (obj_bravobex == null)
                return true;

            ISoftwareHost soft_host = obj_bravobex.getObject<ISoftwareHost>() as ISoftwareHost;
            if (soft_host == null)
                return true;

            if (!soft_host.UseDeviceTimeslots)
                return true;

            if (AdaptersOwner == null)
                return true;

            IObjectControllerBase controller = obj as IObjectControllerBase;
            if (controller == null)
                return true;

            string device_uid = (controller as IActiveDevice).DeviceUID;
            // A refused slot registers a waiting record whose callback is
            // onTimeslotTableRecordAction, so the exchange is resumed from that callback rather
            // than from here.
            if (!AdaptersOwner.checkDeviceTimeslot(device_uid))
            {
                AdaptersOwner.addDeviceTimeslotRecord(device_uid, onTimeslotTableRecordAction);
                // IsHolding marks the controller as parked; onTimeslotTableRecordAction and the
                // granted branch below both clear it again.
                controller.IsHolding = true;
                string msg = obj_bravobex.getName() + ". ";
                msg += "Устройство ожидает освобождения канала.";
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.DEVICE_WAIT_CHANNEL_FREE, controller, msg);
                return false;
            }
            else
            {
                // When the slot is granted, the table is updated first and any waiting record for
                // this UID is then dropped. onTimeslotTableRecordAction and Decode use the same
                // order.
                AdaptersOwner.updateDeviceTimeslotTable(device_uid);
                AdaptersOwner.removeDeviceTimeslotRecord(device_uid);
                controller.IsHolding = false;
            }

            return true;
        }

        /// <summary>
        /// Обновление таблицы тайм-слота для устройства
        /// </summary>
        /// <param name="obj">объект, владелец устройства</param>
        private void updateTimeslotTable(object obj)
        {
            if (!(obj is IObject))
                return;

            ISoftwareHost soft_host = null;
            if (soft_host == null)
                return;

            if (!soft_host.UseDeviceTimeslots)
                return;

            if (AdaptersOwner == null)
                return;

            IObjectControllerBase controller = obj as IObjectControllerBase;
            if (controller == null)
                return;

            string device_uid = (controller as IActiveDevice).DeviceUID;
            if (AdaptersOwner != null)
            {
                AdaptersOwner.updateDeviceTimeslotTable(device_uid);
                AdaptersOwner.removeDeviceTimeslotRecord(device_uid);
            }
            controller.IsHolding = false;
        }


        /// <summary>
        /// Returns false only for a null message and true for everything else, including codes that
        /// no handler matches, so the caller cannot tell whether a message was handled.
        /// </summary>
        public override bool Decode(IHardwareMessage message)
        {
            if (message == null)
                return false;

            int command_code = message.CommandCode;
            // The nested block below mirrors checkDeviceTimeslot, but keys on
            // message.SenderDeviceUID and reports a granted slot by falling through to dispatch;
            // on refusal it returns before any handler runs.
            if (!_non_checked_timeslot_commands.Contains(command_code))
            {
                IObject msg_device = message.SenderDevice as IObject;
                if (msg_device != null)
                {
                    ISoftwareHost soft_host = null;
                    if (soft_host != null)
                    {
                        if (soft_host.UseDeviceTimeslots)
                        {
                            if (AdaptersOwner != null)
                            {
                                string device_uid = message.SenderDeviceUID;
                                if (!AdaptersOwner.checkDeviceTimeslot(device_uid))
                                {
                                    AdaptersOwner.addDeviceTimeslotRecord(device_uid, onTimeslotTableRecordAction);
                                    IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
                                    if (controller != null)
                                        controller.IsHolding = true;
                                    string msg = msg_device.getName() + ". ";
                                    msg += "Ожидание возможности обмена.";
                                    CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.DEVICE_WAIT_CHANNEL_FREE, controller, msg);
                                    // Returning true here skips both the timeout-record removal
                                    // and the handler, so a refused response is consumed without
                                    // effect.
                                    return true;
                                }
                                else
                                {
                                    AdaptersOwner.updateDeviceTimeslotTable(device_uid);
                                    AdaptersOwner.removeDeviceTimeslotRecord(device_uid);
                                    IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
                                    if (controller != null)
                                        controller.IsHolding = false;
                                }
                            }
                        }
                    }
                }
            }

            // Ready-to-exchange (0x41) is left out because its handler runs its own timeslot check
            // through checkDeviceTimeslot and must not release the slot first.
            if (command_code != 0x41)
            {
                updateTimeslotTable(message.SenderDevice);
            }

            if (AdaptersOwner != null)
            {
                // The pending timeout for this sender and command is cleared before dispatch, so
                // every accepted response ends the wait for its request whichever handler follows.
                AdaptersOwner.removeTimeoutTableRecord(message.SenderDeviceUID, command_code);
            }

            // Exact-match dispatch: each code is compared in turn and the first match returns;
            // codes 4–8 are the generic device commands and 0x40–0x61 the controller-specific
            // ones.
            if (command_code == 4)
            {
                getFirmwareVersionHandler(message);
                return true;
            }
            if (command_code == 5)
            {
                setTimeHandler(message);
                return true;
            }
            if (command_code == 6)
            {
                setParameterHandler(message);
                return true;
            }
            if (command_code == 7)
            {
                getParameterHandler(message);
                return true;
            }
            if (command_code == 8)
            {
                getTimeHandler(message);
                return true;
            }
            if (command_code == 0x40)
            {
                getCurrentDataHandler(message);
                return true;
            }
            if (command_code == 0x41)
            {
                readyToExchangeHandler(message);
                return true;
            }
            if (command_code == 0x42)
            {
                sleepCommandHandler(message);
                return true;
            }
            if (message.CommandCode == 0x44)
            {
                getMemoryDataCountHandler(message);
                return true;
            }
            if (message.CommandCode == 0x45)
            {
                getMemoryDataHandler(message);
                return true;
            }
            if (message.CommandCode == 0x46)
            {
                getExtendedInfoHandler(message);
                return true;
            }
            if (message.CommandCode == 0x47)
            {
                setExtendedInfoHandler(message);
                return true;
            }
            if (message.CommandCode == 0x48)
            {
                getLastControllerStateHandler(message);
                return true;
            }
            if (message.CommandCode == 0x49)
            {
                updateSensorsDataHandler(message);
                return true;
            }
            if (message.CommandCode == 0x4A)
            {
                getControllerStateHandler(message);
                return true;
            }
            if (message.CommandCode == 0x4B)
            {
                eraseMemoryCompletedHandler(message);
                return true;
            }
            if (message.CommandCode == 0x4C)
            {
                updateSensorsDataCompletedHandler(message);
                return true;
            }
            if (message.CommandCode == 0x4D)
            {
                getTopologyHandler(message);
                return true;
            }
            if (message.CommandCode == 0x4E)
            {
                resetDeviceFlagsHandler(message);
                return true;
            }
            if (message.CommandCode == 0x50)
            {
                sendFirmwareDataCommandHandler(message);
                return true;
            }
            if (message.CommandCode == 0x51)
            {
                moveDataBlockResponceHandler(message);
                return true;
            }
            if (message.CommandCode == 0x52)
            {
                startProgrammingResponceHandle(message);
                return true;
            }
            if (message.CommandCode == 0x53)
            {
                eraseFirmwareMemoryHandler(message);
                return true;
            }
            if (message.CommandCode == 0x60)
            {
                changeDirectoryHandler(message);
                return true;
            }
            if (message.CommandCode == 0x61)
            {
                getDirectoryFilesHandler(message);
                return true;
            }

            return true;
        }

        /// <summary>
        /// Отказ в получении доступа по таймслоту
        /// </summary>
        /// <param name="obj">CDeviceTimeslotTableRecord</param>
        public void onTimeslotTableRecordAction(object obj)
        {
            // Runs as the callback registered in checkDeviceTimeslot or Decode when the owner
            // signals that a waiting device may proceed; anything but a CDeviceTimeslotTableRecord
            // is ignored.
            CDeviceTimeslotTableRecord record = obj as CDeviceTimeslotTableRecord;
            if (record == null)
                return;

            string device_uid = record.UID;
            if (AdaptersOwner != null)
            {
                AdaptersOwner.updateDeviceTimeslotTable(device_uid);
                AdaptersOwner.removeDeviceTimeslotRecord(device_uid);
            }
            // The controller is found by UID through CHardwareHelper, because the record carries
            // only the UID and not the object.
            IObjectControllerBase controller = CHardwareHelper.getDeviceByUID(device_uid) as IObjectControllerBase;
            if (controller != null)
            {
                controller.IsHolding = false;
                string msg = "";
                IObject obj_obj = controller as IObject;
                if (obj_obj != null)
                {
                    msg = obj_obj.getName() + ". ";
                }
                msg += "Разрешен обмен по каналу связи.";
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.DEVICE_WAIT_CHANNEL_FREE_FINISHED, controller, msg);
                // Resumes the exchange exactly as a granted 0x41 response would, through the same
                // static entry point.
                CIglaDecoder.readyToExchange(controller);
            }
        }

        /// <summary>
        /// Marks the device as awake and on air, then either puts a disabled device back to sleep
        /// or opens the command queue. Static so that both the decoder instance and the timeslot
        /// callback can call it.
        /// </summary>
        public static void readyToExchange(IObjectControllerBase controller)
        {
            if (controller == null)
                return;

            IActiveDevice device = controller as IActiveDevice;
            if (device == null)
                return;

            #region Установка расширенного состояния

            // One hardware timestamp feeds both the LastOnAirTime state parameter and the extended
            // state, so the two agree.
            DateTime t = CHardwareHelper.getHardwareTime();
            device.StateParameters.setParameterValue("LastOnAirTime", t);
            CStateParameter p = device.StateParameters.getParameter("IsDeviceSleep");
            if (p != null)
            {
                p.Value = false;
                p.IsRelevant = true;
            }
            IOCExtendedState device_extended_state = device.getExtendedState() as IOCExtendedState;
            if (device_extended_state != null)
            {
                device_extended_state.LastOnAirTime = t;
                device_extended_state.IsDeviceOnAir = true;
                // Resetting PingAttempt to 0 restarts the ping count, since the device has just
                // answered.
                device_extended_state.PingAttempt = 0;
            }

            #endregion

            // A disabled device still gets its on-air state recorded above, but is told to sleep
            // instead of being served.
            if (!device.IsEnabled)
            {
                COCDecoderHelper.sendSleepCommand(device as IObjectControllerBase);
            }
            else
            {
                COCDecoderHelper.setReadyToDataExchange(controller);
                // checkMessageQueue receives onCommandQueueEmpty, which is how the stage-driven
                // requests of checkExchangeCycle get issued once the queue drains.
                COCDecoderHelper.checkMessageQueue(null, controller, onCommandQueueEmpty);
            }
        }

        /// <summary>
        /// Firmware-version response: it only matters as the reply to stage 0, so it advances the
        /// cycle from 0 to 1 and is ignored at any other stage.
        /// </summary>
        private void getFirmwareVersionHandler(IHardwareMessage message)
        {
            if (!(message.SenderDevice is IActiveDevice))
                return;
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;

            if (controller.CycleStage == 0)
            {
                nextCycleStage(controller);
            }
        }

        /// <summary>
        /// Set-time response: advances only when the controller is at stage 2, moving it to 3.
        /// </summary>
        private void setTimeHandler(IHardwareMessage message)
        {
            if (!(message.SenderDevice is IActiveDevice))
                return;
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;

            if (controller.CycleStage == 2)
            {
                nextCycleStage(controller);
            }
        }

        /// <summary>
        /// Set-parameter response. The first two hex characters hold the parameter code and bit 0
        /// of Flags marks an error. After either outcome the cycle may advance, so a failed write
        /// does not stall the stages that wait on it.
        /// </summary>
        private void setParameterHandler(IHardwareMessage message)
        {
            if (!(message.SenderDevice is IActiveDevice))
                return;
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;

            string msg_str = message.MessageString;
            if (string.IsNullOrEmpty(msg_str))
                return;

            int parameter_code = -1;
            // A string of one character leaves parameter_code at -1, which the next check rejects;
            // for example "06..." gives code 6, and "0x" fails TryParse and returns at once.
            if (msg_str.Length >= 2)
            {
                if (!int.TryParse(msg_str.Substring(0, 2), System.Globalization.NumberStyles.HexNumber, null, out parameter_code))
                {
                    return;
                }
            }
            if (parameter_code == -1)
                return;

            // checking errors
            if ((message.Flags & 1) != 0)
            {
                // Error replies carry the error code in hex characters 2–3, for example "0203" is
                // parameter 2 with error 3; a code of 0 or an unparsable one adds no code text,
                // only the parameter error message.
                int error_code = 0;
                string standart_error_description = "";
                if (msg_str.Length >= 4)
                {
                    if (int.TryParse(msg_str.Substring(2, 2), System.Globalization.NumberStyles.HexNumber, null, out error_code))
                    {
                        standart_error_description = COCDecoderHelper.getStandartErrorDescription(error_code);
                    }
                }
                string s = "";
                IObject obj = controller as IObject;
                if (obj != null)
                    s = obj.getName() + ". ";
                s += "Ошибка установки параметра ";
                if (error_code > 0)
                    s += "Код ошибки: " + error_code.ToString();
                if (!string.IsNullOrWhiteSpace(standart_error_description))
                    s += " " + standart_error_description;
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.SET_PARAMETER_VALUE_ERROR, controller, s);
            }
            else
            {
                // On success the two code characters are removed so that the helper receives only
                // the value part.
                msg_str = msg_str.Remove(0, 2);
                CIglaDecoderHelper.parseDeviceParameterValue(message.SenderDevice, (byte)parameter_code, msg_str);
            }

            // check cyclestage!
            if ((controller.CycleStage == 4 && parameter_code == 2) ||
                (controller.CycleStage == 6 && parameter_code == 11))
            {
                // At stage 4 only the reply for parameter 2 moves the cycle on, and at stage 6
                // only the reply for parameter 11; replies for other parameters leave the stage
                // unchanged.
                nextCycleStage(controller);
            }
            else if (controller.CycleStage == 5)
            {
                // At stage 5 the chain is get 6 (name), get 7 (description), then optionally set 6
                // and set 7. A set-6 reply starts the description write, and the set-7 reply lands
                // in the final else and advances.
                if (parameter_code == 6)
                {
                    if (!string.IsNullOrWhiteSpace(((IActiveDevice)controller).Description))
                    {
                        string s = ((IActiveDevice)controller).Description;
                        // Truncated to 24 characters so that, in a 25-byte buffer, at least the
                        // last byte stays zero; a 30-character description sends its first 24
                        // characters.
                        if (s.Length > 24)
                            s = s.Substring(0, 24);
                        // Code page 1251 is a single-byte encoding, so 24 characters give at most
                        // 24 bytes and CopyTo fits within arr.
                        System.Text.Encoding win1251 = System.Text.Encoding.GetEncoding(1251);
                        if (win1251 == null)
                            win1251 = System.Text.Encoding.ASCII;
                        byte[] arr = new byte[25];
                        win1251.GetBytes(s).CopyTo(arr, 0);
                        // Writes parameter 7 with the local description and does not advance; the
                        // reply to this write comes back here with code 7 and takes the else
                        // branch that advances.
                        CZigBeeDecoderHelper.setDeviceParameter(message.SenderDeviceUID, message.SenderDevice, false,
                            7,
                            arr);
                    }
                    else
                    {
                        nextCycleStage(controller);
                    }
                }
                else
                {
                    nextCycleStage(controller);
                }
            }
        }

        /// <summary>
        /// Get-parameter response; parsing and error reporting match setParameterHandler, and
        /// param_value stays null on error, so the stage logic below sees no value.
        /// </summary>
        private void getParameterHandler(IHardwareMessage message)
        {
            // get IActiveDevice
            if (!(message.SenderDevice is IActiveDevice))
                return;
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;

            string msg_str = message.MessageString;
            if (string.IsNullOrEmpty(msg_str))
                return;

            // get parameter code
            int parameter_code = -1;
            if (msg_str.Length >= 2)
            {
                if (!int.TryParse(msg_str.Substring(0, 2), System.Globalization.NumberStyles.HexNumber, null, out parameter_code))
                {
                    return;
                }
            }
            if (parameter_code == -1)
                return;

            // parsing response
            object param_value = null;

            // checking errors
            if ((message.Flags & 1) != 0)
            {
                int error_code = 0;
                string standart_error_description = "";
                if (msg_str.Length >= 4)
                {
                    if (int.TryParse(msg_str.Substring(2, 2), System.Globalization.NumberStyles.HexNumber, null, out error_code))
                    {
                        standart_error_description = COCDecoderHelper.getStandartErrorDescription(error_code);
                    }
                }
                string s = "";
                IObject obj = controller as IObject;
                if (obj != null)
                    s = obj.getName() + ". ";
                s += "Ошибка чтения параметра ";
                if (error_code > 0)
                    s += "Код ошибки: " + error_code.ToString();
                if (!string.IsNullOrWhiteSpace(standart_error_description))
                    s += " " + standart_error_description;
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.SET_PARAMETER_VALUE_ERROR, controller, s);
            }
            else
            {
                msg_str = msg_str.Remove(0, 2);
                param_value = CIglaDecoderHelper.parseDeviceParameterValue(message.SenderDevice, (byte)parameter_code, msg_str);
            }

            // check cyclestage!
            if (controller.CycleStage == 3)
            {
                // Parameter 0 is the device base time; it is checked only when the helper returned
                // an Int32, and the cycle advances from 3 whether or not the check ran.
                if(parameter_code == 0 && param_value is Int32)
                {
                    int base_time = 0;
                    try
                    {
                        base_time = (Int32)param_value;
                    }
                    catch (Exception)
                    {
                    }
                    COCDecoderHelper.checkDeviceBaseTime(controller, base_time);
                }

                nextCycleStage(controller);
            }
            else if (controller.CycleStage == 5)
            {
                if (parameter_code == 6)
                {
                    // Stays empty when the value was not a string, and the empty name is still
                    // stored in ControllerReceivedName below.
                    string device_name_from_controller = ""; // recived device name
                    if (param_value is string)
                    {
                        device_name_from_controller = param_value as string;
                        string s = "";
                        IObject obj = controller as IObject;
                        if (obj != null)
                            s = obj.getName() + ". ";
                        s += "Получено имя устройства: " + device_name_from_controller;
                        CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.DEVICE_NAME_RECEIVED, 
                            controller, s);
                    }
                    controller.ControllerReceivedName = device_name_from_controller;

                    // The local object is renamed only when the device sent a non-blank name and
                    // the controller is set to accept it.
                    if (!string.IsNullOrWhiteSpace(device_name_from_controller) && controller.AcceptDeviceName)
                    {
                        IObject obj = controller as IObject;
                        if (obj != null)
                        {
                            obj.setName(device_name_from_controller);
                            string s = "";
                            IObject obj_dev = controller as IObject;
                            if (obj_dev != null)
                                s = obj_dev.getName() + ". ";
                            s += "Имя устройства изменено";
                            CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.DEVICE_NAME_CHANGED,
                                controller, s);
                        }
                    }

                    // AcceptDeviceName is a one-shot permission: it is cleared after the first
                    // name reply even when nothing was renamed.
                    if (controller.AcceptDeviceName)
                    {
                        controller.AcceptDeviceName = false;
                    }

                    // Moves from parameter 6 to 7, so the description is requested next and the
                    // stage stays at 5 until that reply arrives.
                    parameter_code++;
                    CZigBeeDecoderHelper.getDeviceParameter(message.SenderDeviceUID, message.SenderDevice, false,
                    (byte)parameter_code); // 07 - device description
                }
                else if (parameter_code == 7)
                {
                    string device_desription_from_controller = ""; // recived device descriptor
                    if (param_value is string)
                    {
                        device_desription_from_controller = param_value as string;
                    }
                    string s = "";
                    IObject obj = controller as IObject;
                    if (obj != null)
                        s = obj.getName() + ". ";
                    s += "Получено описание устройства: " + device_desription_from_controller;
                    CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.DEVICE_DESCRIPTION_RECEIVED,
                        controller, s);
                    
                    // The description from the device is stored before deciding whether to
                    // overwrite it with local text.
                    controller.ControllerReceivedDescription = device_desription_from_controller;

                    // When local text must be sent, the object's current name (possibly just
                    // renamed above) is written as parameter 6 and the method returns without
                    // advancing; setParameterHandler then writes the description and advances.
                    if ( controller.IsNeedSendSetTextInfo() )
                    {
                        if (obj != null)
                        {
                            string name = obj.getName();
                            if (!string.IsNullOrWhiteSpace(name))
                            {
                                // Same 24-character limit and 25-byte buffer as the description
                                // write; arr[24] = 0 sets explicitly the terminating byte that the
                                // new array already holds.
                                if (name.Length > 24)
                                    name = name.Substring(0, 24);
                                byte[] arr = new byte[25];
                                System.Text.Encoding win1251 = System.Text.Encoding.GetEncoding(1251);
                                if (win1251 == null)
                                    win1251 = System.Text.Encoding.ASCII;
                                win1251.GetBytes(name).CopyTo(arr, 0);
                                arr[24] = 0;
                                CZigBeeDecoderHelper.setDeviceParameter(message.SenderDeviceUID, message.SenderDevice, false,
                                    6,
                                    arr);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Without a pending text write, the device's description fills the local
                        // one only when the local one is empty, so a description set by the user
                        // is kept.
                        if (string.IsNullOrEmpty(((IActiveDevice)controller).Description))
                        {
                            ((IActiveDevice)controller).Description = device_desription_from_controller;
                        }
                    }
                    // Also reached when a text write was wanted but the object has no usable name,
                    // so the cycle does not stall on stage 5.
                    nextCycleStage(controller);
                }
                else
                {
                    nextCycleStage(controller);
                }
            }
        }

        /// <summary>
        /// Get-time response at stage 1. A clock within 5 seconds of the host skips the set-time
        /// stage: a difference of 3.2 s moves 1→3, and 7 s moves 1→2.
        /// </summary>
        private void getTimeHandler(IHardwareMessage message)
        {
            IActiveDevice device = message.SenderDevice as IActiveDevice;
            if (device == null)
                return;
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;

            if (controller.CycleStage == 1)
            {
                if (Math.Abs(device.HardwareTimeDifference.TotalSeconds) < 5)
                {
                    nextCycleStage(controller, 2);
                    return;
                }
                nextCycleStage(controller);
            }
        }

        /// <summary>
        /// Current-data response. It needs at least 48 characters, because the sensor UID is read
        /// from characters 10–25 and the data helper parses the whole string.
        /// </summary>
        private void getCurrentDataHandler(IHardwareMessage message)
        {
            string message_str = message.MessageString;
            if (message_str == null)
                return;
            if (message_str.Length < 48)
                return;

            IActiveDevice device = message.SenderDevice as IActiveDevice;
            if (device == null)
                return;
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;

            // On an error the stage-16 wait is ended at once, since no data flag will arrive for
            // this request.
            if ((message.Flags & 1) != 0)
            {
                int error_code = COCDecoderHelper.getErrorCode(message);
                string error_description = "";
                if (error_code > 0)
                    error_description = COCDecoderHelper.getStandartErrorDescription(error_code);
                string s = String.Format("Ошибка получения данных (код операции 0x40). Код ошибки: {0}. {1}",
                    error_code, error_description);
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.GET_SENSOR_DATA_ERROR,
                    device, s);
                if(controller.CycleStage == 16)
                {
                    nextCycleStage(controller);
                }
                return;
            }

            // The 16 characters at offset 10 are the sensor's base UID, and getIglaData appends
            // "_F" to the same value to find the sensor.
            string uid = message_str.Substring(10, 16);
            uid = AdaptersCommonFunctions.rotateBytes(uid);
            if (uid == "000000000000")
            {
                string err = "Ошибка получение данных с датчика. Неверный идентификатор.";
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.GET_SENSOR_DATA_ERROR, device, err);
                if (controller.CycleStage == 16)
                {
                    nextCycleStage(controller);
                    return;
                }
            }
            // The data is stored before the received flag is set, so the isAllDataReceived check
            // below sees this record counted.
            getIglaData(message);

            IDataReceivedTable data_view_table = controller.DataReceivedTable;
            if (data_view_table != null)
            {
                data_view_table.setReceivedFlag(uid);
                // At stage 16 the cycle advances only after every expected sensor has reported;
                // NeedReceivedDataCount is set by updateSensorsDataCompletedHandler.
                if (controller.CycleStage == 16 && data_view_table.isAllDataReceived())
                {
                    nextCycleStage(controller);
                }
            }
        }

        /// <summary>
        /// Ready-to-exchange message: a refused timeslot parks the controller, and
        /// onTimeslotTableRecordAction later calls readyToExchange instead.
        /// </summary>
        private void readyToExchangeHandler(IHardwareMessage message)
        {
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;

            if (!checkDeviceTimeslot(controller))
                return;

            readyToExchange(controller);
        }

        /// <summary>
        /// Sleep acknowledgement: an error reports the failure and leaves the on-air state as it
        /// is; success records the sleep time and clears IsDeviceOnAir.
        /// </summary>
        private void sleepCommandHandler(IHardwareMessage message)
        {
            IActiveDevice device = message.SenderDevice as IActiveDevice;
            if (device == null)
                return;
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;

            string s = "";
            IObject obj = device as IObject;
            if (obj != null)
            {
                s = obj.getName() + ": ";
            }

            if ((message.Flags & 1) != 0)
            {
                int error_code = COCDecoderHelper.getErrorCode(message);
                string error_description = "";
                if (error_code > 0)
                    error_description = COCDecoderHelper.getStandartErrorDescription(error_code);
                s += String.Format("Ошибка перехода в сон. Код ошибки: {0}. {1}",
                    error_code, error_description);
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.EXCHANGE_FINISH_ERROR, device, s);
                return;
            }

            // set Device is in sleep
            IOCExtendedState device_extended_state = device.getExtendedState() as IOCExtendedState;
            // The IsDeviceSleep parameter is set only when the extended state exists, while
            // readyToExchange clears it without that condition.
            if (device_extended_state != null)
            {
                device_extended_state.LastSleepTime = CHardwareHelper.getHardwareTime();
                device_extended_state.IsDeviceOnAir = false;
                CStateParameter p = device.StateParameters.getParameter("IsDeviceSleep");
                if (p != null)
                {
                    p.Value = true;
                    p.IsRelevant = true;
                }
            }

            s += "Получено подтверждение завершения обмена.";
            CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.EXCHANGE_FINISHED, device, s);
        }

        /// <summary>
        /// Memory-count response, which begins a memory read. At stages 12 and 32 every outcome
        /// either sends the data request or advances the cycle, so the cycle cannot stall here.
        /// </summary>
        private void getMemoryDataCountHandler(IHardwareMessage message)
        {
            IActiveDevice device = message.SenderDevice as IActiveDevice;
            if (device == null)
                return;
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;

            if ((message.Flags & 1) != 0)
            {
                int error_code = COCDecoderHelper.getErrorCode(message);
                string error_description = "";
                if (error_code > 0)
                    error_description = COCDecoderHelper.getStandartErrorDescription(error_code);
                String s = String.Format("Ошибка запроса количества данных в памяти. Код ошибки: {0}. {1}",
                    error_code, error_description);
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.GET_MEMORY_DATA_COUNT_ERROR, device, s);
                // ASYNC_OPERATION_FINISHED tagged 4097 closes a memory-read operation; the other
                // memory paths and parseMemoryDataTable send the same tag.
                MessageBus.sendMessage(
                    (int)telrara.Info.MessageCode.ASYNC_OPERATION_FINISHED,
                    4097);
                if (controller.CycleStage == 12 ||
                    controller.CycleStage == 32)
                {
                    nextCycleStage(controller);
                }
                return;
            }

            // The helper stores the reported count in MemoryDataReceivedTable.AvaibleDataCount,
            // which all the branches below read.
            CIglaDecoderHelper.getMemoryDataCountResponce(message);
            IMemoryDataReceivedTable memory_data_view_table = controller.MemoryDataReceivedTable;
            if (memory_data_view_table == null)
                return;
            int avaible_data_count = memory_data_view_table.AvaibleDataCount;
            if (controller.CycleStage == 12 ||
                controller.CycleStage == 32)
            {
                // A cancellation is honoured only between requests; it still advances the cycle so
                // that the remaining stages run.
                if (memory_data_view_table.IsOperationCancelled)
                {
                    string err = "Операция отменена пользователем";
                    CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.OPERATION_CANCELLED_BY_USER, device, err);
                    CHardwareHelper.showStatusMessage(err);
                    MessageBus.sendMessage(
                        (int)telrara.Info.MessageCode.ASYNC_OPERATION_FINISHED,
                        4097);
                    nextCycleStage(controller);
                    return;
                }
                else if (avaible_data_count > 0)
                {
                    // Enabled lets getMemoryDataHandler accept the responses that follow;
                    // parseMemoryDataTable clears it again.
                    memory_data_view_table.Enabled = true;
                    CIglaDecoderHelper.sendGetMemoryData(device.DeviceUID, controller,
                        memory_data_view_table.start_time, memory_data_view_table.end_time,
                        avaible_data_count, false);
                    return;
                }
                else
                {
                    MessageBus.sendMessage(
                        (int)telrara.Info.MessageCode.ASYNC_OPERATION_FINISHED,
                        4097);
                    nextCycleStage(controller);
                    return;
                }
            }
            else
            {
                // Outside the cycle the queue is checked first, and the read then continues or
                // finishes without touching CycleStage.
                COCDecoderHelper.checkMessageQueue(message, controller, onCommandQueueEmpty);
                if (memory_data_view_table.IsOperationCancelled)
                {
                    string err = "Операция отменена пользователем";
                    CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.OPERATION_CANCELLED_BY_USER, device, err);
                    CHardwareHelper.showStatusMessage(err);
                    MessageBus.sendMessage(
                        (int)telrara.Info.MessageCode.ASYNC_OPERATION_FINISHED,
                        4097);
                    return;
                }
                else if (avaible_data_count > 0)
                {
                    memory_data_view_table.Enabled = true;
                    CIglaDecoderHelper.sendGetMemoryData(device.DeviceUID, controller,
                        memory_data_view_table.start_time, memory_data_view_table.end_time,
                        avaible_data_count, false);
                    return;
                }
                else
                {
                    MessageBus.sendMessage(
                        (int)telrara.Info.MessageCode.ASYNC_OPERATION_FINISHED,
                        4097);
                }
            }
        }

        /// <summary>
        /// Memory-data response: each one adds a record to the table through the helper, and
        /// parsing waits until the table holds AvaibleDataCount records or the timeout fires.
        /// </summary>
        private void getMemoryDataHandler(IHardwareMessage message)
        {
            IActiveDevice device = message.SenderDevice as IActiveDevice;
            if (device == null)
                return;
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;

            if ((message.Flags & 1) != 0)
            {
                int error_code = COCDecoderHelper.getErrorCode(message);
                string error_description = "";
                if (error_code > 0)
                    error_description = COCDecoderHelper.getStandartErrorDescription(error_code);
                string s = String.Format("Ошибка получения данных из памяти. Код ошибки: {0}. {1}",
                    error_code, error_description);
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.GET_MEMORY_DATA_ERROR, device, s);
                if (controller.CycleStage == 12 ||
                    controller.CycleStage == 32)
                {
                    nextCycleStage(controller);
                }
                MessageBus.sendMessage(
                        (int)telrara.Info.MessageCode.ASYNC_OPERATION_FINISHED,
                        4097);
                return;
            }
            IMemoryDataReceivedTable memory_data_view_table = controller.MemoryDataReceivedTable;
            if (memory_data_view_table == null)
                return;
            if (!memory_data_view_table.Enabled)
                return;   // attempt to read the data when error has occured or data receiving was disabled by user

            CIglaDecoderHelper.getMemoryDataResponce(message);
            int avaible_data_count = memory_data_view_table.AvaibleDataCount;
            int data_received_count = memory_data_view_table.ReceivedDataCount;

            // While records are missing, a timeout record for the device is added on every
            // response; when it fires, parseMemoryDataTable works with the partial table and asks
            // again from the last received time.
            if (memory_data_view_table.getRecordsCount() < avaible_data_count)
            {
                // start timeout
                ITimeoutTableRecord record = new CTimeoutTableRecord();
                record.UID = device.DeviceUID;
                record.setOnTimeout(parseMemoryDataTable);
                _timeout_table.addRecord(record);
            }
            else
            {
                // A complete batch cancels the pending timeout and is parsed at once.
                _timeout_table.removeRecord(device.DeviceUID);
                parseMemoryDataTable(controller);
            }
        }

        /// <summary>
        /// Extended-info response. The 34 characters are a 16-character UID, a 2-character page
        /// number and 16 characters of data for 8 bytes.
        /// </summary>
        private void getExtendedInfoHandler(IHardwareMessage message)
        {
            if (message == null)
                return;
            string msg_str = message.MessageString;
            if (msg_str == null)
                return;
            if (msg_str.Length < 34)
                return;

            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;
            IObject obj_controller = controller as IObject;
            if (obj_controller == null)
                return;

            // The UID is of the device the info describes, which may be the controller itself or
            // one of its sensors.
            string device_requested_uid = msg_str.Substring(0, 16);
            device_requested_uid = AdaptersCommonFunctions.rotateBytes(device_requested_uid);
            IObject device_requested = CHardwareHelper.getDeviceByUID(device_requested_uid);

            int page_number = readExtendedInfoPage(message);
            string s = obj_controller.getName() + ". Получена расширенная информация устройства " + (device_requested == null ? "UID: " + device_requested_uid : device_requested.getName());
            s += " Страница: " + page_number.ToString();
            CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.EXTENDED_INFO_RECEIVED, controller,
                s);

            bool new_device_was_created = false;
            // Turns the buffered page into the controller's settings or into its "_T" and "_F"
            // sensors; the list holds the controller itself, or the created sensors, which may be
            // null.
            List<object> created_devices = parseExtededInfo(device_requested_uid, device_requested as IActiveDevice, ref new_device_was_created);
            foreach (object device_object in created_devices)
            {
                // The controller's own info ends processing here: a pending write of its info goes
                // first, otherwise stage 7 advances.
                if (device_object == (object)controller)
                {
                    if (controller.IsNeedWriteExtendedInfo)
                    {
                        controller.IsNeedWriteExtendedInfo = false;
                        // Page 3 is the page that checkNeedExtendedInfo requests and that
                        // readExtendedInfoPage stores at byte 24.
                        string device_extended_info = CIglaDecoderHelper.getDeviceExtendedInfoString(controller, 3);
                        if (!string.IsNullOrEmpty(device_extended_info))
                        {
                            CIglaDecoderHelper.sendWriteExtendedInfoCommand((controller as IActiveDevice).DeviceUID, controller, false,
                                (controller as IActiveDevice).DeviceUID, 3, device_extended_info);
                            return;
                        }
                    }
                    else if (controller.CycleStage == 7)
                    {
                        nextCycleStage(controller);
                    }
                    return;
                }

                // The topology record is found by the 16-character UID, so both suffixed sensors
                // are assigned to it in turn and it ends up pointing at the "_F" sensor.
                IOCTopologyTable topology = controller.TopologyTable;
                if (topology == null)
                    return;
                IOCTopologyTableRecord topology_record = topology.getRecord(device_requested_uid);
                if (topology_record != null)
                    topology_record.Device = device_object;

                ISensor sensor = device_object as ISensor;
                if (sensor != null)
                {
                    if (topology_record != null)
                    {
                        sensor.SensorChannelNumber = topology_record.ChannelNumber;
                    }
                    ((IActiveDevice)sensor).ActivityTimeout = ((IActiveDevice)controller).ActivityTimeout;
                }

                IObject connected_port = null;
                IObject connected_channel = null;
                COCDecoderHelper.checkPort(controller, sensor, out connected_port, out connected_channel);

                // Sending a sensor's info ends this message's processing, so the next
                // extended-info request is issued by the reply to this write rather than here.
                if (sensor != null && sensor.IsNeedWriteExtendedInfo)
                {
                    sensor.IsNeedWriteExtendedInfo = false;
                    string device_extended_info = CIglaDecoderHelper.getDeviceExtendedInfoString(sensor, 3);
                    if (!string.IsNullOrEmpty(device_extended_info))
                    {
                        CIglaDecoderHelper.sendWriteExtendedInfoCommand((controller as IActiveDevice).DeviceUID, controller, false,
                            sensor.DataObjectUid, 3, device_extended_info);
                    }
                    return;
                }
            }

            if (new_device_was_created)
            {
                MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_TREE_VIEW, null);
            }

            // checkNeedExtendedInfo sends the next pending request as a side effect, so each reply
            // triggers the next request; the cycle advances from 14 or 34 only when none are left.
            if (!checkNeedExtendedInfo(controller))
            {
                if (controller.CycleStage == 14 ||
                    controller.CycleStage == 34)
                {
                    nextCycleStage(controller);
                }
            }
        }

        private void NotifyClientsConfirmationChanged(IActiveDevice sensor)
        {
        }

        private void setExtendedInfoHandler(IHardwareMessage message)
        {
        }

        /// <summary>
        /// Last-stored-state response; it only seeds LastMeasureTime in last-value mode and ends
        /// stage 8.
        /// </summary>
        private void getLastControllerStateHandler(IHardwareMessage message)
        {
            if (message == null)
                return;

            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;

            if (controller == null)
                return;
            int controller_channels_count = controller.ConnectedSensorsCount;

            IDataRecord data_record = CIglaDecoderHelper.updateControllerStateCommandResponce(message);
            if (data_record != null)
            {
                if (controller.GetArchiveDataMode == MELRILIOGetArchiveDataMode.GET_DATA_LAST_VALUE)
                {
                    // Seeds the measure time only when unset, so a value already held is not moved
                    // back; stage 12 uses it as the start of the archive read.
                    if (controller.LastMeasureTime == DateTime.MinValue)
                        controller.LastMeasureTime = data_record.MeasureTime;
                }
            }
            if (controller.CycleStage == 8)
            {
                // Advances stage 8 to 9.
                nextCycleStage(controller, 1);
            }
        }

        /// <summary>
        /// Acknowledges the start of a sensor-data update; it only reports the outcome to events,
        /// clients and the status line and does not touch the cycle.
        /// </summary>
        private void updateSensorsDataHandler(IHardwareMessage message)
        {
            if (message == null)
                return;
            if (message.MessageString == null)
                return;

            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;

            string s = "";
            // checking errors
            if ((message.Flags & 1) != 0)
            {
                int error_code = COCDecoderHelper.getErrorCode(message);
                string err_description = "";
                if (error_code > 0)
                    err_description = COCDecoderHelper.getStandartErrorDescription(error_code);
                s = "Ошибка обновления данных датчиков. Код ошибки: " + error_code.ToString() + ". " + err_description;
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.UPDATE_SENSORS_DATA_ERROR, controller,
                    s);

                CHardwareHelper.sendMessageToClients(s, false, 0, "");

                CHardwareHelper.showStatusMessage(s);
                return;
            }
            else
            {
                s = "Обновление данных...";
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.UPDATE_SENSORS_DATA_BEGIN, controller, s);

                CHardwareHelper.sendMessageToClients(s, false, 0, "");

                CHardwareHelper.showStatusMessage(s);
            }

        }

        /// <summary>
        /// Current controller state: builds a monitoring record, publishes it and ends stage 8 like
        /// the last-state reply.
        /// </summary>
        private void getControllerStateHandler(IHardwareMessage message)
        {
            if (message == null)
                return;
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;
            IActiveDevice controller_device = controller as IActiveDevice;
            if (controller_device == null)
                return;

            int controller_channels_count = controller.ConnectedSensorsCount;

            IDataRecord data_record = CIglaDecoderHelper.updateControllerStateCommandResponce(message);
            if (data_record != null)
            {
                data_record.RecordSource = RecordSources.MONITORING;
                data_record.SegmentGuid = controller_device.SegmentGuid;
                data_record.CurrentPeriodInSecs = controller.getActualPeriodSeconds();
                // The first record creates the source descriptor and passes it with the data, and
                // later records only reference its UID.
                if (controller.RecordSourceDescriptor == null)
                {
                    IDataRecordSourceDescriptor data_record_source_descriptor =
                        CHardwareHelper.createDeviceRecordSourceDescriptor(controller_device, "ZigBee");
                    controller.RecordSourceDescriptor = data_record_source_descriptor;
                    data_record.SourceDescriptorUID = data_record_source_descriptor.UID;
                    addDataToCollector(data_record, data_record_source_descriptor);
                }
                else
                {
                    data_record.SourceDescriptorUID = controller.RecordSourceDescriptor.UID;
                    addDataToCollector(data_record, null);
                }
                IDataRecord last_measure = controller_device.LastValue;
                controller_device.LastValue = data_record;
                // Limits are taken from the value only when the device had no previous value.
                if (last_measure == null && data_record.Value != null)
                {
                    controller_device.updateLimitsByValue(data_record.Value as IDataRecordValue);
                }

                if (controller.GetArchiveDataMode == MELRILIOGetArchiveDataMode.GET_DATA_LAST_VALUE)
                {
                    if(controller.LastMeasureTime == DateTime.MinValue)
                        controller.LastMeasureTime = data_record.MeasureTime;
                }
            }
            if (controller.CycleStage == 8)
            {
                nextCycleStage(controller, 1);
            }
        }

        private void eraseMemoryCompletedHandler(IHardwareMessage message)
        {
            if (message == null)
                return;

            // controller may be null here; the event is sent with whatever SenderDevice cast to.
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;

            string s = "Удаление данных завершено";
            CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.ERASE_MEMORY_DATA_FINISHED, controller,
                s);
        }

        /// <summary>
        /// Completion of a sensor-data update. It closes the operation tagged 4096 before any
        /// check, then requests fresh data so that getCurrentDataHandler can count the replies.
        /// </summary>
        private void updateSensorsDataCompletedHandler(IHardwareMessage message)
        {
            MessageBus.sendMessage(
                (int)telrara.Info.MessageCode.ASYNC_OPERATION_FINISHED,
                4096);
            
            if (message == null)
                return;

            string msg_str = message.MessageString;
            if (msg_str == null)
                return;
            
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;

            string s = "";
            string sensor_id = "";
            // checking errors
            if (message.Flags != 0)
            {
                // Any non-zero Flags counts as an error here, unlike the other handlers, which
                // test only bit 0.
                s = "Ошибка обновления данных";
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.UPDATE_SENSORS_DATA_ERROR, controller,
                    s);

                CHardwareHelper.sendMessageToClients(s, false, 0, "");

                CHardwareHelper.showStatusMessage(s);
                return;
            }
            else
            {
                if (msg_str.Length >= 16)
                    sensor_id = msg_str.Substring(0, 16);

                IDataReceivedTable data_view_table = controller.DataReceivedTable;
                if (data_view_table != null)
                {
                    // The received table is reset before the new expected count is set: an empty
                    // or all-zero sensor ID means every connected sensor must answer, any other ID
                    // means one.
                    data_view_table.clear();
                    if (sensor_id == "" || sensor_id == "0000000000000000")
                        data_view_table.NeedReceivedDataCount = controller.ConnectedSensorsCount;
                    else data_view_table.NeedReceivedDataCount = 1;
                }

                s = "Обновление данных завершено";
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.UPDATE_SENSORS_DATA_FINISHED, controller, s);

                CHardwareHelper.sendMessageToClients(s, false, 0, "");

                CHardwareHelper.showStatusMessage(s);
            }
            // Requests current data for the same sensor ID, or for all sensors when the ID is
            // empty.
            CIglaDecoderHelper.sendGetDataCommand((controller as IActiveDevice).DeviceUID, sensor_id);
        }

        /// <summary>
        /// Topology response; the helper adds its records to TopologyTable.
        /// </summary>
        private void getTopologyHandler(IHardwareMessage message)
        {
            if (message == null)
                return;
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;

            CIglaDecoderHelper.getTopologyCommandResponce(message);
            if (controller.CycleStage == 9)
            {
                int controller_channels_count = controller.ConnectedSensorsCount;
                IOCTopologyTable topology = controller.TopologyTable;
                // Stage 9 waits until the table holds at least ConnectedSensorsCount records; with
                // 4 sensors and 3 records it stays at 9 for another response.
                if (topology != null && topology.count() >= controller_channels_count)
                {
                    nextCycleStage(controller);
                }
            }
        }

        /// <summary>
        /// Flag-reset response: an error is reported, but stage 10 advances to 11 in either case.
        /// </summary>
        private void resetDeviceFlagsHandler(IHardwareMessage message)
        {
            if (message == null)
                return;
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;

            if ((message.Flags & 1) != 0)
            {
                int error_code = COCDecoderHelper.getErrorCode(message);
                string error_description = "";
                if (error_code > 0)
                    error_description = COCDecoderHelper.getStandartErrorDescription(error_code);
                string s = "Ошибка сброса флагов состояния. Код ошибки: " +
                    error_code.ToString() + ". " + error_description;
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.RESET_DEVICE_FLAGS_ERROR, controller,
                s);
            }
            if (controller.CycleStage == 10)
            {
                nextCycleStage(controller);
            }
        }

        private void sendFirmwareDataCommandHandler(IHardwareMessage message)
        {
        }

        private void moveDataBlockResponceHandler(IHardwareMessage message)
        {

        }

        private void startProgrammingResponceHandle(IHardwareMessage message)
        {

        }

        private void eraseFirmwareMemoryHandler(IHardwareMessage message)
        {

        }

        /// <summary>
        /// Change-directory response. It serves two paths: stage 11, where the file list is
        /// requested directly, and stage 48, which goes through 49 to request the file list.
        /// </summary>
        private void changeDirectoryHandler(IHardwareMessage message)
        {
            if (message == null)
                return;
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;

            if ((message.Flags & 1) != 0)
            {
                int error_code = COCDecoderHelper.getErrorCode(message);
                string error_description = "";
                if (error_code > 0)
                    error_description = COCDecoderHelper.getStandartErrorDescription(error_code);
                string s = "Ошибка смены каталога. Код ошибки: " +
                    error_code.ToString() + ". " + error_description;
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.DIRECTORY_CHANGE_ERROR, controller,
                s);
                if (controller.CycleStage == 11)
                {
                    nextCycleStage(controller);
                }
                else if (controller.CycleStage == 48)
                {
                    // The extra increment skips the file listing: 48 becomes 49, and
                    // nextCycleStage then moves it to 50, where the cycle stops.
                    controller.CycleStage++;
                    nextCycleStage(controller);
                }
            }
            else
            {
                string s = "Каталог изменен";
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.DIRECTORY_CHANGED, controller,
                    s);
                // Three timeout attempts are allowed for the directory listing that follows.
                controller.FileListReceivedTable.TimeoutAttempts = 3;
                if (controller.CycleStage == 11)
                {
                    // At stage 11 the list is requested without advancing;
                    // getDirectoryFilesHandler advances the cycle once all files are in.
                    CIglaDecoderHelper.sendGetDirectoryFilesCommand((controller as IActiveDevice).DeviceUID, controller);
                }
                else if (controller.CycleStage == 48)
                {
                    nextCycleStage(controller);
                }
            }
        }

        /// <summary>
        /// Directory-listing response; each reply carries one file descriptor, and the list is
        /// complete when FileListReceivedTable reports all received.
        /// </summary>
        private void getDirectoryFilesHandler(IHardwareMessage message)
        {
            if (message == null)
                return;
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;

            if ((message.Flags & 1) != 0)
            {
                int error_code = COCDecoderHelper.getErrorCode(message);
                string error_description = "";
                if (error_code > 0)
                    error_description = COCDecoderHelper.getStandartErrorDescription(error_code);
                string s = "Ошибка чтения каталога. Код ошибки: " +
                    error_code.ToString() + ". " + error_description;
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.GET_FILE_LIST_ERROR, controller,
                s);
            }
            else
            {
                CHardwareFileDescriptor file_info = CIglaDecoderHelper.parseFileInfoString(controller, message.MessageString);
                if (file_info != null)
                {
                    string s = "Файл: " + file_info.FileName + ", #" + file_info.FileIndex.ToString() +
                        ", size: " + file_info.FileSize.ToString() + ", " + file_info.ModifyTime;
                    CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.GET_FILE_LIST_RECORD, controller,
                    s);
                    controller.FileListReceivedTable.setReceivedFlag(file_info);
                    if (controller.FileListReceivedTable.isAllDataReceived())
                    {
                        controller.FileListReceivedTable.disableTimeoutTimer();
                        // At stage 11 or 49 a query refreshes the stored file list and the cycle
                        // advances; in other cases only the operation-finished message below is
                        // sent.
                        if (controller.CycleStage == 11 ||
                            controller.CycleStage == 49)
                        {
                            CQuery query = new CQuery((int)MELRILIOQueryCode.UPDATE_DEVICE_FILE_LIST_TABLE);
                            query.setParameter("device", controller);
                            MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, query);
                            nextCycleStage(controller);
                        }
                        // Tag 4098 closes the file-list operation whether or not a cycle was
                        // running.
                        MessageBus.sendMessage(
                        (int)telrara.Info.MessageCode.ASYNC_OPERATION_FINISHED,
                        4098);
                    }

                }
            }
        }

        #region Pre-Create Таблица информации для создания датчиков

        /// <summary>
        /// Stores one 8-byte page of extended info for the UID in the message and returns the page
        /// number, or -1 for a short message, a bad hex field or page 0.
        /// </summary>
        private int readExtendedInfoPage(IHardwareMessage message)
        {
            if (message == null)
                return -1;
            string msg_str = message.MessageString;
            if (msg_str == null)
                return -1;
            if (msg_str.Length < 34)
                return -1;
            // The same UID extraction as getExtendedInfoHandler, so both use the same
            // _pre_create_info key.
            string requested_device_uid = msg_str.Substring(0, 16);
            requested_device_uid = AdaptersCommonFunctions.rotateBytes(requested_device_uid);
            string page_number_str = msg_str.Substring(16, 2);
            int page_number = 0;
            try
            {
                page_number = int.Parse(page_number_str, System.Globalization.NumberStyles.HexNumber);
            }
            catch (System.FormatException)
            {
                return -1;
            }
            catch (System.ArgumentException)
            {
                return -1;
            }
            catch (System.OverflowException)
            {
                return -1;
            }
            if (page_number == 0)
                return -1;
            string data = msg_str.Substring(18, 16);
            // Page n covers bytes n*8 to n*8+7; page 3 fills bytes 24–31, which is where
            // createDeviceUsingPrecreatingInfo starts reading.
            int string_info_part_number = page_number * 8;
            if (!_pre_create_info.ContainsKey(requested_device_uid))
                _pre_create_info.Add(requested_device_uid, new CPrepareCreateDeviceInfo());
            for (int i = 0; i < 8; i++)
            {
                string byte_str = data.Substring(i * 2, 2);
                byte b = 0;
                try
                {
                    // A bad byte returns -1 after the earlier bytes of the page are already
                    // stored.
                    b = byte.Parse(byte_str, System.Globalization.NumberStyles.HexNumber);
                }
                catch (System.FormatException)
                {
                    return -1;
                }
                catch (System.ArgumentException)
                {
                    return -1;
                }
                catch (System.OverflowException)
                {
                    return -1;
                }
                _pre_create_info[requested_device_uid].setDeviceInfo(string_info_part_number + i, b);
            }
            return page_number;
        }

        /// <summary>
        /// Turns the buffered info for uid into devices. A known controller gets its settings from
        /// the buffer; any other UID, including an unknown one with a null device, yields an "_T"
        /// sensor (quantity T) and an "_F" sensor (quantity VW). The buffer entry is removed in all
        /// cases.
        /// </summary>
        private List<object> parseExtededInfo(string uid, IActiveDevice device, ref bool new_device_created)
        {
            List<object> result = new List<object>();
            result.Add(device);
            lock (_pre_create_info)
            {
                if (device is IObjectControllerBase)
                {
                    IObjectControllerBase controller = device as IObjectControllerBase;
                    if (_pre_create_info.ContainsKey(uid))
                    {
                        CPrepareCreateDeviceInfo cr_info = _pre_create_info[uid];
                        COCDecoderHelper.readControllerExtendedInfo(controller, cr_info);
                        checkDeviceMark(device);
                    }
                }
                else
                {
                    result.Clear();
                    // The second create call overwrites new_device_created, so the flag that
                    // reaches the caller reflects the "_F" sensor.
                    device = createDeviceUsingPrecreatingInfo(uid + "_T", ref new_device_created) as IActiveDevice;
                    bravobex.Objects.ISensor s = device as bravobex.Objects.ISensor;
                    if (s != null)
                        s.QuantityName = "T";
                    result.Add(device);
                    device = createDeviceUsingPrecreatingInfo(uid + "_F", ref new_device_created) as IActiveDevice;
                    s = device as bravobex.Objects.ISensor;
                    if (s != null)
                        s.QuantityName = "VW";
                    result.Add(device);
                }
                // Removing the entry means that the next page for this UID starts from an empty
                // buffer.
                if (_pre_create_info.ContainsKey(uid))
                    _pre_create_info.Remove(uid);
            }
            return result;
        }

        /// <summary>
        /// Finds a sensor under the controller first and then globally, and re-parents a global
        /// match under this controller.
        /// </summary>
        private ISensor getSensor(object device_object, string sensor_uid)
        {
            if (string.IsNullOrEmpty(sensor_uid))
                return null;

            IActiveDevice controller = device_object as IActiveDevice;
            if (controller == null)
                return null;

            ISensor sensor = controller.findInChildByUID(sensor_uid) as ISensor;
            if (sensor == null)
                sensor = CHardwareHelper.getDeviceByUID(sensor_uid) as ISensor;
            if (sensor != null)
            {
                IObject obj = sensor as IObject;
                if (obj != null && obj.getObject<IObjectControllerBase>() != controller)
                    obj.setParent(controller);
            }

            return sensor;
        }

        /// <summary>
        /// Builds or updates a device from buffered page-3 bytes. A suffixed sensor UID is reduced
        /// to its 16-character base to find the buffer, while the full UID names the device.
        /// </summary>
        private object createDeviceUsingPrecreatingInfo(string device_uid, ref bool new_device_was_created_)
        {
            if (string.IsNullOrEmpty(device_uid))
                return null;
            string uid = device_uid;
            if (device_uid.Length > 16)    // то есть это SENSOR UID
                uid = device_uid.Substring(0, 16);  // DEVICE UID always have 16 is length
            if (!_pre_create_info.ContainsKey(uid))
                return null;
            CPrepareCreateDeviceInfo cr_info = _pre_create_info[uid];

            // Parse info string!!!!
            int addr = 24;   // type_id and info string 
            int offset = 0;
            // Layout from byte 24: group, type, prime code, device flag, then two 16-bit fields at
            // 28 and 30, which fills page 3 exactly.
            byte group_code = cr_info.getDeviceInfoByte(addr + offset); offset++;
            byte type_code = cr_info.getDeviceInfoByte(addr + offset); offset++;
            byte prime_code = cr_info.getDeviceInfoByte(addr + offset); offset++;
            byte is_device = cr_info.getDeviceInfoByte(addr + offset); offset++;
            ushort info_1 = cr_info.getDeviceInfoShort(addr + offset); offset += 2;
            ushort info_2 = cr_info.getDeviceInfoShort(addr + offset); offset += 2;

            // Group codes outside 1–16 are handed to the unknown-device path.
            if ((group_code < 1) || (group_code > 16))
            {
                object device_unknown = createUnknownDeviceUsingPrecreatingInfo(device_uid, ref new_device_was_created_);
                if (new_device_was_created_)
                    checkDeviceMark(device_unknown);
                return device_unknown;
            }

            // Groups 11–16 take the older layout, where byte 24 is read as a type id instead.
            if (group_code >= 11)
            {
                object device_22 = createDeviceUsingPrecreatingInfoOLD(device_uid, ref new_device_was_created_);

                if (new_device_was_created_)
                    checkDeviceMark(device_22);

                return device_22;
            }

            IActiveDevice device = CHardwareHelper.getDeviceByUID(device_uid) as IActiveDevice;
            bool updated = false;
            bool new_bravobex_device_was_created = false;
            if (device == null)
            {
                device = CHardwareHelper.createDevice(group_code, type_code, prime_code, device_uid) as IActiveDevice;
                if (device == null)
                    return null;
                new_bravobex_device_was_created = true;
            }
            else if (device.GroupNumber != group_code || device.TypeNumber != type_code)
            {
                // An existing device whose group or type changed is re-typed and its child
                // parameters are refreshed through a query.
                device.GroupNumber = group_code;
                device.TypeNumber = type_code;
                device.CodeNumber = prime_code;
                CHardwareHelper.updateValueTypeByDeviceType(device);
                CHardwareHelper.updateCatalogueProperties(device);
                updated = true;
                CQuery q = new CQuery((int)MELRILIOQueryCode.UPDATE_PARAMETERS_CHILD_OBJECTS);
                q.setParameter("object", device as object);
                MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, q);
            }

            // For group 1, type 9 the serial is info_2 >> 4 and the low nibble is added to the
            // name: info_2 = 0x1235 gives serial "00291" and name suffix ".5"; other types format
            // info_2 directly, for example 42 gives "00042".
            if(group_code == 1 && type_code == 9)
                device.SerialNumber = String.Format("{0:00000}", (info_2 >> 4)); // CDR
            else device.SerialNumber = String.Format("{0:00000}", info_2);
            device.CodeNumber = prime_code;
            device.IsDeviceSerial = is_device;
            device.DeviceModify = info_1;
            
            if (new_bravobex_device_was_created)
            {
                checkDeviceMark(device);
                string device_name = device.getDefaultName() + "_" + device.SerialNumber;
                // The UID suffix such as "_T" keeps the two sensors built from one buffer apart by
                // name.
                if (device_uid.Length > 16)
                    device_name += device_uid.Substring(16);
                if(group_code == 1)
                {
                    if (type_code == 9)
                        device_name = device_name + "." + (info_2 & 0x0f).ToString(); // CDR
                }
                device.setName(device_name);
            }
            new_device_was_created_ = new_bravobex_device_was_created;
            if (new_bravobex_device_was_created || updated)
            {
                MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_TREE_VIEW, this);
            }
            return device;
        }

        private void checkDeviceMark(object device)
        {
        }

        private object createUnknownDeviceUsingPrecreatingInfo(string device_uid, 
            ref bool new_device_was_created_)
        {
            return null;
        }

        #endregion

        #region Установка статуса обмена

        /// <summary>
        /// Поведение при окончании очереди команд
        /// </summary>
        private static void onCommandQueueEmpty(IObjectControllerBase controller)
        {
            // Closes the queue and then runs the stage logic, so the requests for the next stage
            // are issued only after the previous commands have drained.
            CHardwareMessageQueue msg_queue = controller.getMessageQueue();
            if (msg_queue != null)
                msg_queue.IsEnabled = false;

            // check cycle
            checkExchangeCycle(controller);
        }

        private static void nextCycleStage(IObjectControllerBase controller)
        {
            nextCycleStage(controller, 1);
        }

        /// <summary>
        /// Marks the stage as started and, inside the three stage ranges, moves it by step; at
        /// stage 17, 35 or 50 the number stays, and the queue check still runs checkExchangeCycle.
        /// </summary>
        private static void nextCycleStage(IObjectControllerBase controller, int step)
        {
            if (controller == null)
                return;
            string uid = (controller as IActiveDevice).DeviceUID;
            controller.CycleStageState = MELRILIOControllerCycleStageState.STAGE_STARTED;
            if (controller.CycleStage < 17 ||
                (controller.CycleStage >= 32 &&
                controller.CycleStage < 35) ||
                (controller.CycleStage >= 48 &&
                controller.CycleStage < 50))
            {
                controller.CycleStage += step;
            }
            COCDecoderHelper.checkMessageQueue(null, controller, onCommandQueueEmpty);
        }

        /// <summary>
        /// Issues the request for the current stage, or passes through stages that need no request.
        /// cycle_stage and CycleStage are incremented together so that execution falls into the
        /// next block in the same call. A stage that sends a request returns and waits for its
        /// reply handler.
        /// </summary>
        private static void checkExchangeCycle(IObjectControllerBase controller)
        {
            if (controller == null)
                return;
            string uid = (controller as IActiveDevice).DeviceUID;

            int cycle_stage = controller.CycleStage;

            // Only a freshly started stage is acted on; a stage already marked STAGE_WORKING is
            // waiting for its reply.
            if (controller.CycleStageState != MELRILIOControllerCycleStageState.STAGE_STARTED)
                return;

            if (cycle_stage == 0)
            {
                controller.CycleStageState = MELRILIOControllerCycleStageState.STAGE_WORKING;
                CZigBeeDecoderHelper.getFirmwareVersion(uid, controller, false);
                return;
            }
            if (cycle_stage == 1)
            {
                // The time stage runs only when the host time is relevant and the firmware major
                // version is at least 1; otherwise it falls through towards stage 3.
                if (CHardwareHelper.isTimeRelevant() && 
                    isDeviceSupportCommand(
                    controller as IActiveDevice,
                    (int)CommandCode.CMD_CODE_GET_TIME))
                {
                    controller.CycleStageState = MELRILIOControllerCycleStageState.STAGE_WORKING;
                    CZigBeeDecoderHelper.getDeviceTime(uid, controller, false);
                    return;
                }
                else
                {
                    cycle_stage++;
                    controller.CycleStage++;
                }
            }
            // Stage 2 is passed here without a request; it is reached as a waiting stage only
            // through the getTimeHandler step of 1.
            if (cycle_stage == 2)
            {
                cycle_stage++;
                controller.CycleStage++;
            }
            if (cycle_stage == 3)
            {
                controller.CycleStageState = MELRILIOControllerCycleStageState.STAGE_WORKING;
                CZigBeeDecoderHelper.getDeviceParameter((controller as IActiveDevice).DeviceUID, controller, false, 0); 
                // get device base time
                return;
            }
            // Stages 4 to 7 pass straight through here, so they advance only when their handlers
            // run while the controller is at those stages.
            if (cycle_stage == 4)
            {
                cycle_stage++;
                controller.CycleStage++;
            }
            if (cycle_stage == 5)
            {
                cycle_stage++;
                controller.CycleStage++;
            }
            if (cycle_stage == 6)
            {
                cycle_stage++;
                controller.CycleStage++;
            }
            if (cycle_stage == 7)
            {
                cycle_stage++;
                controller.CycleStage++;
            }
            // Firmware 1.2 or later is asked for its last stored state, older firmware for the
            // current state; both replies end stage 8.
            if (cycle_stage == 8)
            {
                if (CHardwareHelper.isFWVersionGreaterEqual(controller, 1, 2))
                {
                    CIglaDecoderHelper.sendLastControllerState(uid, controller, false);
                    return;
                }
                CIglaDecoderHelper.sendUpdateControllerState(uid, controller, false);
                return;
            }
            if (cycle_stage == 9)
            {
                // Topology is read on the first cycle, on request, or when bit 0x1000 of the
                // controller flags is set.
                if ((controller.Flags & 0x1000) != 0 ||
                    controller.IsFirstCycle ||
                    controller.NeedUpdateTopology)
                {
                    controller.NeedUpdateTopology = false;
                    controller.CycleStageState = MELRILIOControllerCycleStageState.STAGE_WORKING;
                    CIglaDecoderHelper.sendGetTopologyCommand(uid, controller, false);
                    return;
                }
                else
                {
                    cycle_stage++;
                    controller.CycleStage++;
                }
            }
            if (cycle_stage == 10)
            {
                controller.CycleStageState = MELRILIOControllerCycleStageState.STAGE_WORKING;
                // The current flags are sent back in the reset command.
                CIglaDecoderHelper.sendResetDeviceFlagsCommand(uid, controller, (ushort)(controller.Flags), false);
                return;
            }
            if (cycle_stage == 11)
            {
                cycle_stage++;
                controller.CycleStage++;
            }
            // The archive is read only on the first cycle and only in the empty-base or last-value
            // modes; IsFirstCycle is cleared here so that the read is not repeated.
            if (cycle_stage == 12)
            {
                if (controller.IsFirstCycle &&
                    (controller.GetArchiveDataMode == MELRILIOGetArchiveDataMode.GET_DATA_EMPTY_BASE ||
                    controller.GetArchiveDataMode == MELRILIOGetArchiveDataMode.GET_DATA_LAST_VALUE)
                    )
                {
                    controller.IsFirstCycle = false;
                    IMemoryDataReceivedTable memory_data_view_table = controller.MemoryDataReceivedTable;
                    DateTime start_time = controller.LastMeasureTime;
                    // A last measure time 2 or more seconds old starts the read one second after
                    // it: 12:00:00 with the hardware clock at 12:10 requests [12:00:01, 12:10],
                    // capped at 255 records.
                    if (start_time > DateTime.MinValue && start_time.AddSeconds(2) < CHardwareHelper.getHardwareTime())
                    {
                        start_time = start_time.AddSeconds(1);
                        memory_data_view_table.initial_start_time = start_time;
                        memory_data_view_table.IsOperationCancelled = false;
                        CIglaDecoderHelper.sendGetMemoryDataCount(
                            (controller as IActiveDevice).DeviceUID,
                            controller,
                            start_time,
                            CHardwareHelper.getHardwareTime(),
                            255, 
                            false);
                        return;
                    }
                    else if (controller.GetArchiveDataMode ==
                        MELRILIOGetArchiveDataMode.GET_DATA_EMPTY_BASE)
                    {
                        // In empty-base mode, without a usable last time, the read reaches five
                        // years back from the hardware time.
                        start_time = CHardwareHelper.getHardwareTime().AddYears(-5);
                        memory_data_view_table.start_time = start_time;
                        memory_data_view_table.initial_start_time = start_time;
                        memory_data_view_table.IsOperationCancelled = false;
                        CIglaDecoderHelper.sendGetMemoryDataCount(
                            (controller as IActiveDevice).DeviceUID,
                            controller,
                            start_time,
                            CHardwareHelper.getHardwareTime(),
                            255, 
                            false);
                        return;
                    }
                    else
                    {
                        cycle_stage++;
                        controller.CycleStage++;
                    }
                }
                else
                {
                    cycle_stage++;
                    controller.CycleStage++;
                }
            }
            if (cycle_stage == 13)
            {
                if (controller.IsFirstCycle)
                {
                    controller.IsFirstCycle = false;
                }
                // Topology changes found during the cycle are applied to the sensors before
                // extended info is requested.
                checkTopology(controller);
                cycle_stage++;
                controller.CycleStage++;
            }
            if (cycle_stage == 14)
            {
                controller.CycleStageState = MELRILIOControllerCycleStageState.STAGE_WORKING;
                // checkNeedExtendedInfo sends one request and returns true while records still
                // need info; getExtendedInfoHandler then advances from 14.
                if (!checkNeedExtendedInfo(controller))
                {
                    cycle_stage++;
                    controller.CycleStage++;
                }
                else return;
            }
            if (cycle_stage == 15)
            {
                // A pending sensor update is sent once, and its completion handler requests the
                // data itself.
                if (controller.NeedUpdateSensorsBeforeGetData)
                {
                    controller.NeedUpdateSensorsBeforeGetData = false;
                    controller.CycleStageState = MELRILIOControllerCycleStageState.STAGE_WORKING;
                    COCDecoderHelper.sendUpdateSensorsData(uid, controller, "", false);
                    return;
                }
                else
                {
                    cycle_stage++;
                    controller.CycleStage++;
                }
            }
            if (cycle_stage == 16)
            {
                controller.CycleStageState = MELRILIOControllerCycleStageState.STAGE_WORKING;
                // Data is polled only when sensors are connected and bit 0x4000 of the flags is
                // set; otherwise the stage moves past 16.
                if (controller.ConnectedSensorsCount == 0 ||
                    (controller.Flags & 0x4000) == 0)
                {
                    cycle_stage++;
                    controller.CycleStage++;
                }
                else
                {
                    CIglaDecoderHelper.sendGetDataCommand(uid, "");
                    return;
                }
                cycle_stage++;
                controller.CycleStage++;
            }
            // Any stage below 32 reached here ends the normal cycle: initialization is marked
            // complete and the controller is put to sleep.
            if (cycle_stage < 32)
            {
                controller.IsFullIntializeCompleted = true;
                COCDecoderHelper.sendSleepCommand(controller);
            }
            // Stages 33–34 repeat the topology and extended-info steps for the cycle that starts
            // at 32.
            if (cycle_stage == 33)
            {
                checkTopology(controller);
                cycle_stage++;
                controller.CycleStage++;
            }
            if (cycle_stage == 34)
            {
                controller.CycleStageState = MELRILIOControllerCycleStageState.STAGE_WORKING;
                if (!checkNeedExtendedInfo(controller))
                {
                    cycle_stage++;
                    controller.CycleStage++;
                }
                else return;
            }
            // Stages 35 and 50 end their ranges by marking the stage as working, which stops
            // further calls from acting.
            if (cycle_stage == 35)
            {
                controller.CycleStageState = MELRILIOControllerCycleStageState.STAGE_WORKING;
                return;
            }
            if (cycle_stage == 49)
            {
                controller.CycleStageState = MELRILIOControllerCycleStageState.STAGE_WORKING;
                CIglaDecoderHelper.sendGetDirectoryFilesCommand((controller as IActiveDevice).DeviceUID, controller);
                return;
            }
            if (cycle_stage == 50)
            {
                controller.CycleStageState = MELRILIOControllerCycleStageState.STAGE_WORKING;
                return;
            }
        }

        /// <summary>
        /// Returns true when a request was sent. The record's flag is cleared before sending so
        /// that the next call picks a different record, and false means none are left.
        /// </summary>
        private static bool checkNeedExtendedInfo(IObjectControllerBase controller)
        {
            if (controller == null)
                return false;
            IOCTopologyTable topology = controller.TopologyTable;
            if (topology == null)
                return false;
            IOCTopologyTableRecord r = topology.getNeedInfoRecord();
            if (r == null)
                return false;
            r.IsNeedGetExtendedInfo = false;
            COCDecoderHelper.sendGetExtendedInfoCommand((controller as IActiveDevice).DeviceUID, r.UID, 3);
            return true;
        }

        #endregion

        /// <summary>
        /// Stores one current-data reading against the "_F" sensor of the reported UID and updates
        /// LastMeasureTime according to the archive mode.
        /// </summary>
        private void getIglaData(IHardwareMessage message)
        {
            string message_str = message.MessageString;
            if (message_str == null)
                return;
            if (message_str.Length < 48)
                return;

            IActiveDevice device = message.SenderDevice as IActiveDevice;
            if (device == null)
                return;
            IObjectControllerBase controller = message.SenderDevice as IObjectControllerBase;
            if (controller == null)
                return;
            
            // The timeslot parameters of the controller are refreshed on every data message of
            // adequate length, before the sensor lookup.
            COCDecoderHelper.updateTimeslotParameters(device.DeviceUID);

            string uid = message_str.Substring(10, 16);
            uid = AdaptersCommonFunctions.rotateBytes(uid);
            ISensor sensor = getSensor(message.SenderDevice, uid + "_F");
            if (sensor == null)
            {
                return;
            }

            // Activity is recorded even for a disabled sensor, whose data is then dropped.
            if (sensor is IActiveDevice)
                ((IActiveDevice)sensor).updateActivityTime(MELRILIOConnectionState.WIRE_CONNECTED);
            if (!(sensor as IActiveDevice).IsEnabled)
                return;

            IDataRecord new_record = CIglaDecoderHelper.parseDataString(message_str);
            if (new_record != null)
            {
                addDataToCollector(new_record, null, controller);
                if (controller.GetArchiveDataMode == MELRILIOGetArchiveDataMode.GET_DATA_LAST_VALUE)
                {
                    // In last-value mode the time only moves forward; a record older than the
                    // stored one leaves it unchanged.
                    if (controller.LastMeasureTime < new_record.MeasureTime)
                        controller.LastMeasureTime = new_record.MeasureTime;
                }
                else if (controller.GetArchiveDataMode == MELRILIOGetArchiveDataMode.GET_DATA_EMPTY_BASE)
                {
                    // In empty-base mode an unset time stays unset, so that stage 12 still takes
                    // the five-year read.
                    if (controller.LastMeasureTime < new_record.MeasureTime &&
                        controller.LastMeasureTime != DateTime.MinValue)
                        controller.LastMeasureTime = new_record.MeasureTime;
                }
            }
            string s = "";
            if (device != null)
                s = device.getName() + ". ";
            s += "Получены данные с датчика ";
            if (sensor != null)
                s += sensor.getName() + ".";
            CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.GET_SENSOR_DATA_SUCCESS, device, s);

        }

        /// <summary>
        /// Parses the buffered memory records into data records, publishes them and decides whether
        /// to ask for more. It is reached both from a complete batch and from the timeout.
        /// </summary>
        private void parseMemoryDataTable(object controller_object)
        {
            IObjectControllerBase controller = controller_object as IObjectControllerBase;
            if (controller == null)
                return;
            // Removing the timeout first keeps a late timer from parsing the same table twice.
            _timeout_table.removeRecord(controller.DeviceUID);
            IMemoryDataReceivedTable memory_data_view_table = controller.MemoryDataReceivedTable;
            if (memory_data_view_table == null)
                return;

            bool need_get_memory_data = false;
            // Fewer records than announced means that the batch is partial; unless it was
            // cancelled, the read is resumed from the last time received.
            if (memory_data_view_table.getRecordsCount() < memory_data_view_table.AvaibleDataCount)
            {
                if (memory_data_view_table.IsOperationCancelled)
                {
                    string err = "Операция отменена пользователем";
                    CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.OPERATION_CANCELLED_BY_USER, controller, err);
                    CHardwareHelper.showStatusMessage(err);
                    MessageBus.sendMessage(
                        (int)telrara.Info.MessageCode.ASYNC_OPERATION_FINISHED,
                        4097);
                    return;
                }
                need_get_memory_data = true;
            }
            // Disabling the table makes any late responses for this batch be ignored by
            // getMemoryDataHandler.
            memory_data_view_table.Enabled = false;
            Dictionary<string, object> devices_from_uid = new Dictionary<string,object>();
            DateTime last_time = memory_data_view_table.start_time;
            
            // Whether the descriptor already existed decides below whether it is passed along with
            // the records.
            bool device_has_record_source_descriptor = memory_data_view_table.RecordSourceDescriptor != null;
            if (memory_data_view_table.RecordSourceDescriptor == null)
            {
                IDeviceMemoryDataRecordSourceDescriptor record_source = 
                    new CDeviceMemoryDataRecordSourceDescriptor(controller); 
                record_source.IsReliable = true;
                memory_data_view_table.RecordSourceDescriptor = record_source;
            }
            List<IDataRecord> records = new List<IDataRecord>();
            for (int i = 0; i < memory_data_view_table.AvaibleDataCount; i++)
            {
                object data_memory_message_str_object = memory_data_view_table.getRecord(i);
                if (data_memory_message_str_object == null ||
                    !(data_memory_message_str_object is string))
                {
                    // In a partial batch parsing stops at the first gap, so last_time does not
                    // jump past missing records; a complete batch skips bad entries instead.
                    if (need_get_memory_data) break;
                    else continue;
                }

                IDataRecord memory_record = CIglaDecoderHelper.parseDataString(
                    data_memory_message_str_object as string);
                if (memory_record != null && !string.IsNullOrWhiteSpace(memory_record.Uid))
                {
                    memory_record.IsCheckUnique = true;
                    memory_record.controllerUID = controller.DataObjectUid;
                    // last_time becomes the newest measure time in the batch and is the start of
                    // any follow-up request.
                    if (memory_record.MeasureTime > last_time)
                        last_time = memory_record.MeasureTime;
                    memory_record.RecordSource = RecordSources.READ_DEVICE_MEMORY;
                    memory_record.SegmentGuid = memory_data_view_table.SegmentGuid;
                    if (memory_data_view_table.RecordSourceDescriptor != null)
                        memory_record.SourceDescriptorUID = memory_data_view_table.RecordSourceDescriptor.UID;
                    records.Add(memory_record);
                    string s_name = memory_record.Uid;
                    if (!devices_from_uid.ContainsKey(s_name))
                    {
                        object s = CHardwareHelper.getDeviceByUID(s_name);

                        //
                        // structure is not complete, know about OC channels only when we get record channels from OC.
                        // so, let's add all unknown devices to structure
                        //
                        if (s == null && controller.TopologyTable.getRecord(s_name) == null)
                        {
                            // A UID with no device and no topology record is added with channel -1
                            // and flagged for extended info, so the next extended-info stage
                            // creates its sensors.
                            IOCTopologyTableRecord tr = new COCTopologyTableRecord();
                            tr.UID = s_name;
                            tr.parentUID = (controller as IActiveDevice).DeviceUID;
                            tr.ChannelNumber = -1;
                            tr.IsNeedGetExtendedInfo = true;
                            controller.TopologyTable.add(tr);
                        }

                        devices_from_uid.Add(s_name, s);
                    }
                }
            }
            if (records.Count > 0)
            {
                if (device_has_record_source_descriptor)
                {
                    // An existing descriptor is not passed again; a new one goes with its first
                    // records.
                    addDataToCollector(records, null, controller);
                }
                else
                {
                    addDataToCollector(records, memory_data_view_table.RecordSourceDescriptor, controller);
                }

            }
            // LastMeasureTime is set to the batch's newest time, or to the table start when
            // nothing parsed.
            controller.LastMeasureTime = last_time;
            if (need_get_memory_data)
            {
                DateTime new_start = last_time;
                DateTime new_end = memory_data_view_table.end_time;
                // The follow-up starts at last_time itself, not one second after it as stage 12
                // does, so the boundary record can come again.
                CIglaDecoderHelper.sendGetMemoryDataCount((controller as IActiveDevice).DeviceUID, controller,
                        new_start, new_end, 
                        255, 
                        false);
                return;
            }
            else
            {
                // A batch that returned exactly NeedDataCount records may be cut short, so more is
                // requested from last_time while it is before end_time and not cancelled.
                if(memory_data_view_table.AvaibleDataCount == memory_data_view_table.NeedDataCount)
                {
                    if (memory_data_view_table.IsOperationCancelled)
                    {
                        string err = "Операция отменена пользователем";
                        CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.OPERATION_CANCELLED_BY_USER, controller, err);
                        CHardwareHelper.showStatusMessage(err);
                    }
                    else if (last_time < memory_data_view_table.end_time)
                    {
                        CIglaDecoderHelper.sendGetMemoryDataCount((controller as IActiveDevice).DeviceUID, controller,
                            last_time, memory_data_view_table.end_time,
                            255, 
                            false);
                        return;
                    }
                
                }
                string s = "Чтение данных из памяти завершено";
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.MEMORY_DATA_RECEIVED,
                    controller, s);
                CHardwareHelper.sendMessageToClients(s, false, 0, "");
                CHardwareHelper.showStatusMessage(s);
                MessageBus.sendMessage(
                        (int)telrara.Info.MessageCode.ASYNC_OPERATION_FINISHED,
                        4097);
            }
            // The cycle advances from 12 or 32 only when no follow-up request was sent.
            if (controller.CycleStage == 12 ||
                controller.CycleStage == 32)
            {
                nextCycleStage(controller);
            }
        }

        /// <summary>
        /// Brings each sensor's channel number in line with its topology record and re-checks its
        /// port, then refreshes the tree if anything was reported.
        /// </summary>
        private static void checkTopology(IObjectControllerBase controller)
        {
            if (controller == null)
                return;
            IOCTopologyTable topology = controller.TopologyTable;
            if (topology == null)
                return;

            int cnt = topology.count();
            List<IObject> changed_list = new List<IObject>();
            for (int i = 0; i < cnt; i++)
            {
                IOCTopologyTableRecord r = topology.getRecordByIndex(i);
                if (r == null)
                    continue;

                // checking channel number
                ISensor sensor = r.Device as ISensor;
                if (sensor != null)
                {
                    if (sensor.SensorChannelNumber != r.ChannelNumber)
                    {
                        changed_list.Add(sensor as IObject);
                        sensor.SensorChannelNumber = r.ChannelNumber;
                    }
                    
                    IObject connected_port = null;
                    IObject connected_channel = null;
                    COCDecoderHelper.checkPort(controller, sensor, out connected_port, out connected_channel);
                    // Any port or channel returned by checkPort counts as a change, even when the
                    // channel number did not change.
                    if(connected_port != null)
                        changed_list.Add(connected_port);
                    if(connected_channel != null)
                        changed_list.Add(connected_channel);
                }
            }

            if (changed_list.Count > 0)
            {
                MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_TREE_VIEW, null);
            }
        }

        /// <summary>
        /// Suffixed sensor UIDs share the extended-info buffer of their 16-character device UID.
        /// </summary>
        private static string getBufferUid(string uid)
        {
            // For example "0123456789ABCDEF_T" maps to "0123456789ABCDEF", and a 16-character UID
            // is returned unchanged.
            return uid.Length > 16 ? uid.Substring(0, 16) : uid;
        }

        /// <summary>
        /// Создание устройства - используется в ситуации, когда полная конфигурация не известна
        /// </summary>
        private object createDeviceUsingPrecreatingInfoOLD(string device_uid, ref bool new_device_was_created_)
        {
            // Older layout used for group codes 11–16. Byte 24 is a type id, byte 25 is read but
            // not used further here, and bytes 26–27 hold the serial. Every device is created in
            // group 1 with prime code 1.
            if (string.IsNullOrEmpty(device_uid))
                return null;
            string uid = getBufferUid(device_uid);
            if (!_pre_create_info.ContainsKey(uid))
                return null;
            CPrepareCreateDeviceInfo cr_info = _pre_create_info[uid];

            // Parse info string!!!!
            int addr = 24;   // type_id and info string 
            int offset = 0;
            byte device_type_id = cr_info.getDeviceInfoByte(addr + offset); offset++;
            byte uniquer = cr_info.getDeviceInfoByte(addr + offset); offset++;
            UInt16 serial = cr_info.getDeviceInfoShort(addr + offset); offset += 2;

            IActiveDevice device = CHardwareHelper.getDeviceByUID(device_uid) as IActiveDevice;
            byte group_code = 1;
            byte type_code = 1;
            byte prime_code = 1;
            // Type ids 0x0B, 0x0C, 0x0D and 0x10 map to types 1, 2, 3 and 6; 14 and 15 keep the
            // default type 1.
            if (device_type_id == 0x0B)
            {
                type_code = 1;
            }
            else if (device_type_id == 0x0C)
            {
                type_code = 2;
            }
            else if (device_type_id == 0x0D)
            {
                type_code = 3;
            }
            else if (device_type_id == 0x10)
            {
                type_code = 6;
            }
            bool new_bravobex_device_was_created = false;
            if (device == null)
            {
                device = CHardwareHelper.createDevice(group_code, type_code, prime_code, device_uid) as IActiveDevice;
                if (device == null)
                    return null;
                new_bravobex_device_was_created = true;
            }
            device.SerialNumber = String.Format("{0:00000}", serial);
            device.CodeNumber = prime_code;

            if (new_bravobex_device_was_created)
            {
                string device_name = device.getDefaultName() + "_" + device.SerialNumber;
                device.setName(device_name);
            }


            // A sensor already on a channel is flagged, so getExtendedInfoHandler writes its info
            // back.
            if (group_code == (int)DeviceGroups.SENSOR_GROUP)
            {
                ISensor sensor = device as ISensor;
                if (sensor != null && sensor.SensorChannelNumber >= 0)
                {
                    sensor.IsNeedWriteExtendedInfo = true;
                }
            }

            // The type decides which coefficient set is read from the buffer; each setter looks
            // the buffer up by the sensor's own UID reduced to 16 characters.
            if (type_code == 1)
            {
                ISensor sensor = device as ISensor;
                setTensiometerSensorParametersOLD(sensor);
            }
            if (type_code == 2)
            {
                ISensor sensor = device as ISensor;
                setPiezometerSensorParametersOLD(sensor);
            }
            if (type_code == 3)
            {
                ISensor sensor = device as ISensor;
                setCrackmeterSensorParametersOLD(sensor);
            }
            if (type_code == 6)
            {
                ISensor sensor = device as ISensor;
                setPressuremeterSensorParametersOLD(sensor);
            }
            new_device_was_created_ = new_bravobex_device_was_created;
            return device;
        }

        /// <summary>
        /// Reads the G, TK and K floats at offsets 28, 32 and 36.
        /// </summary>
        private void setTensiometerSensorParametersOLD(ISensor sensor)
        {
            if (sensor == null)
                return;
            string uid = getBufferUid(sensor.DataObjectUid);
            if (!_pre_create_info.ContainsKey(uid))
                return;
            CPrepareCreateDeviceInfo cr_info = _pre_create_info[uid];
            if (cr_info == null)
                return;
            int addr = 28;
            float G = cr_info.getDeviceInfoFloat(addr);
            sensor.setCoefficient("G", G);

            addr = 32;
            float TK = cr_info.getDeviceInfoFloat(addr);
            sensor.setCoefficient("TK", TK);

            addr = 36;
            float K = cr_info.getDeviceInfoFloat(addr);
            // A zero K is stored as 1.
            if (K == 0)     // H mitter V
                K = 1;
            sensor.setCoefficient("K", K);
        }

        /// <summary>
        /// Reads G, TK, A, B and C at offsets 28 to 44, 4 bytes apart.
        /// </summary>
        private void setPiezometerSensorParametersOLD(ISensor sensor)
        {
            if (sensor == null)
                return;
            string uid = getBufferUid(sensor.DataObjectUid);
            if (!_pre_create_info.ContainsKey(uid))
                return;
            CPrepareCreateDeviceInfo cr_info = _pre_create_info[uid];
            if (cr_info == null)
                return;
            int addr = 28;
            float G = cr_info.getDeviceInfoFloat(addr);
            sensor.setCoefficient("G", G);

            addr = 32;
            float TK = cr_info.getDeviceInfoFloat(addr);
            sensor.setCoefficient("TK", TK);

            addr = 36;
            float A = cr_info.getDeviceInfoFloat(addr);
            sensor.setCoefficient("A", A);

            addr = 40;
            float B = cr_info.getDeviceInfoFloat(addr);
            sensor.setCoefficient("B", B);

            addr = 44;
            float C = cr_info.getDeviceInfoFloat(addr);
            sensor.setCoefficient("C", C);
        }

        /// <summary>
        /// Same offsets as the piezometer, but the first float is stored under "Offset" instead of
        /// "G".
        /// </summary>
        private void setCrackmeterSensorParametersOLD(ISensor sensor)
        {
            if (sensor == null)
                return;
            string uid = getBufferUid(sensor.DataObjectUid);
            if (!_pre_create_info.ContainsKey(uid))
                return;
            CPrepareCreateDeviceInfo cr_info = _pre_create_info[uid];
            if (cr_info == null)
                return;
            int addr = 28;
            float G = cr_info.getDeviceInfoFloat(addr);
            sensor.setCoefficient("Offset", G);

            addr = 32;
            float TK = cr_info.getDeviceInfoFloat(addr);
            sensor.setCoefficient("TK", TK);

            addr = 36;
            float A = cr_info.getDeviceInfoFloat(addr);
            sensor.setCoefficient("A", A);

            addr = 40;
            float B = cr_info.getDeviceInfoFloat(addr);
            sensor.setCoefficient("B", B);

            addr = 44;
            float C = cr_info.getDeviceInfoFloat(addr);
            sensor.setCoefficient("C", C);
        }

        /// <summary>
        /// Same layout and names as the piezometer set.
        /// </summary>
        private void setPressuremeterSensorParametersOLD(ISensor sensor)
        {
            if (sensor == null)
                return;
            string uid = getBufferUid(sensor.DataObjectUid);
            if (!_pre_create_info.ContainsKey(uid))
                return;
            CPrepareCreateDeviceInfo cr_info = _pre_create_info[uid];
            if (cr_info == null)
                return;
            int addr = 28;
            float G = cr_info.getDeviceInfoFloat(addr);
            sensor.setCoefficient("G", G);

            addr = 32;
            float TK = cr_info.getDeviceInfoFloat(addr);
            sensor.setCoefficient("TK", TK);

            addr = 36;
            float A = cr_info.getDeviceInfoFloat(addr);
            sensor.setCoefficient("A", A);

            addr = 40;
            float B = cr_info.getDeviceInfoFloat(addr);
            sensor.setCoefficient("B", B);

            addr = 44;
            float C = cr_info.getDeviceInfoFloat(addr);
            sensor.setCoefficient("C", C);
        }

        /// <summary>
        /// Gates commands by firmware: only the get-time command is restricted, and it needs major
        /// version 1 or higher.
        /// </summary>
        static private bool isDeviceSupportCommand(IActiveDevice device, int command)
        {
            if (device == null)
                return false;
            int major_ver = 0;
            // An unparsable version leaves 0 and so counts as too old for get-time.
            int.TryParse(device.FirmwareVersion, out major_ver);
            int minor_ver = 0;
            int.TryParse(device.FirmwareRevision, out minor_ver);

            if((int)CommandCode.CMD_CODE_GET_TIME == command &&
                major_ver < 1)
            {
                return false;
            }

            return true;
        }
    }
}

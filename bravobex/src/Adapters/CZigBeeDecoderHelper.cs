/*
 * Static helpers that build outgoing device commands and decode their replies on the device's
 * channel. Each request builder takes the channel type from the device, addresses the message by
 * UID and starts the payload with createCommandHeader(code, 0). It then either sends the message
 * at once through AdaptersOwner and logs a hardware event, or passes it to addMessageToQueue. Each
 * reply decoder finds the sender via getDeviceByHardwareAddress, which resolves
 * message.SenderAddress through the adapter registered for message.ChannelType. It then sets
 * SenderDevice and writes the decoded values onto that device.
 */
using System;

using telrara.Objects;
using telrara.Buses;
using bravobex.Objects;



namespace bravobex.Adapters
{
    public class CZigBeeDecoderHelper: CDecoderHelper
    {


        #region Работа с устройством

        /// <summary>
        /// Returns null when no adapter is registered for the message's channel type; otherwise the
        /// device is looked up by the UID that adapter maps the sender address to.
        /// </summary>
        public static IObject getDeviceByHardwareAddress(IHardwareMessage message)
        {
            String physical_address = message.SenderAddress;

            IHardwareAdapter hardware_adapter = AdaptersOwner.getAdapter(message.ChannelType);
            if (hardware_adapter == null) return null;

            return CHardwareHelper.getDeviceByUID(hardware_adapter.getDeviceUID(physical_address));
        }

        public static void getFirmwareVersion(String uid, Object device, Boolean add_to_queue)
        {
            IHardwareMessage message = new CHardwareMessage();
            message.ChannelType = getChannelType(device);
            message.DestinationDeviceUID = uid;
            // The payload is the command header alone, so this request carries no data.
            message.MessageString = createCommandHeader((Int32)CommandCode.CMD_CODE_GET_FW_VERSION, (Byte)0);
            message.CommandCode = (Int32)CommandCode.CMD_CODE_GET_FW_VERSION;

            // With add_to_queue false, the message goes out only when AdaptersOwner is set; if it
            // is null, nothing is sent or logged.
            if (add_to_queue == false)
            {
                if (AdaptersOwner != null)
                {
                    AdaptersOwner.sendMessageToDeviceControlTimeout(message);

                    String ss = "";
                    IObject dObj = device as IObject;
                    if (dObj != null)
                    {
                        ss = dObj.getName() + ". ";
                    }

                    ss = ss + "Отправлена команда получения версии прошивки";
                    CHardwareEventSender.sendNewHardwareEvent((Int32)MELRILIOHardwareEventCode.SEND_GET_FIRMWARE_COMMAND, device, ss);

                    return;
                }
            }
            else
            {
                addMessageToQueue(uid, device, message);
            }



        }
        public static void getFirmwareVersionResponce(IHardwareMessage message)
        {
            String physical_address = message.SenderAddress;

            //Находим SENDER
            IObject senderObject = getDeviceByHardwareAddress(message);
            IActiveDevice active_device = senderObject as IActiveDevice;

            if (active_device == null) return;

            //Устанавлиливаем 
            message.SenderDevice = active_device;

            String received_string = message.MessageString;
            if (received_string == null) return;
            // At least 8 characters are needed: two 4-hex fields, each passed through rotateBytes
            // before it is parsed as hex.
            if (received_string.Length < 8) return;

            String version_string = AdaptersCommonFunctions.rotateBytes(received_string.Substring(0, 4));
            String revision_string = AdaptersCommonFunctions.rotateBytes(received_string.Substring(4, 4));

            Int32 version = 0;
            Int32 revision = 0;
            // A field that fails to parse stays 0 while the other keeps its parsed value, and the
            // device is updated either way.
            try
            {
                version = Int32.Parse(version_string, System.Globalization.NumberStyles.HexNumber);
                revision = Int32.Parse(revision_string, System.Globalization.NumberStyles.HexNumber);

            }
            catch (ArgumentException ex)
            {
            }
            catch (OverflowException ex)
            {
            }
            catch (FormatException ex)
            {
            }

            // Two-digit formatting: version 3 and revision 10 are stored as "03" and "10" and
            // logged as 03.10.
            active_device.FirmwareVersion = String.Format("{0:00}", version);
            active_device.FirmwareRevision = String.Format("{0:00}", revision);
            active_device.FirmwareVersionSetTime = CHardwareHelper.getHardwareTime();

            // A firmware reply also updates the device's activity time with the ZIG_BEE_CONNECTED
            // state.
            active_device.updateActivityTime(MELRILIOConnectionState.ZIG_BEE_CONNECTED);


            //Запись в лог
            String evt = "";
            IObject obj = active_device as IObject;
            if (obj != null)
            {
                evt = obj.getName() + ". ";
            }
            evt = evt + "Получена версия прошивки: " + String.Format("{0:00}.{1:00}", version, revision);

            CHardwareEventSender.sendNewHardwareEvent((Int32)MELRILIOHardwareEventCode.FIRMWARE_VERSION_RECEIVED, active_device, evt);
        }


        public static void getDeviceTime(String uid, Object device, Boolean add_to_queue)
        {
            IHardwareMessage message = new CActualTimeHardwareMessage();
            message.ChannelType = getChannelType(device);
            message.CommandCode = (Int32)CommandCode.CMD_CODE_GET_TIME;
            // An empty DestinationAddress makes CZigBeeAdapter.sendMessageToDevice look the
            // address up from DestinationDeviceUID.
            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;
            // CommandCode is set before this line because the header is built from it.
            message.MessageString = createCommandHeader(message.CommandCode, 0);

            if (add_to_queue == false)
            {
                if (AdaptersOwner != null)
                {
                    AdaptersOwner.sendMessageToDeviceControlTimeout(message);

                    String ss = "";
                    IObject dObj = device as IObject;
                    if (dObj != null)
                    {
                        ss = dObj.getName() + ". ";
                    }

                    ss = ss + LocalizerBus.getL("GetTimeCommandEvent");
                    CHardwareEventSender.sendNewHardwareEvent((Int32)MELRILIOHardwareEventCode.SEND_GET_TIME_COMMAND, device, ss);
                    return;
                }
            }
            else
            {
                addMessageToQueue(uid, device, message);
            }

        }
        public static void getDeviceTimeResponce(IHardwareMessage message)
        {
            //380001123456
            String received_string = message.MessageString;
            if (received_string == null) return;
            // The first 10 characters hold the device time, which parseTimeString decodes; shorter
            // replies are ignored.
            if (received_string.Length < 10) return;

            // Host time is read before decoding, and the stored difference is device time minus
            // host time: a device at 12:00:30 against a host at 12:00:00 gives +00:00:30.
            DateTime self_time = CHardwareHelper.getHardwareTime();
            DateTime hardware_time = AdaptersCommonFunctions.parseTimeString(received_string.Substring(0, 10));

            // If the sender cannot be resolved, the reply is dropped without an event.
            IActiveDevice device = getDeviceByHardwareAddress(message) as IActiveDevice;
            if (device != null)
            {
                message.SenderDevice = device;

                device.HardwareTimeDifference = hardware_time - self_time;

                String evt = device.getName() + ". " +LocalizerBus.getL("DeviceTimeReceived")+": " + device.HardwareTimeDifference.ToString();
                CHardwareEventSender.sendNewHardwareEvent((Int32)MELRILIOHardwareEventCode.DEVICE_TIME_RECEIVED, device, evt);
            }
        }

        public static void setDeviceTime(String uid, Object device, Boolean add_to_queue)
        {
            IHardwareMessage message = new CActualTimeHardwareMessage();
            message.ChannelType = getChannelType(device);
            message.CommandCode = (Int32)CommandCode.CMD_CODE_SET_TIME;
            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;
            // MessageTemplate holds the header with a {time} placeholder, while MessageString
            // already carries the current hardware time in encodeTimeString form.
            message.MessageTemplate = createCommandHeader((Int32)CommandCode.CMD_CODE_SET_TIME, 0) + "{time}";
            message.MessageString = createCommandHeader((Int32)CommandCode.CMD_CODE_SET_TIME, 0) + AdaptersCommonFunctions.encodeTimeString(CHardwareHelper.getHardwareTime());


            if (add_to_queue == false)
            {
                if (AdaptersOwner != null)
                {
                    AdaptersOwner.sendMessageToDeviceControlTimeout(message);
                    //отсылка сообщений в лог событий
                    String ss = "";
                    IObject dObj = device as IObject;
                    if (dObj != null)
                    {
                        ss = dObj.getName() + ". ";
                    }


                    ss = ss + ". Отправлена команда установки времени.";
                    CHardwareEventSender.sendNewHardwareEvent((Int32)MELRILIOHardwareEventCode.SEND_SET_TIME_COMMAND, device, ss);
                    return;
                }
            }
            else
            {
                addMessageToQueue(uid, device, message);
            }

        }
        public static void setDeviceTimeResponce(IHardwareMessage message)
        {
            //380001123456
            String received_string = message.MessageString;
            if (received_string == null) return;
            if (received_string.Length < 10) return;

            DateTime self_time = CHardwareHelper.getHardwareTime();
            // Decoded the same way as getDeviceTimeResponce; the difference is measured again
            // after the change and logged as DEVICE_TIME_CHANGED.
            DateTime hardware_time = AdaptersCommonFunctions.parseTimeString(received_string.Substring(0, 10));

            IActiveDevice device = getDeviceByHardwareAddress(message) as IActiveDevice;
            if (device != null)
            {
                message.SenderDevice = device;

                device.HardwareTimeDifference = hardware_time - self_time;

                String evt = device.getName() + ". Получено подтверждение изменения времени. Разница времени с хостом: " + device.HardwareTimeDifference.ToString();
                CHardwareEventSender.sendNewHardwareEvent((Int32)MELRILIOHardwareEventCode.DEVICE_TIME_CHANGED, device, evt);
            }
        }


        public static void setDeviceParameter(String uid, Object device, Boolean add_to_queue, Byte parameter_tag, Byte[] value)
        {
            // A null value sends nothing.
            if (value == null) return;

            // The value bytes are turned into hex by arrayToHex and then passed through
            // rotateBytes.
            String val_str = AdaptersCommonFunctions.rotateBytes(AdaptersCommonFunctions.arrayToHex(value, 0, value.Length));


            IHardwareMessage message = new CActualTimeHardwareMessage();
            message.ChannelType = getChannelType(device);
            message.CommandCode = (Int32)CommandCode.CMD_CODE_SET_PARAMETER;
            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;
            // The tag is written as two uppercase hex digits, but the log text below shows it in
            // decimal: tag 16 appears as 10 in the payload and as 16 in the event.
            message.MessageString = createCommandHeader(message.CommandCode, 0) + parameter_tag.ToString("X2") + val_str;


            if (add_to_queue == false)
            {
                if (AdaptersOwner != null)
                {
                    AdaptersOwner.sendMessageToDeviceControlTimeout(message);
                    //отсылка сообщений в лог событий
                    String ss = "";
                    IObject dObj = device as IObject;
                    if (dObj != null)
                    {
                        ss = dObj.getName() + ". ";
                    }


                    ss = ss + "Отправлена команда установки параметра (tag=" + parameter_tag.ToString() + "; value=" + val_str + "  )";
                    CHardwareEventSender.sendNewHardwareEvent((Int32)MELRILIOHardwareEventCode.SEND_SET_DEVICE_PARAMETER_COMMAND, device, ss);
                    return;
                }
            }
            else
            {
                addMessageToQueue(uid, device, message);
            }
        }

        public static void getDeviceParameter(String uid, Object device, Boolean add_to_queue, Byte parameter_tag)
        {
            IHardwareMessage message = new CActualTimeHardwareMessage();
            message.ChannelType = getChannelType(device);
            message.CommandCode = (Int32)CommandCode.CMD_CODE_GET_PARAMETER;
            message.DestinationAddress = "";
            message.DestinationDeviceUID = uid;
            // Same layout as setDeviceParameter without the value: the header plus the tag in two
            // hex digits.
            message.MessageString = createCommandHeader(message.CommandCode, 0) + parameter_tag.ToString("X2");


            if (add_to_queue == false)
            {
                if (AdaptersOwner != null)
                {
                    AdaptersOwner.sendMessageToDeviceControlTimeout(message);
                    //отсылка сообщений в лог событий
                    String ss = "";
                    IObject dObj = device as IObject;
                    if (dObj != null)
                    {
                        ss = dObj.getName() + ". ";
                    }


                    ss = ss + "Отправлена команда чтения параметра (tag=" + parameter_tag.ToString() + ")";
                    CHardwareEventSender.sendNewHardwareEvent((Int32)MELRILIOHardwareEventCode.SEND_GET_DEVICE_PARAMETER_COMMAND, device, ss);
                    return;
                }
            }
            else
            {
                addMessageToQueue(uid, device, message);
            }
        }
        public static void addMessageToQueue(String uid, Object device, IHardwareMessage message)
        {
        }
        #endregion


    }
}

/*
 * Decodes incoming hardware messages, either textual hex frames or binary payloads, and turns them
 * into device actions such as authorization, ping handling and per-device decoding. Decode picks a
 * path for each message. String frames are checked against their trailing 4-character CRC and
 * stripped of their 4-character header, then go to executeOperation, which runs the optional
 * external hook first and then dispatches by operation code. Authorization requests (codes 1 and
 * 2) build and send a reply through the channel's adapter, then register or update the device, its
 * route and its controller settings. Most other codes resolve the sender device and pass the
 * message to the device-specific decoder from getDecoderForDevice. A timer clears the two message
 * counters every 30 seconds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using telrara.Buses;
using telrara.Executors;
using telrara.Objects;
using bravobex.Objects;
using System.Timers;

namespace bravobex.Adapters
{
    public class MELRILIOHardwareMessageDecoder : CHardwareMessageDecoder
    {
        public MELRILIOHardwareMessageDecoder()
        {
            // The Igla decoder is the only specific decoder registered here. getDecoderForDevice
            // returns it for every IObjectController.
            _igla_decoder = new CIglaDecoder();
            _specific_decoders = new List<IHardwareMessageDecoder>();
            _specific_decoders.Add(_igla_decoder);
			
			// Interval is in milliseconds, so the counters are cleared every 30 seconds. Setting
			// Enabled starts the timer as soon as the decoder is constructed.
			_check_status_timer = new Timer();
            _check_status_timer.Interval = 30000;
            _check_status_timer.Elapsed += _check_status_timer_Elapsed;
            _check_status_timer.Enabled = true;

		
        }

		/// <summary>
		/// Starts a new counting window: both the received-message and accepted-message counters go
		/// back to zero.
		/// </summary>
		private void _check_status_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _command_to_decode = 0;
            _correct_commands_count = 0;
        }
        #region IHardwareMessageDecoder int

        /// <summary>
        /// Returns false only for a null message. A message with a CommandCode, a binary payload or
        /// a string frame returns whatever its path returns, so a string frame that fails header or
        /// CRC checks also yields false.
        /// </summary>
        public override Boolean Decode(IHardwareMessage message)
        {
            if (message == null)
                return false;
            IHardwareMessage reply_to_message = message;
            // Every non-null message is counted here, before anything is known about whether it is
            // valid.
            _command_to_decode++;

            // A message that already carries a command code is dispatched here and is not decoded
            // again below.
            if (message.CommandCode > 0)
            {
                executeOperation(message.CommandCode, reply_to_message);
                return true;
            }
            if (message.MessageData != null)
                return DecodeBinaryData(message);

            return DecodeStringData(message);

        }

        #endregion

        #region decoding

        /// <summary>
        /// Expects a hex frame laid out as 2 chars operation code, 2 chars flags, payload, then 4
        /// chars CRC. For example "0100" + payload + CRC gives operation 1 and flags 0. The message
        /// string is modified in place, so callers see only the payload afterwards.
        /// </summary>
        Boolean DecodeStringData(IHardwareMessage decoding_message)
        {
            int oper_code = getOperationCode(decoding_message);
            if (oper_code < 0)
                return false;

            int flags = getFlags(decoding_message);

            if (flags < 0)
                return false;
            //проверка CRC16
            String crc = getCRC(decoding_message);
            crc = AdaptersCommonFunctions.rotateBytes(crc);
            // The CRC is cut off before recomputing so the check covers the header and payload
            // only. This trimming stays on the message even when the frame is then rejected.
            removeSymbolsFromEnd(decoding_message, 4);
            String new_crc = AdaptersCommonFunctions.getCRCString(decoding_message.MessageString);
            if (crc != new_crc)
            {
                // The first CRC mismatch creates the CRCControlEnable setting with a default of
                // true. When it is later set to false, frames with a bad CRC are accepted and
                // processed as usual.
                if (!ConfigBus.isParameterExists("CRCControlEnable"))
                    ConfigBus.setParameter("CRCControlEnable",true);
                if (ConfigBus.getParameter<bool>("CRCControlEnable"))
                return false;
            }
            // Counts only frames that passed the CRC check, or were let through because CRC
            // control is off.
            _correct_commands_count++;

            decoding_message.CommandCode = oper_code;

            decoding_message.Flags = flags;
         
            
            // Strips the operation code and flags so handlers such as autorizationRequest receive
            // the payload from offset 0.
            removeSymbols(decoding_message, 4);
           
            executeOperation(oper_code, decoding_message);
            return true;
        }

        Boolean DecodeBinaryData(IHardwareMessage decoding_message)
        {
            // _coral_decoder is never assigned in this class, so binary messages are passed on
            // only when it is set.
            if (_coral_decoder != null && _coral_decoder.Decode(decoding_message))
                _correct_commands_count++;
            return true;
        }

        #endregion

        #region private 

        /// <summary>
        /// Parses the first two characters as hex, giving 0..255. For example "83..." gives 0x83 =
        /// 131. A null message or string, fewer than 2 chars, or non-hex characters all give -1.
        /// </summary>
        Int32 getOperationCode(IHardwareMessage message)
        {

            if (message == null)
                return -1;
            string str = message.MessageString;
            if (str == null)
                return -1;
            if (str.Length < 2)
                return -1;
            int operational_code = -1;
            try
            {
                operational_code = Int32.Parse(str.Substring(0, 2), NumberStyles.HexNumber);
            }
            catch (ArgumentException e)
            {

            }
            catch (FormatException e)
            {

            }

            return operational_code;
        }

        /// <summary>
        /// Same as getOperationCode, but for characters 2 and 3. It needs at least 4 characters and
        /// returns -1 on any failure.
        /// </summary>
        Int32 getFlags(IHardwareMessage message)
        {
            if (message == null)
                return -1;
            string str = message.MessageString;
            if (str == null)
                return -1;
            if (str.Length < 4)
                return -1;
            int flags = -1;
            try
            {
                flags = Int32.Parse(str.Substring(2, 2), NumberStyles.HexNumber);
            }
            catch (ArgumentException e)
            {

            }
            catch (FormatException e)
            {

            }

            return flags;
        }

        /// <summary>
        /// Returns the last four characters, or an empty string if the message or string is null or
        /// shorter than 4. An empty result is then compared against the computed CRC like any other
        /// value.
        /// </summary>
        String getCRC(IHardwareMessage message)
        {
            if (message == null)
                return "";
            string str = message.MessageString;
            if (str == null)
                return "";
            if (str.Length < 4)
                return "";
            return str.Substring(str.Length - 4);
        }

        /// <summary>
        /// Cuts count characters from the start. When count exceeds the length, the string becomes
        /// empty rather than throwing.
        /// </summary>
        void removeSymbols(IHardwareMessage message, int count)
        {
            if (message == null)
                return;
            if (message.MessageString == null)
                return;
            if (count > message.MessageString.Length)
            {
                message.MessageString = "";
                return;
            }

            message.MessageString = message.MessageString.Remove(0, count);
        }

        /// <summary>
        /// Cuts count characters from the end. When count equals or exceeds the length, the string
        /// becomes empty. For example, a 4-char string with count 4 becomes "".
        /// </summary>
        void removeSymbolsFromEnd(IHardwareMessage message, int count)
        {
            if (message == null)
                return;
            if (message.MessageString == null)
                return;
            int all_count = message.MessageString.Length;
            if (count >= all_count)
            {
                message.MessageString = "";
                return;
            }

            message.MessageString = message.MessageString.Remove(all_count - count, count);
        }

        /// <summary>
        /// A hook set with setOnDeviceMessage sees the message first and can claim it by returning
        /// true. Codes 1, 2 and 3 are handled before any device UID is needed. Every later code
        /// requires the sender UID to be resolvable, or the message is dropped.
        /// </summary>
        void executeOperation(int operation_code, IHardwareMessage message)
        {
            if (message == null)
                return;

            if (_on_device_message != null)
            {
                if (_on_device_message(message))
                    return;
            }

            if (operation_code == 1) //Запрос на авторизацию устройства
            {
                autorizationRequest(message);
                return;
            }
            if (operation_code == 2) //Запрос на авторизацию устройства
            {
                autorizationRequest(message);
                return;
            }

            if (operation_code == 3) //Ответ на ping
            {
                pingResponse(message);
                return;
            }


            // When the message has no UID, the UID is looked up from the channel adapter by sender
            // hardware address and stored back on the message for later handlers.
            string uid = message.SenderDeviceUID;

            if (String.IsNullOrWhiteSpace(uid))
            {
                var adapter = AdaptersOwner.getAdapter(message.ChannelType);
                if (adapter == null)
                    return;
                string hardware_address = message.SenderAddress;
                uid = adapter.getDeviceUID(hardware_address);
                message.SenderDeviceUID = uid;
            }

            if (String.IsNullOrEmpty(uid))
                return;

            // This check comes before the ">= 0x40" branch, so 0x83 never reaches the
            // device-specific decoder.
            if (operation_code == 0x83)
            {
                pingResponseFromDevice(message);
                return;
            }

            // Codes 4, 5 and 8 first go through a CZigBeeDecoderHelper response handler and are
            // then also passed to the device decoder.
            if (operation_code == 4)
            {
                CZigBeeDecoderHelper.getFirmwareVersionResponce(message);
                executeSpecificOperation(operation_code, message);
                return;
            }

            if (operation_code == 5)
            {
                CZigBeeDecoderHelper.setDeviceTimeResponce(message);
                executeSpecificOperation(operation_code, message);
                return;
            }
            if (operation_code == 6)
            {
                executeSpecificOperation(operation_code, message);
                return;
            }

            if (operation_code == 7)

            {
                executeSpecificOperation(operation_code, message);
                return;
            }

            if (operation_code == 8)
            {
                CZigBeeDecoderHelper.getDeviceTimeResponce(message);
                executeSpecificOperation(operation_code, message);
                return;
            }

            // Any code from 0x40 up, except 0x83, goes to the device decoder. Codes 9 through 0x3F
            // are silently ignored.
            if (operation_code >= 0x40)
            {
                executeSpecificOperation(operation_code, message);
                return;
            }
        }

        /// <summary>
        /// Uses the device already attached to the message, or else looks it up by hardware
        /// address. Its activity time is refreshed before the decoder is chosen, so even devices
        /// with no specific decoder are marked as active.
        /// </summary>
        void executeSpecificOperation(int operation_code, IHardwareMessage message)
        {
            var device = message.SenderDevice as IActiveDevice;
            if (device == null)
            {
                device = CZigBeeDecoderHelper.getDeviceByHardwareAddress(message) as IActiveDevice;
            }
            if (device == null)
                return;


            device.updateActivityTime(MELRILIOConnectionState.ZIG_BEE_CONNECTED);
            message.SenderDevice = device;
            var decoder = getDecoderForDevice(device);
            if (decoder == null)
                return;
            decoder.Decode(message);

        }

        /// <summary>
        /// Payload must be exactly 26 hex chars: 16 UID, 4 serial, 2 group, 2 device type, 2 device
        /// code. Code 1 answers "00" (allowed) or "01" (denied). Code 2, when allowed, also assigns
        /// a free hardware address and sends it back. Only types "01", "02" and "05" get any reply.
        /// The reply goes to the address the request came from, captured before SenderAddress may
        /// be replaced.
        /// </summary>
        void autorizationRequest(IHardwareMessage message)
        {
          
            int operation_code = message.CommandCode;
            string hardware_adress = message.SenderAddress;

            String message_string = message.MessageString;

            if (message_string == null)
                return;
            if (message_string.Length != 26)
                return;
            int current_position = 0;
            string uid = message_string.Substring(current_position, 16);
            current_position += 16;
            uid = AdaptersCommonFunctions.rotateBytes(uid);

            message.SenderDeviceUID = uid;

            String serial_number_string = message_string.Substring(current_position, 4);
            current_position += 4;
            serial_number_string = AdaptersCommonFunctions.rotateBytes(serial_number_string);

            Int32 serial_number = 0;
            // A failed hex parse leaves the serial at 0. The value is then zero-padded to five
            // digits, for example 258 becomes "00258".
            Int32.TryParse(serial_number_string, NumberStyles.HexNumber, null, out serial_number);

            serial_number_string = String.Format("{0:00000}", serial_number);

            String group_number_string = message_string.Substring(current_position, 2);
            current_position += 2;

            String device_type_string = message_string.Substring(current_position, 2);
            current_position += 2;

            String device_code_string = message_string.Substring(current_position, 2);
            current_position += 2;

            if (device_type_string != "01" && device_type_string != "02" && device_type_string != "05")
                return;

            Boolean is_autorization_allowed = false;
            // A UID in the custom list is authorized without asking CDecoderHelper.
            if (_custom_autorization_devices != null && _custom_autorization_devices.Contains(uid))
                is_autorization_allowed = true;
            else
                is_autorization_allowed = CDecoderHelper.isAutorizationAllowed(uid, serial_number_string, group_number_string, device_type_string, device_code_string);



            Boolean send_responce_immediately = true;
            int responceCode = 0;
            // Response code 1 in the command header marks a refusal. The same code is used for
            // both operation 1 and operation 2.
            if (!is_autorization_allowed)
                responceCode = 1;


            String data = String.Empty;
            if (operation_code == 0x01)
            {
                data = (is_autorization_allowed ? "00" : "01");
                send_responce_immediately = true;
            }
            else if (operation_code == 0x02)
            {
                if (is_autorization_allowed)
                {
                    var adapter_timer = AdaptersOwner.getAdapter(message.ChannelType);
                    if (adapter_timer == null)
                        return;
                    // The adapter allocates the new address for this UID. If it has none free, no
                    // reply is sent and the device stays unregistered.
                    string free_number = adapter_timer.getFreeHardwareAddress(uid);
                    if (String.IsNullOrWhiteSpace(free_number))
                        return;
                    // From here the message carries the newly assigned address, which
                    // setDeviceAddress binds to the UID further down.
                    message.SenderAddress = free_number;

                    data = AdaptersCommonFunctions.rotateBytes(uid).Substring(0, 14) + free_number;

                }
                else
                    data = "01";

                // For operation 2 the controller is not told it can exchange immediately.
                // readyToExchange is skipped below.
                send_responce_immediately = false;

            }

            IHardwareMessage reply_message = new CHardwareMessage();
            reply_message.CommandCode = operation_code;
            reply_message.ChannelType = message.ChannelType;
            reply_message.DestinationAddress = hardware_adress;
            reply_message.MessageString = CDecoderHelper.createCommandHeader(operation_code, responceCode) + data;
            var adapter = AdaptersOwner.getAdapter(message.ChannelType);
            if (adapter == null)
                return;


            adapter.sendMessageToDevice(reply_message);

            // Refused devices get the reply but are not registered, announced or routed.
            if (!is_autorization_allowed)
                return;

            adapter.setDeviceAddress(message.SenderAddress, uid);
            var device_timer = parseDeviceInfo(message_string) as IActiveDevice;
            string description = LocalizerBus.getL("Autorization") + ": ";
            if (device_timer != null)
                description += device_timer.getName();
            // Raised even when parseDeviceInfo returned null. In that case the description holds
            // only the localized prefix.
            CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.AUTORIZATION, device_timer, description);

            fillRouteTable(adapter, device_timer);

            if (device_timer is IObjectControllerBase)
            {
                IObjectControllerBase controller = device_timer as IObjectControllerBase;
                if (controller != null)
                {
                    controller.IsFirstCycle = true;

                    // Interface type is set only for the exact channel names "ZIGBee" and "CAN".
                    // Any other channel leaves the previous value.
                    if (adapter.ChannelType == "ZIGBee")
                        controller.HostInterfaceType = MELRILIOInterfaceType.ZIGBEE;
                    else if (adapter.ChannelType == "CAN")
                        controller.HostInterfaceType = MELRILIOInterfaceType.CAN;

                    if (controller is IObjectController)
                    {
                        CIglaDecoder controller_decoder = _igla_decoder as CIglaDecoder;
                        // If the Igla decoder rejects the controller's timeslot, the method stops
                        // here, so readyToExchange and the custom authorization callback are both
                        // skipped.
                        if (controller_decoder != null && !controller_decoder.checkDeviceTimeslot(controller as IObjectController))
                            return;
                        if (send_responce_immediately == true)
                            CIglaDecoder.readyToExchange(controller as IObjectController);
                        
                    }
                }
            }

            if (_on_custom_autorization != null)
                _on_custom_autorization(device_timer);

        }

        /// <summary>
        /// Asks the adapter which node routes this device. When a router UID is reported, the
        /// device is removed from its old router's client list and added to the new one. If no
        /// router UID comes back, the existing link is left as is. If the UID is not a known
        /// controller, Router becomes null.
        /// </summary>
        void fillRouteTable(IHardwareAdapter adapter, IActiveDevice device)
        {
            if (adapter == null)
                return;
            IObjectControllerBase controller = device as IObjectControllerBase;
            if (controller == null)
                return;
            string device_uid = device.DeviceUID;
            string router_uid = "";
            string hardware_address = "";
            adapter.getRouterNode(device_uid, out router_uid, out hardware_address); 
            if (String.IsNullOrEmpty(router_uid))
                return;
            var router = CHardwareHelper.getDeviceByUID (router_uid) as IObjectControllerBase;
            if (controller.Router != null)
            {
                IObjectControllerBase remove_router = controller.Router as IObjectControllerBase;
                if (remove_router != null)
                    remove_router.removeRouterClient (device);
            }
            if (router != null)
                router.addRouterClient(device);
			controller.Router = router;


        }

        /// <summary>
        /// Reads the same 26-char layout as autorizationRequest. An existing device with that UID
        /// is updated in place. Otherwise a new device is created from group, type and code, named
        /// DefaultName plus "_" plus the padded serial (for example "..._00258"), parented and
        /// added to the predefined model. Hex fields that fail to parse become 0. Views are
        /// refreshed whenever a device is returned.
        /// </summary>
        IObject parseDeviceInfo(String message_string)
        {
            if (message_string == null)
                return null;
            if (message_string.Length < 26)
                return null;

            string uid = message_string.Substring(0, 16);
            uid = AdaptersCommonFunctions.rotateBytes(uid);

            String serial_number_string = message_string.Substring(16, 4);
            serial_number_string = AdaptersCommonFunctions.rotateBytes(serial_number_string);
            int serial_number = 0;
            Int32.TryParse(serial_number_string, NumberStyles.HexNumber, null, out serial_number);
            serial_number_string = String.Format("{0:00000}", serial_number);

            String group_number_string = message_string.Substring(20, 2);
            int group_number = 0;
            Int32.TryParse(group_number_string, NumberStyles.HexNumber, null, out group_number);
            String device_type_string = message_string.Substring(22, 2);
            int device_type = 0;
            Int32.TryParse(device_type_string, NumberStyles.HexNumber, null, out device_type);
            String device_code_string = message_string.Substring(24, 2);
            int device_code = 0;

            Int32.TryParse(device_code_string, NumberStyles.HexNumber, null, out device_code);

            var device_obj = CHardwareHelper.getDeviceByUID(uid) as IActiveDevice;
            if (device_obj != null)
            {
                device_obj.SerialNumber = serial_number_string;
                device_obj.GroupNumber = group_number;
                device_obj.TypeNumber = device_type;
                device_obj.CodeNumber = device_code;
                device_obj.ConnectionState = MELRILIOConnectionState.ZIG_BEE_CONNECTED;
                device_obj.updateActivityTime(MELRILIOConnectionState.ZIG_BEE_CONNECTED);
                sendUpdateViewsMessage();
                return device_obj;

            }

            var device = CHardwareHelper.createDevice(group_number, device_type, device_code, uid) as IActiveDevice;
            if (device != null)
            {
                device.DeviceUID = uid;
                device.SerialNumber = serial_number_string;
                device.GroupNumber = group_number;
                device.TypeNumber = device_type;
                device.CodeNumber = device_code;

                String device_name = device.DefaultName + "_" + serial_number_string;
                device.setName(device_name);
                device.ConnectionState = MELRILIOConnectionState.ZIG_BEE_CONNECTED;
                device.updateActivityTime(MELRILIOConnectionState.ZIG_BEE_CONNECTED);
                CHardwareHelper.findAndSetParent(device);

                device.addToPredefinedModel();


                sendUpdateViewsMessage();
            }


            return device;
        }

        /// <summary>
        /// Handles code 3 for devices found by hardware address. It refreshes the informational
        /// activity time, raises a PING_RESPONCE event and resets the pending ping-attempt counter
        /// to 0, so ping tracking starts over.
        /// </summary>
        void pingResponse(IHardwareMessage message)
        {
            IActiveDevice device = CZigBeeDecoderHelper.getDeviceByHardwareAddress(message) as IActiveDevice;
            if (device != null)
            {
                device.updateInformationalActivityTime(MELRILIOConnectionState.ZIG_BEE_CONNECTED);
                string description = device.getName() + ": Ответ на Ping";
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.PING_RESPONCE, device, description);

                //обнуление счётчика попыток запроса
                IActiveDevice active_device = device as IActiveDevice;
                if (active_device != null)
                {
                    var ectended_state = active_device.getExtendedState() as IOCExtendedState;
                    if (ectended_state != null && ectended_state.PingAttempt > 0)
                    {
                        ectended_state.PingAttempt = 0;
                    }
                }

            }
        }
        void pingResponseFromDevice(IHardwareMessage message)
        {
        }

        #endregion

        #region IHardwareDecoder int

        /// <summary>
        /// Only IObjectController devices get a decoder, the Igla one. Every other device gets
        /// null, and executeSpecificOperation then drops its message.
        /// </summary>
        public override IHardwareMessageDecoder getDecoderForDevice(object device)
        {
            if (device is IObjectController)   //контроллер
                return _igla_decoder;

            return null;
        }
        #endregion

        #region public
        /// <summary>
        /// The list is kept by reference, so later changes to it by the caller affect
        /// authorization. Null disables the bypass.
        /// </summary>
        public void setCustomAutorizationDevices(List<string> uids)
        {
            _custom_autorization_devices = uids;
        }
        /// <summary>
        /// Called after a successful authorization with the device object, which may be null,
        /// unless the timeslot check stopped the process.
        /// </summary>
        public void setOnAutorization(Action <object> on_autorization)
        {
            _on_custom_autorization = on_autorization;
        }
        /// <summary>
        /// Pass null to remove the hook. A hook returning false lets normal dispatch continue.
        /// </summary>
        public void setOnDeviceMessage(Func<IHardwareMessage, bool> on_message)
        {
            _on_device_message = on_message;
        }

		IHardwareMessageDecoder _coral_decoder;
		
        IHardwareMessageDecoder _igla_decoder;
        IHardwareMessageDecoder _osminog_decoder;
        IHardwareMessageDecoder _osminog_registrator_decoder;
        IHardwareMessageDecoder _router_decoder;
        IHardwareMessageDecoder _murena_decoder;
        IHardwareMessageDecoder _control_platform_decoder;

        /// <summary>
        /// Number of non-null messages passed to Decode since the last timer reset.
        /// </summary>
        int _command_to_decode;
        /// <summary>
        /// Number of messages accepted in the same window: frames past the CRC step, plus binary
        /// messages the Coral decoder accepted.
        /// </summary>
        int _correct_commands_count;
        private Timer _check_status_timer;
        List<String> _custom_autorization_devices;
        Action<object> _on_custom_autorization;
        Func<IHardwareMessage, bool> _on_device_message;
        #endregion
    }

}

/*
 * Drives a ZigBee modem over a serial port with queued AT commands and turns the modem's
 * unsolicited output into adapter events. enableHost opens the port and loads the network key and
 * channel mask from configuration. It then queues a startup sequence that leaves any current
 * network, writes the S-registers and sends AT+EN, whose answer onPanCreated turns into the
 * published PAN state. Incoming text is split by the command markers: UCAST lines become hardware
 * messages, NEWNODE lines fill a node cache keyed by EUI64 that getRouterNode reads, and ACK and
 * NACK lines feed the delivery counters. A 10-second watchdog compares activity timestamps and
 * falls back to resetHost or to a full disable/enable cycle.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.IO.Ports;
using System.Threading;
using telrara.Buses;
using telrara.Objects;

using bravobex.Adapters;
using bravobex.Objects;
using telrara.Executors;

namespace bravobex.Adapters
{
    public class CZigBeeAdapter : CModemAdapter
    {

        /// <summary>
        /// Old and new register passwords: ATS0C sends new:old, and the new one is appended after a
        /// colon to every other S-register write in enableHost.
        /// </summary>
        private String _old_register_pass = "password";
        private String _register_pass = "password";
        /// <summary>
        /// Default network key; it only seeds the ZigBeeNetworkKey setting when that setting is
        /// missing, and enableHost then replaces it with the configured value.
        /// </summary>
        private String _link_key = "01234567890123456789012345678901";
        /// <summary>
        /// Default mask; it only seeds the ChannelMask setting, which enableHost then reads back
        /// into this field.
        /// </summary>
        private String _channel_mask = "FFFF";
        /// <summary>
        /// Watchdog that runs _check_state_timer_Elapsed every 10 s; enableHost and resetHost arm
        /// it and disableHost stops it.
        /// </summary>
        private System.Timers.Timer _check_state_timer;


        /// <summary>
        /// Latest NEWNODE entry per 16-character EUI64; onNewNode writes it and getUidByNodeID
        /// scans it, both while holding a lock on the dictionary itself.
        /// </summary>
        private IDictionary<String, CZigBeeNodeDescriptor> _zigbee_nodes_cache;


        public override void Initialize()
        {
            // This channel type is copied into every received message, and CZigBeeDecoderHelper
            // uses it to find this adapter again.
            ChannelType = "ZIGBee";

            _com_port_name_config_setting = "ZigBeeModemComPortName";
            _com_port_baud_rate_config_setting = "ZigBeeModemComPortBaudRate";
            _com_port_logging_config_setting = "ZigBeeModemComPortLogging";
            


            base.Initialize();

            // The timer is created disabled (the System.Timers default); only enableHost or
            // resetHost start it.
            _check_state_timer = new System.Timers.Timer();
            _check_state_timer.Interval = 10000;
            _check_state_timer.Elapsed += new ElapsedEventHandler(_check_state_timer_Elapsed);


            _zigbee_nodes_cache = new Dictionary<String, CZigBeeNodeDescriptor>();

            // onObjectDelete drops the device address of any deleted registrator.
            MessageBus.subscribeToMessage((int)telrara.Info.MessageCode.OBJECT_WAS_DELETED, onObjectDelete);
        }

        private void parse1()
        {
            String s = "SR:00,000D6F0000D59D25,337E\r\n" +
                "\r\n" +
                "SR:00,000D6F0000D59D25,337E\r\n" +
                "\r\n" +
                "\r\n" +
                "UCAST:000D6F0000D59D25,08=C90057E0\r\n" +
                "\r\n";

            parseIncomingString(s);

        }

        private void parse2()
        {
            String s = "\r\n" +
                "UCAST:000D6F0000D59D25,06=83FEE1\r\n" +
                "\r\n\r\n";

            parseIncomingString(s);

        }

        private void parse3()
        {
            String s = "\r\n" +
                "AT+UCAST:000D6F0000D59D25,03FF41\r\n" +
                "\r\n" +
                "SEQ:40\r\n" +
                "\r\n" +
                "OK\r\n";

            parseIncomingString(s);

        }




        public override void enableHost()
        {
            // Commands left from a previous session are discarded, so the startup sequence below
            // is what runs next.
            clearCommandQueue();

            // All watchdog timestamps start at now, so the first ticks after a restart do not see
            // the previous session's gaps and restart again at once.
            _last_message_to_decoder = DateTime.Now;
            _last_response_labels = DateTime.Now;
            _last_message_to_decoder = DateTime.Now;
            _last_success_message_decoding = DateTime.Now;

            _last_adapter_ready_time = DateTime.Now;

            _last_zero_message_counter = DateTime.Now;
            // Delivery counters start from zero for the new session.
            _acked_message = 0;
            _nacked_message = 0;
            _sended_message = 0;


            // Clears any sending lock left over; the watchdog treats a lock held longer than 20 s
            // as stuck.
            lockSendMessages(false);

            if (!isOpen())
            {

                try
                {
                    open();

                    // Shows restart progress; onPanCreated or onAtTimeout hides it again.
                    MessageBus.sendMessage((int)MELRILIOMessageCode.SHOW_PROGRESS, (Int32)(HardwareHostWaitKind.WAIT_KIND_RESTART));

                }
                catch (Exception ex)
                {

                    // The open failed: listeners are told the connection state changed and the
                    // progress is hidden. The watchdog is not armed on this path, so the adapter
                    // stays idle until it is enabled again.
                    MessageBus.sendMessage((int)MELRILIOMessageCode.CONNECTION_STATE_CHANGED, this);

                    MessageBus.sendMessage((int)MELRILIOMessageCode.HIDE_PROGRESS, (Int32)(HardwareHostWaitKind.WAIT_KIND_RESTART));

                    return;
                }

            }

            // A missing setting is first seeded with the current default, so the read on the next
            // line always finds a value.
            if (!ConfigBus.isParameterExists("ZigBeeNetworkKey")) ConfigBus.setParameter("ZigBeeNetworkKey", _link_key);
            _link_key = ConfigBus.getParameter<String>("ZigBeeNetworkKey");

            if (!ConfigBus.isParameterExists("ChannelMask")) ConfigBus.setParameter("ChannelMask", _channel_mask);
            _channel_mask = ConfigBus.getParameter<String>("ChannelMask");



            // Incoming text is parsed only between enableHost and disableHost.
            _enable_message_parsing = true;

            //Задаем команды для старта
            addATCommand("ATI", 1, true, null, onAtTimeout);
            // Queued in this order: ATI with onAtTimeout attached, ATZ, ATS30, AT+DASSL finished
            // by onLeftPan, the register writes, and last AT+EN, whose answer onPanCreated reads.
            addATCommand("ATZ");
            addATCommand("ATS30=0");
            addATCommand("AT+DASSL", 0, true, onLeftPan, null);
            // Each register write has the form value:password; with a channel mask of FFFF the
            // last one reads ATS00=FFFF: followed by the register password.
            addATCommand("ATS0C=" + _register_pass + ":" + _old_register_pass);
            addATCommand("ATS09=" + _link_key + ":" + _register_pass);
            addATCommand("ATS0A=0014:" + _register_pass);
            addATCommand("ATS00=" + _channel_mask + ":" + _register_pass);
            // AT+EN is queued after the key and mask writes, so the network is formed only after
            // they are written.
            addATCommand("AT+EN", 3, true, onPanCreated, null);

            


            // The watchdog is armed only after the whole startup sequence is queued.
            _check_state_timer.Enabled = true;

        }

        public override void disableHost()
        {
            // The timer is stopped first, so no watchdog tick runs against a port that is being
            // closed.
            _check_state_timer.Enabled = false;
            
            //очищаем очередь команд
            clearCommandQueue();

            _enable_message_parsing = false;

            // AT+DASSL is queued only while the port is open, right before close(); nothing here
            // waits for its answer.
            if (isOpen())
            {
                addATCommand("AT+DASSL");
                close();
            }



            // The PAN descriptor is cleared whatever the modem answered, and PAN_STATE_CHANGED
            // tells listeners to read it again.
            ParameterBus.setParameter("pan_descriptor", null);

            MessageBus.sendMessage((int)MELRILIOMessageCode.PAN_STATE_CHANGED, this);


        }

        public override void restoreHost()
        {
            // Only reopens the port; no commands, timestamps or timer are touched.
            if (!isOpen()) open();
        }

        /// <summary>
        /// A lighter recovery than disable/enable: no network rebuild, just a queue clear, ATI and
        /// ATZ, with the watchdog re-armed. The time of the last message to the decoder is reset to
        /// now, so the watchdog does not reset again on every tick while no device sends.
        /// </summary>
        public void resetHost()
        {
            clearCommandQueue();

            _last_message_to_decoder = DateTime.Now;

            _acked_message = 0;
            _nacked_message = 0;
            _sended_message = 0;
            lockSendMessages(false);

            if (!isOpen())
            {
                open();
            }

            // Unlike the ATI in enableHost, this one has no timeout callback attached.
            addATCommand("ATI", 3, true);
            addATCommand("ATZ");
            _check_state_timer.Enabled = true;


        }

        public override bool canResolveUID(String device_uid)
        {
            // Only UIDs already present in _device_address_table resolve.
            if (_device_address_table.ContainsKey(device_uid)) return true;
            return false;
        }

        /// <summary>
        /// Returns true for any string, whether it is a ZigBee short address or an EUI64.
        /// </summary>
        public override bool canResolveHardwareAddress(String device_address)
        {
            //device_address может быть как ZigBettAdress , так и EUI64

            return true;
        }


        /// <summary>
        /// Finds the router a device joined through, in this chain: UID, then physical address,
        /// then the cached NEWNODE entry, then its ParentNodeID, then the UID of the cached node
        /// with that ID. Both outputs stay empty when the address or cache entry is missing.
        /// router_uid alone stays empty when the parent node is not cached.
        /// </summary>
        public override void getRouterNode(String device_uid, out String router_uid, out String router_node_id)
        {
            router_uid = "";
            router_node_id = "";


            String physical_address = getDevicePhysicalAddress(device_uid);

            if (String.IsNullOrEmpty(physical_address)) return;
            if (!_zigbee_nodes_cache.ContainsKey(physical_address)) return;

            CZigBeeNodeDescriptor zigbee_node_descriptor = _zigbee_nodes_cache[physical_address];
            if (zigbee_node_descriptor == null) return;

            router_node_id = zigbee_node_descriptor.ParentNodeID;
            router_uid = getUidByNodeID(router_node_id);
        }

        protected override void setCommandMarkersList()
        {
            // UCAST lines use a dedicated marker class whose handler is onUcastReceive.
            addCommandMarker(new CUcastCommandMarker(onUcastReceive));
            addCommandMarker("\r\nLeftPAN\r\n", "", onLeftPanMessage, false);
            // The second argument has the shape of the payload the handler parses: a 4-hex node
            // ID, a 16-hex EUI64 and a 4-hex parent ID, the same fields CZigBeeNodeDescriptor
            // reads.
            addCommandMarker("\r\nNEWNODE:", "0000,0000000000000000,0000\r\n", onNewNode, true);
            // FFD and SINK lines get a marker but no handler of their own.
            addCommandMarker("\r\nFFD:", "0000000000000000,0000\r\n", true);
            addCommandMarker("\r\nSINK:", "0000000000000000,0000\r\n", true);
            addCommandMarker("\r\nJPAN:", "00,0000,0000000000000000\r\n", onJoinNetwork, true);
            addCommandMarker("\r\nSEQ:", "00\r\n", onSeqMessage, true);
            addCommandMarker("\r\nACK:", "00\r\n", onAckMessage, true);
            addCommandMarker("\r\nNACK:", "00\r\n", onNackMessage, true);


            base.setCommandMarkersList();
        }



        

        /// <summary>
        /// Uses DestinationAddress when it is set, otherwise the address mapped to
        /// DestinationDeviceUID; if neither gives an address, the message is dropped silently.
        /// </summary>
        public override void sendMessageToDevice(IHardwareMessage message)
        {
            if (message == null) return;

            String physical_address = message.DestinationAddress;
            if (String.IsNullOrEmpty(physical_address)) physical_address = getDevicePhysicalAddress(message.DestinationDeviceUID);

            if (String.IsNullOrEmpty(physical_address)) return;


            // The payload's CRC goes through rotateBytes and is appended, so the command reads
            // AT+UCAST:<address>,<payload><rotated CRC>.
            String crc = AdaptersCommonFunctions.getCRCString(message.MessageString);
            String message_string = message.MessageString + AdaptersCommonFunctions.rotateBytes(crc);


            String command_string = "AT+UCAST:" + physical_address + "," + message_string;

            addATCommand(command_string);
        }


        

        #region Обработчики

        /// <summary>
        /// Each announcement replaces the cached entry, so a node that rejoins under a new parent
        /// is reported with its latest parent.
        /// </summary>
        private void onNewNode(Object data_string)
        {
            String s = data_string as String;
            if (String.IsNullOrEmpty(s)) return;

            CZigBeeNodeDescriptor zigbee_node_descriptor = new CZigBeeNodeDescriptor();
                zigbee_node_descriptor.fillFromString(s);

            String eui = zigbee_node_descriptor.EUI;
            // A descriptor whose EUI is not 16 characters is not cached, but the status message
            // below is still posted for it.
            if (eui != null && eui.Length == 16)
            {
                lock (_zigbee_nodes_cache)
                {
                    if (_zigbee_nodes_cache.ContainsKey(eui))
                    {
                        _zigbee_nodes_cache[eui] = zigbee_node_descriptor;
                    }
                    else
                    {
                        _zigbee_nodes_cache.Add(eui, zigbee_node_descriptor);
                    }
                }
            }

            String ss = LocalizerBus.getL("NewNode") + ": ID=" + zigbee_node_descriptor.NodeID + ", EUI64=" + zigbee_node_descriptor.EUI + ", ParentID=" + zigbee_node_descriptor.ParentNodeID;
            ParameterBus.setParameter("status_message", ss);

            MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_STATUS_MESSAGE, this);
        }

        private void onJoinNetwork(Object data_string)
        {
            //Заглушка  //Вход в сеть другого устройства
        }

        /// <summary>
        /// The sender EUI from the UCAST line becomes SenderAddress;
        /// CZigBeeDecoderHelper.getDeviceByHardwareAddress later maps it back to a device through
        /// this adapter's getDeviceUID.
        /// </summary>
        private void onUcastReceive(Object data_string)
        {
            //0000,0000000000000000,0000,0000XX00000XXXXX 
            String ucast_string = data_string as String;
            if (String.IsNullOrEmpty(ucast_string)) return;

            CUCASTDescriptor ucast_descriptor = new CUCASTDescriptor();
            ucast_descriptor.fillFromString(ucast_string);


            IHardwareMessage message = new CHardwareMessage();
            message.SenderAddress = ucast_descriptor.EUI;
            message.ChannelType = ChannelType;
            message.MessageString = ucast_descriptor.MessageString;
            // The receive time is the host clock when the line is parsed, not a time carried in
            // the frame.
            message.MessageTime = DateTime.Now;



            onMessageArrivedEvent(message);

            return;
        }

        /// <summary>
        /// ПО модема не слышит хоста
        /// </summary>
        /// <param name="obj"></param>
        private void onAtTimeout(Object obj)
        {
            // Sends the same notifications as a failed open in enableHost, plus a
            // FINDING_ADAPTER_FALTURE hardware event.
            MessageBus.sendMessage((int)MELRILIOMessageCode.CONNECTION_STATE_CHANGED, this);
            MessageBus.sendMessage((int)MELRILIOMessageCode.HIDE_PROGRESS, (Int32)(HardwareHostWaitKind.WAIT_KIND_RESTART));

            String msg = "Модем не отвечает";
            CHardwareEventSender.sendNewHardwareEvent((Int32)MELRILIOHardwareEventCode.FINDING_ADAPTER_FALTURE, "SoftwareHost", msg);
            

        }


        /// <summary>
        /// Completes AT+DASSL. An ERROR: answer ends it at once. Otherwise it finishes in two
        /// steps: the first call parks the command in ADDITIONAL_INFO_WAIT, onLeftPanMessage moves
        /// it to ADDITIONAL_INFO_WAIT_FINISHED when the LeftPAN line arrives, and a later call
        /// marks it SUCCESS and clears the PAN.
        /// </summary>
        private void onLeftPan(Object obj)
        {
            IATCommand cmd = obj as IATCommand;
            if (cmd == null) return;

            if (cmd.AnswerText != null && cmd.AnswerText.IndexOf("ERROR:") >= 0)
            {
                //Успешный выход из сети
                cmd.CommandState = ATCommandState.SUCCESS;

                //Просто сказал, что не находимся в сети
                ParameterBus.setParameter("pan_descriptor", null);

                MessageBus.sendMessage((int)MELRILIOMessageCode.PAN_STATE_CHANGED, this);

            }
            else
            {
                //пришло - то, что захотели
                if (cmd.CommandState == ATCommandState.ADDITIONAL_INFO_WAIT_FINISHED)
                {
                    cmd.CommandState = ATCommandState.SUCCESS;
                    ParameterBus.setParameter("pan_descriptor", null);
                    MessageBus.sendMessage((int)MELRILIOMessageCode.PAN_STATE_CHANGED, this);

                }
                else
                {
                    cmd.CommandState = ATCommandState.ADDITIONAL_INFO_WAIT;
                }
            }

        }

        /// <summary>
        /// Handler of the LeftPAN marker; it only flags the command, so that onLeftPan can finish
        /// it.
        /// </summary>
        private void onLeftPanMessage(Object obj)
        {
            IATCommand cmd = obj as IATCommand;
            if (cmd == null) return;


            //пришло - то, чего ждали
            cmd.CommandState = ATCommandState.ADDITIONAL_INFO_WAIT_FINISHED;

        }


        /// <summary>
        /// The result of AT+EN is read from the FFD or SINK line in the answer. Both on success and
        /// on failure it then sends PAN_STATE_CHANGED, CONNECTION_STATE_CHANGED and HIDE_PROGRESS.
        /// </summary>
        private void onPanCreated(Object obj)
        {
            IATCommand cmd = obj as IATCommand;
            if (cmd == null) return;


            //Находим модем
            IObject soft_host = null;
            // soft_host stays null when no SoftwareHost parameter exists, and the hardware events
            // below are then sent with a null source.
            if (ParameterBus.isParameterExists("SoftwareHost")) soft_host = ParameterBus.getParameter<IObject>("SoftwareHost");




            CPANDescriptor pan = new CPANDescriptor();
            if (pan.fillFromString(cmd.AnswerText))
            {
                //Успешное создание сети
                ParameterBus.setParameter("pan_descriptor", pan);
                cmd.CommandState = ATCommandState.SUCCESS;

                //Запись в лог
                String message = LocalizerBus.getL("PanCreatedSuccess") + ". Ch:" + pan.Channel + ", PID:" + pan.PID;

                CHardwareEventSender.sendNewHardwareEvent((Int32)MELRILIOHardwareEventCode.PAN_CREATED_SUCCESS, soft_host, message);




            }
            else
            {
                //Ошибка создания сети
                ParameterBus.setParameter("pan_descriptor", null);
                CHardwareEventSender.sendNewHardwareEvent((Int32)MELRILIOHardwareEventCode.PAN_CREATED_ERROR, soft_host, "PAN created error");
            }

            MessageBus.sendMessage((int)MELRILIOMessageCode.PAN_STATE_CHANGED, this);
            MessageBus.sendMessage((int)MELRILIOMessageCode.CONNECTION_STATE_CHANGED, this);
            MessageBus.sendMessage((int)MELRILIOMessageCode.HIDE_PROGRESS, (Int32)(HardwareHostWaitKind.WAIT_KIND_RESTART));

        }



        #endregion



        private void _check_state_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Disabled while the check runs, so a slow tick cannot overlap the next one (the
            // restart branches sleep 2 s). Every early return passes through enableHost or
            // resetHost, which re-arm the timer, except when the port fails to open inside
            // enableHost.
            _check_state_timer.Enabled = false;

            TimeSpan self_time_period = new TimeSpan(1, 0, 0);  //Час

            //Определяем период таймера хоста
            CQuery query = new CQuery(QueryKind.WCF_GET_LAST_MESSAGE_TIME_PERIOD);
            MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, query);
            // The allowed silence is twice the host's last-message period, with a 10-minute floor.
            // A 4-minute period gives 8 minutes, raised to 10; a 30-minute period gives 60. The
            // one-hour starting value is always overwritten.
            TimeSpan query_time_period = query.getParameter<TimeSpan>("period");

            self_time_period = query_time_period + query_time_period;

            if (self_time_period.TotalSeconds < 600) self_time_period = new TimeSpan(0, 10, 0);


            //Если с комом что-то не так
            if ((DateTime.Now - _last_activity_time) > self_time_period)
            {
                
                // No port activity for longer than the allowed silence: the event is logged and
                // the host goes through disable, a 2 s pause and enable, which rebuilds the
                // network.
                String evt = LocalizerBus.getL("ComPortActivityTimeout");
                CHardwareEventSender.sendNewHardwareEvent((Int32)MELRILIOHardwareEventCode.COM_PORT_ACTIVITY_TIMEOUT, "SoftwareHost", evt);


                disableHost();
                Thread.Sleep(2000);
                enableHost();
                return;
            }

            // Traffic still arrives, but none of it has reached the decoder within the allowed
            // silence; a full restart follows only if the server reports messages waiting for a
            // client.
            if ((_last_activity_time - _last_message_to_decoder) > self_time_period)
            {
                query = new CQuery(QueryKind.WCF_IS_MESSAGE_TO_CLIENT_EXIST);
                MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, query);
                if (query.isParameterExists("result") && query.getParameter<bool>("result") == true)
                {
                    String evt = LocalizerBus.getL("CorrectMessagesTimeout");
                    CHardwareEventSender.sendNewHardwareEvent((Int32)MELRILIOHardwareEventCode.CORRECT_MESSAGES_ACTIVITY_TIMEOUT, "SoftwareHost", evt);

                    disableHost();
                    Thread.Sleep(2000);
                    enableHost();
                    return;
                }
            }

            //Если зависли на заходе в сеть (2 минуты)
            TimeSpan net_in_time = new TimeSpan(0, 2, 0);
            // A smaller version of the gap check above. With a 10-minute silence, a 3-minute gap
            // skips the branch above and lands here, where only resetHost runs.
            if ((_last_activity_time - _last_message_to_decoder) > net_in_time)
            {
                resetHost();
                return;
            }

            //Если хост долго не отвечает от него приходит - READY (раз в секунду)
            TimeSpan ready_time = new TimeSpan(0, 1, 0);
            // The host sends READY about once a second; if the state is not READY and none has
            // arrived for a minute, the modem is reset.
            if (State != ModemAdapterState.READY && (DateTime.Now - _last_adapter_ready_time) > ready_time)
            {
                resetHost();
                return;
            }

            //Проверяем - что с очередью сообщений
            TimeSpan max_sending_lock_time_span = new TimeSpan(0, 0, 20);
            // A sending lock held longer than 20 s counts as stuck.
            if (_is_sending_lock && (DateTime.Now - _last_sending_lock_time) > max_sending_lock_time_span)
            {
                resetHost();
                return;
            }


            // Delivery counters are zeroed once _last_zero_message_counter is more than 20 s old,
            // using the same span as the sending-lock check.
            if (DateTime.Now - _last_zero_message_counter > max_sending_lock_time_span){
                _sended_message = 0;
                _acked_message = 0;
                _nacked_message = 0;
            
            }


           

            // Re-armed here only when no recovery branch ran.
            _check_state_timer.Enabled = true;
        }

        /// <summary>
        /// Looks up a device UID from a 4-hex node ID. It scans the cache under its lock and
        /// returns "" when no cached node has that ID. If several nodes share it, whichever the
        /// dictionary enumerates first wins.
        /// </summary>
        private String getUidByNodeID(String NodeID)
        {
            String EUI64 = "";
            lock (_zigbee_nodes_cache)
            {
                foreach (String ss in _zigbee_nodes_cache.Keys)
                {
                    CZigBeeNodeDescriptor node_descr = _zigbee_nodes_cache[ss];
                    if (node_descr != null && node_descr.NodeID == NodeID)
                    {
                        EUI64 = ss;
                        break;
                    }
                }
            }

            if (String.IsNullOrEmpty(EUI64)) return "";

            return getDeviceUID(EUI64);

            
        }

        /// <summary>
        /// ACK and NACK lines only bump their counter, followed by a checkMessageCount call.
        /// </summary>
        private void onAckMessage(Object data_string) {
            _acked_message++;

            checkMessageCount();
        }
        private void onNackMessage(Object data_string) {
            _nacked_message++;

            checkMessageCount();
        }
        private void onSeqMessage(Object data_string) { }



        #region Реакция на удаление объекта

        /// <summary>
        /// The payload is the list of deleted objects. Each object that is both an IRegistrator and
        /// an IObjectControllerBase has the address of its DataObjectUid removed.
        /// </summary>
        private void onObjectDelete(Object sender)
        {
            List<IObject> objects = sender as List<IObject>;
            if (objects == null) return;

            foreach (IObject obj in objects)
            {
                //Проверяем, зарегестрирован ли устройство
                if (obj is IRegistrator)
                {
                    IObjectControllerBase controller = obj as IObjectControllerBase;
                    if (controller != null)
                    {
                        removeDeviceAddress(((IDataSourceDevice)controller).DataObjectUid);
                    }
                }
            }
        }


        #endregion



    }

}

using System;
using System.Collections.Generic;
using telrara.Buses;
using telrara.Executors;
using telrara.Model;
using telrara.Objects;
using bravobex.Adapters;
using System.Linq;

namespace bravobex.Executors
{
    public class BRAVOBEXHardwareRoutinsExecutor: CExecutor, IHardwareAdaptersOwner
    {
        private TimeSpan _adding_timeout = new TimeSpan(0, 0, 15);
        Func<string, IObject> create_object_function;

        #region variables
        private Queue<CHardwareMessagePack> _message_packs;
        private Dictionary<string, IHardwareMessageProtocol> _protocols;
        private CHardwareMessageTimeoutTable _message_timeout_table;
        private CDeviceTimeslotTable _device_timeslot_table = new CDeviceTimeslotTable();
        private IHardwareMessageDecoder _message_decoder = null;

        protected List<IHardwareAdapter> adapters;
        #endregion

        public override void initialize()
        {
            base.initialize();

            initializeAdapters();

            this.addOperationCode((int)MELRILIOQueryCode.ENABLE_HOST);
			this.addOperationCode((int)MELRILIOQueryCode.DISABLE_HOST);
			this.addOperationCode((int)MELRILIOQueryCode.GET_GLOBAL_PERIOD);
			this.addOperationCode((int)MELRILIOQueryCode.CREATE_DEVICE);
            this.addOperationCode((int)MELRILIOQueryCode.GET_DEVICE_BY_UID);
            this.addOperationCode(QueryKind.WCF_GET_LAST_MESSAGE_TIME_PERIOD);

            _message_decoder = new MELRILIOHardwareMessageDecoder();
            _message_decoder.AdaptersOwner = this;

            CDecoderHelper.AdaptersOwner = this;

            _message_packs = new Queue<CHardwareMessagePack>();
            _message_timeout_table = new CHardwareMessageTimeoutTable();

            create_object_function = createObject;
        }


        public void initializeAdapters()
		{
            adapters = new List<IHardwareAdapter>();

            CZigBeeAdapter adapter = new CZigBeeAdapter();
            adapter.Initialize();
            adapter.OnMessageArrived += onMessageArrived;

            adapters.Add(adapter);
        }

		public override bool isCreatable()
		{
			return true;
		}
        #region query executing


		public override void execute(IQuery query)
		{
			if (query == null)
				return;
			if (query.OperationCode == (int)MELRILIOQueryCode.ENABLE_HOST)
				enableHost(query);
			else if (query.OperationCode == (int)MELRILIOQueryCode.GET_DEVICE_BY_UID)
				getDeviceByUID(query);
			else if (query.OperationCode == (int)MELRILIOQueryCode.CREATE_DEVICE)
				createDevice(query);
			else if (query.OperationCode == (int)MELRILIOQueryCode.GET_GLOBAL_PERIOD || query.OperationCode == QueryKind.WCF_GET_LAST_MESSAGE_TIME_PERIOD)
				getGlobalPeriod(query);
			else if (query.OperationCode == (int)MELRILIOQueryCode.DISABLE_HOST)
				disableHost(query);
		}
        #endregion

        #region sending

        public void onMessagePackAnswer(IHardwareMessage message)
        {
            if (message == null)
                return;
            lock (_message_packs)
            {
                if (_message_packs.Count == 0)
                    return;

                var p = _message_packs.First();
                if (p == null)
                {
                    _message_packs.Dequeue();
                    return;
                }

                if (p.IsExecuting)
                {
                    p.onMessagePackAnswer(message);
                    if (p.IsComplete)
                    {
                        if (_message_packs.Count != 0)
                            _message_packs.Dequeue();

                        if (_message_packs.Count != 0)
                        {
                            p = _message_packs.First();
                            if(p != null)
                                p.execute();
                        }
                    }
                }
            }
        }
        #endregion

        private void enableHost(telrara.Executors.IQuery query)
        {
            string channel_type = query.getParameter<string>("channel_type");
            if (string.IsNullOrEmpty(channel_type))
            {
                MessageBus.sendMessage((int)MELRILIOMessageCode.HOST_STOPED, this);
                return;
            }

            IHardwareAdapter adapter = getAdapter(channel_type);
            if (adapter == null)
            { 
                MessageBus.sendMessage((int)MELRILIOMessageCode.HOST_STOPED, this);
                return;
            }

            adapter.enableHost();
        }

        public IHardwareAdapter getAdapter(string channel_type)
        {
            IHardwareAdapter adapter = null;
            foreach (IHardwareAdapter a in adapters)
            {
                if (a.ChannelType == channel_type)
                {
                    adapter = a;
                    break;
                }
            }
            return adapter;
        }

        private IHardwareAdapter getAdapterByDeviceAddress(string device_address)
        {
            IHardwareAdapter adapter = null;
            foreach (IHardwareAdapter a in adapters)
            {
                if (a.canResolveUID(device_address))
                {
                    adapter = a;
                    break;
                }
            }
            return adapter;
        }

        private IHardwareAdapter getAdapterByDevicePhysicalAddress(string device_address)
        {
            IHardwareAdapter adapter = null;
            foreach (IHardwareAdapter a in adapters)
            {
                if (a.canResolveHardwareAddress(device_address))
                {
                    adapter = a;
                    break;
                }
            }
            return adapter;
        }

        private bool onMessageArrived(IHardwareMessage message)
        {
            bool protocol_complete = false;
            if (_message_decoder != null)
            {
                lock (_message_decoder)
                    protocol_complete = _message_decoder.Decode(message);
            }
            return protocol_complete;
        }


        public void sendMessageToDevice(string device_address, IHardwareMessage message)
        {
            IHardwareAdapter adapter = getAdapterByDeviceAddress(device_address);
            if (adapter == null)
                return;

            if (!string.IsNullOrWhiteSpace(message.ProtocolName))
            {
                IHardwareMessageProtocol protocol = getProtocol(message.ProtocolName);
                if (protocol != null)
                    protocol.Encode(message);
            }
            adapter.sendMessageToDevice(message);
        }

        public void sendMessageToDevice(IHardwareMessage message)
        {
            string device_address = message.DestinationDeviceUID;
            IHardwareAdapter adapter = getAdapter(message.ChannelType);
            if (adapter == null)
                return;

            if (!string.IsNullOrWhiteSpace(message.ProtocolName))
            {
                IHardwareMessageProtocol protocol = getProtocol(message.ProtocolName);
                if (protocol != null)
                    protocol.Encode(message);
            }
            adapter.sendMessageToDevice(message);
        }

        public void sendMessageToDeviceControlTimeout(IHardwareMessage message)
        {
            if (message == null)
                return;

            message.setOnTimeout(sendMessageToDevice);
            _message_timeout_table.add(message);
            sendMessageToDevice(message);
        }

        public void removeTimeoutTableRecord(string uid, int operation_code)
        {
            _message_timeout_table.removeRecord(uid, operation_code);
        }

        public void sendMessageToDeviceByHardwareAddress(string device_address, IHardwareMessage message)
        {
            IHardwareAdapter adapter = getAdapterByDevicePhysicalAddress(device_address);
            if (adapter == null)
                return;

            adapter.sendMessageToDevice(message);
        }

        private void getDeviceByUID(telrara.Executors.IQuery query)
        {
            string uid = query.getParameter<string>("uid");
            IModel model = query.Model;
            if (model == null)
                return;
            IObject device_object = CHardwareHelper.getDeviceByUID(uid, model);

            query.setParameter("object", device_object);
        }

        private void createDevice(telrara.Executors.IQuery query)
        {
            int device_group = query.getParameter<int>("device_group");
            int device_type = query.getParameter<int>("device_type");
            int device_code = query.getParameter<int>("device_code");
            string uid = query.getParameter<string>("uid");
            bool add_to_model = query.getParameter<bool>("add_to_model");
            bool set_parent = query.getParameter<bool>("try_set_parent");
            
            IDeviceHandbookDescription description = CHardwareHelper.getDeviceHandbookDescription(device_group, device_type);
            if (description == null)
            {
                if (device_group == 1) //if default sensor
                    description = CHardwareHelper.getDefaultSensorDescription(device_group, device_type);
            }

            string class_name = "";
            string default_name = "";
            if (description != null)
            {
                class_name = description.ClassName;
                default_name = description.DefaultName;
            }

            if (create_object_function == null)
                return;
            IObject created_object = create_object_function(class_name);
            if (created_object == null)
            {
                return;
            }
            IActiveDevice device = created_object as IActiveDevice;
            if (device == null)
                return;

            device.Model = query.Model;
            device.GroupNumber = device_group;
            device.TypeNumber = device_type;
            device.CodeNumber = device_code;
            device.DeviceUID = uid;
            CHardwareHelper.updateValueTypeByDeviceType(created_object);
            CHardwareHelper.updateCatalogueProperties(created_object);
            CHardwareHelper.setDefaultSettings(device);
            if (add_to_model)
                device.addToPredefinedModel();
            query.setParameter("new_object", created_object);
        }

        private void getGlobalPeriod(IQuery query)
        {
            TimeSpan global_period = new TimeSpan(0, 1, 0);
            IMonitoringObject monitoring = query.Model.getFirstObject<IMonitoringObject>() as IMonitoringObject;
            if (monitoring != null)
                global_period = monitoring.Period;
            query.setParameter("period", global_period);

            IMMEProjectSettings settings = query.Model.getFirstObject<IMMEProjectSettings>() as IMMEProjectSettings;
            TimeSpan base_time = new TimeSpan(0, 0, 0);
            if (settings != null)
                base_time = settings.BaseTime;
            query.setParameter("base_time", base_time);

            int zigbee_timeout = 30;
            if(settings != null)
                zigbee_timeout = settings.ZigBeeActivityTimeout;
            query.setParameter("zigbee_timeout", zigbee_timeout);
        }

        private void disableHost(telrara.Executors.IQuery query)
        {
            string channel_type = query.getParameter<string>("channel_type");
            if (string.IsNullOrEmpty(channel_type))
                return;

            IHardwareAdapter adapter = getAdapter(channel_type);
            if (adapter == null)
                return;
            adapter.disableHost();
            CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.HOST_STOPPED, "SoftwareHost", "Host stoped");
        }

        private IHardwareMessageProtocol getProtocol(string protocol_name)
        {
            if (_protocols == null || !_protocols.ContainsKey(protocol_name))
                return null;

            return _protocols[protocol_name];
        }

        public bool checkDeviceTimeslot(string uid)
        {
            return _device_timeslot_table.checkDevice(uid);
        }

        public void addDeviceTimeslotRecord(string uid, Action<object> action)
        {
            _device_timeslot_table.addRecord(uid, action);
        }

        public void removeDeviceTimeslotRecord(string uid)
        {
            _device_timeslot_table.removeRecord(uid);
        }

        public void updateDeviceTimeslotTable(string uid)
        {
            _device_timeslot_table.updateTable(uid);
        }
        #region device_searching

        public bool checkDeviceMark(object obj)
        {
            return false;
        }
        #endregion
        #region project

        private void onNewProject(object sender, EventArgs args)
        {
            clearCachedValues();
        }

        private void onProjectLoaded(object sender, EventArgs args)
        {
            clearCachedValues();
        } 

        private void clearCachedValues()
        {
            COCDecoderHelper.clearCacheValues();
            if (_message_timeout_table != null)
                _message_timeout_table.clear();
            
            foreach (var a in adapters)
                a.clearDeviceAddressTable();
        }
        #endregion

        #region factory
        private IObject createObject(string className)
        {
            CQuery query = new CQuery((int)telrara.Info.QueryCode.CREATE_OBJECT, "ClassName", className);
            MessageBus.sendQuery(query);
            return query.getParameter<IObject>("Object", null);
        }
        #endregion
    }

}

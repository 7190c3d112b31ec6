using System;
using System.Threading;
using System.Windows.Automation;
using System.Windows;
using System.Windows.Threading;
using telrara.Buses;
using telrara.Executors;
using telrara.Objects;
using bravobex.Adapters;


namespace bravobex.Executors
{
	public class bravobexHardwareAutorizationExecutor:CExecutor
	{
		public override void initialize()
		{
			base.initialize();
			this.addOperationCode((int)MELRILIOQueryCode.AUTORIZE_DEVICE);
		}

		public override void execute(IQuery query)
		{
			if (query == null)
				return;
			if (query.OperationCode == (int)MELRILIOQueryCode.AUTORIZE_DEVICE)
				autorizeDevice(query);
		}
		public override bool isCreatable()
		{
			return true;
		}
		private void autorizeDevice(IQuery query)
		{
			string uid = query.getParameter<string>("uid");
			if(string.IsNullOrEmpty(uid))
			{
				query.setParameter("autorization_result", false);
				return;
			}
			bool authorized = false;
			IObject device_object = CHardwareHelper.getDeviceByUID(uid, query.Model);
			if (device_object != null)
			{
				authorized = autorizeExistingDevice(query, device_object);
			}
			else
			{
				authorized = autorizeNewDevice(query);
			}
			query.setParameter("autorization_result", authorized);
		}

		private bool autorizeExistingDevice(IQuery query, IObject device_object)
		{
			if (device_object == null)
				return false;
            if (query.isParameterExists("host_object"))
			{
				return true;
			}
			ISoftwareHost host = Model.getFirstObject < ISoftwareHost>() as ISoftwareHost;
			if (host == null)
				return false;
			IObject host_object = host as IObject;
			IObject current_parent = device_object.getParent();
			if (current_parent != null && host_object != null && host_object.getId() == current_parent.getId())
				return true;
            device_object.setParent(host_object);

			return true;
		}

		private bool autorizeNewDevice(IQuery query)
		{
			MELRILIOAutorizationType autorization_type = MELRILIOAutorizationType.AUTORIZATION_DISABLED;

            if (query.isParameterExists("host_object"))
			{
                if (query.getParameter<object>("host_object") == null)
					autorization_type = MELRILIOAutorizationType.AUTORIZATION_ALL;
			}
			else
			{
				ISoftwareHost host = Model.getFirstObject<ISoftwareHost>() as ISoftwareHost;
				if (host == null)
					return false;
				autorization_type = host.AuthorizationType;
			}

            if (autorization_type == MELRILIOAutorizationType.AUTORIZATION_DISABLED)
                return false;

            string uid = query.getParameter<string>("uid");
            string serial_number = query.getParameter<string>("serial_number");
            string device_group_text = query.getParameter<string>("device_group");
            string device_type_text = query.getParameter<string>("device_type");
            string device_code_text = query.getParameter<string>("device_code");

            string device_name = string.Empty;
            try
            {
                int device_group = Convert.ToInt32(device_group_text);
                int device_type = Convert.ToInt32(device_type_text);

                var description = CHardwareHelper.getDeviceHandbookDescription(device_group, device_type);
                if (description != null)
                    device_name = description.CatologyDeviceName;
            }
            catch (Exception)
            {

            }

			if (autorization_type == MELRILIOAutorizationType.AUTORIZATION_ALL)
			{
                ParameterBus.setParameter("status_message", LocalizerBus.getL("AutorizationRequest") + ": "+ (uid));
                MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_STATUS_MESSAGE, this);
                return true;
			}
			return false;
		}

		private bool ShowAutorizationDialog(string device_name, string type, string uid, string serial_number)
		{
			bool result = false;
			if (Dispatcher.CurrentDispatcher.Thread.GetApartmentState() != ApartmentState.STA)
				result = (bool)Application.Current.Dispatcher.Invoke(new Func<string, string, string,string, bool>(ShowAutorizationDialog), device_name, type, uid, serial_number);
			return result;

		}
	}
}

using System;
using System.Threading;
using System.Windows.Automation;
using System.Windows;
using System.Windows.Threading;
using telrara.Buses;
using telrara.Executors;
using telrara.GUIInfo;
using telrara.Objects;
using bravobex.Adapters;


namespace bravobex.Executors
{
	public class bravobexHardwareAutorizationExecutor:CExecutor
	{
		public override void initialize()
		{
			base.initialize();
			this.addOperationCode(MELRILIOOperationCodes.OPERATION_AUTORIZE_DEVICE);
		}

		public override void execute(IQuery query)
		{
			if (query == null)
				return;
			if (query.OperationCode == MELRILIOOperationCodes.OPERATION_AUTORIZE_DEVICE)
				autorizeDevice(query);
		}
		public override bool isCreatable()
		{
			return true;
		}
		private void autorizeDevice(IQuery query)
		{
			string uid = query.getParameter<string>(CQueryParameterNames.UID_PNAME);
			if(string.IsNullOrEmpty(uid))
			{
				query.setParameter(CQueryParameterNames.AUTORIZATION_RESULT_PNAME, false);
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
			query.setParameter(CQueryParameterNames.AUTORIZATION_RESULT_PNAME, authorized);
		}

		private bool autorizeExistingDevice(IQuery query, IObject device_object)
		{
			if (device_object == null)
				return false;
            if (query.isParameterExists(CQueryParameterNames.HOST_OBJECT_PNAME))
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
			MELRILIOAutorizationType autorization_type = MELRILIOAutorizationType.NonAutorization;

            if (query.isParameterExists(CQueryParameterNames.HOST_OBJECT_PNAME))
			{
                if (query.getParameter<object>(CQueryParameterNames.HOST_OBJECT_PNAME) == null)
					autorization_type = MELRILIOAutorizationType.ManualAutorization;
			}
			else
			{
				ISoftwareHost host = Model.getFirstObject<ISoftwareHost>() as ISoftwareHost;
				if (host == null)
					return false;
				autorization_type = host.AuthorizationType;
			}

            if (autorization_type == MELRILIOAutorizationType.NonAutorization)
                return false;

            string uid = query.getParameter<string>(CQueryParameterNames.UID_PNAME);
            string serial_number = query.getParameter<string>(CQueryParameterNames.SERIAL_NUMBER_PNAME);
            string device_group_text = query.getParameter<string>(CQueryParameterNames.DEVICE_GROUP_PNAME);
            string device_type_text = query.getParameter<string>(CQueryParameterNames.DEVICE_TYPE_PNAME);
            string device_code_text = query.getParameter<string>(CQueryParameterNames.DEVICE_CODE_PNAME);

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

			if (autorization_type == MELRILIOAutorizationType.ManualAutorization)
			{
                ParameterBus.setParameter(EParameters.StatusMessage, LocalizerBus.getL("AutorizationRequest") + ": "+ (uid));
                MessageBus.sendMessage(telrara.Common.CMessageCodes.MessageHostPlaySound, this);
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

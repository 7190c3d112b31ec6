using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Model;
using telrara.Modules;
using telrara.Objects;
using System.Windows;

namespace bravobex.Adapters
{
	public abstract class CHardwareAdapter : IHardwareAdapter
	{
		//Данные соответствия устройств и хардварных адресов
		protected IDictionary<string, string> _device_address_table;
		
		protected DateTime _last_message_to_decoder;
		protected DateTime _last_success_message_decoding;

		/// <summary>
		/// Инициализация адаптера.
		/// </summary>
		public virtual void Initialize()
		{
			//Инициализируем коллекцию 
			_device_address_table = new Dictionary<string, string>();
		}
			
		/// <summary>
		/// Режим работы адаптера как режим работы Хоста
		/// - Подготовка к приему сообщений от устройств.
		/// </summary>
		public virtual void enableHost()
		{
		}

		/// <summary>
		/// Восстановление изменения настроек работы адаптера по умолчанию.
		/// </summary>
		public virtual void restoreHost()
		{
		}


		//Переводит адаптер в состояние останова, при котором не происходит никаких
		//коммуникационных действий по отношению к устройствам.
			
		/// <summary>
		/// Перевод адаптера в режим останова.
		/// - зупрещает любые коммуникационные действия по отношению к устройствам.
		/// </summary>
		public virtual void disableHost()
		{

		}

		//Переводит адаптер в состояние подключения к устройству. 
		//host_hardware_address - H/W адрес Хоста.
		//device_uid - UID устройства.
		//device_hardware_address - H/W адрес устройства. В простом случае функция просто сазначает
		//H/W адрес устройства.

		/// <summary>
		/// Установка связи с устройством.
		/// - Адаптер устанавливает соответствие между устройством и его локальным адресом.
		/// </summary>
		/// <param name="host_hardware_address">Локальный адрес устройства Куч.</param>
		/// <param name="device_uid">UID доступного усторойства</param>
		/// <param name="device_hardware_address">Локальный адрес адаптера, необходимый для общения с устройством.</param>
		public virtual void connectToHost(string host_hardware_address, string device_uid, out string device_hardware_address)
		{
			device_hardware_address = "";
		}

		/// <summary>
		/// Отправка сообщения устройству.
		/// </summary>
		/// <param name="message">Отправляемое сообщение.</param>
		public virtual void sendMessageToDevice(IHardwareMessage message)
		{
		}

		/// <summary>
		/// Тип канала связи.
		/// </summary>
		public string ChannelType
		{
			set;
			get;
		}

		///Методы работы с соответтвием между устройствами и H/W адреса
		
		/// <summary>
		/// Добавить соответствие устройства его hardware адресу.
		/// </summary>
		/// <param name="device_address">Адаптер адаптера.</param>
		/// <param name="device_uid">UID устройства.</param>
		public void setDeviceAddress(string device_address, string device_uid)
		{
			// Empty keys or addresses are ignored instead of stored, so the table never maps to or
			// from an empty value.
			if (string.IsNullOrEmpty(device_address)) return;
			if (string.IsNullOrEmpty(device_uid)) return;
			
			// The table is created in Initialize, so every lookup below requires Initialize to
			// have run first, otherwise lock throws on null.
			lock (_device_address_table)
			{
				// An existing UID is overwritten, so each device keeps only its latest address.
				if (_device_address_table.ContainsKey(device_uid) == true)
					_device_address_table[device_uid] = device_address;
				else
					_device_address_table.Add(device_uid, device_address);
			}
		}
		
		/// <summary>
		/// Удалить соответствие устройства его hardware адресу.
		/// </summary>
		/// <param name="device_uid">UID устройства.</param>
		public void removeDeviceAddress(string device_uid)
		{
			lock (_device_address_table)
			{
				if (_device_address_table.ContainsKey(device_uid) == true)
					_device_address_table.Remove(device_uid);
			}
		}
		
		/// <summary>
		/// Удалить таблицу соответствия.
		/// </summary>
		public void clearDeviceAddressTable()
		{
			lock (_device_address_table)
			{
				_device_address_table.Clear();
			}
		}

		/// <summary>
		/// Указывает адаптер, если он содержит маршрутизатор и нода.
		/// </summary>
		/// <param name="device_uid">UID устройства</param>
		/// <param name="router_uid">UID маршрутирующего устройства</param>
		/// <param name="router_node_id">id ноды в маршрутизаторе</param>
		public virtual void getRouterNode(string device_uid,out string router_uid, out string router_node_id )
		{
			router_node_id = "";
			router_uid = "";
		}

		/// <summary>
		/// Получить H/W адрес устройства по его UID.
		/// </summary>
		/// <param name="device_uid">UID устройства.</param>
		/// <returns>H/W адрес устройства.</returns>
		protected string getDevicePhysicalAddress(string device_uid)
		{
			if (string.IsNullOrEmpty(device_uid)) return "";
			lock (_device_address_table)
			{
				if (_device_address_table.ContainsKey(device_uid) == true)
					return _device_address_table[device_uid];

				return "";
			}
		}
		
		/// <summary>
		/// Поулчить UID устройства по H/W адресу устройства.
		/// </summary>
		/// <param name="device_address">H/W адрес устройства.</param>
		/// <returns>UID устройства.</returns>
		public virtual string getDeviceUID(string device_address)
		{
			if (string.IsNullOrEmpty(device_address)) return "";

			string device_uid = "";

			lock (_device_address_table)
			{
				// A reverse lookup scans every entry; if several UIDs share an address, whichever
				// comes first in dictionary order is returned.
				foreach (KeyValuePair<string, string> item in _device_address_table)
					if (item.Value == device_address)
					{
						device_uid = item.Key;
						break;
					}

			}

			return device_uid;
		}
		
		/// <summary>
		/// Возможность адаптера отличить устройство по UID.
		/// </summary>
		/// <param name="device_uid">UID устройства.</param>
		/// <returns>true - адаптер может поределить по UID.</returns>
		public virtual bool canResolveUID(string device_uid)
		{
			return false;
		}
		
		/// <summary>
		/// Возможность адаптера отличить устройство по его hardware адресу.
		/// </summary>
		/// <param name="device_address"></param>
		/// <returns></returns>
		public virtual bool canResolveHardwareAddress(string device_address)
		{
			return false;
		}
		
		/// <summary>
		/// Запросить у адаптера реперезентативный адрес для связи.
		/// </summary>
		/// <param name="uid"></param>
		/// <returns></returns>
		public virtual string getFreeHardwareAddress(string uid)
		{
			return string.Empty;
		}

		public virtual event Func<IHardwareMessage, bool> OnMessageArrived;

		protected bool onMessageArrivedEvent(IHardwareMessage message)
		{
			bool res = false;
			// The arrival time is stamped even when no handler is attached; the success time only
			// when a handler accepts the message.
			_last_message_to_decoder = DateTime.Now;
			if (OnMessageArrived != null)
			{
				// With several subscribers only the last handler's result is returned.
				res = OnMessageArrived(message);
				if (res)
				{
					_last_success_message_decoding = DateTime.Now;
				}
			}

			return res;
		}

		public virtual IInterfaceAdapterDescriptor findAdapterDevice()
		{
			return null;
		}
	}

	//Подготовка информации об ivent для отправки ниформации об ivente
	public class CHardwareEvent : IHardwareEvent
	{
		public DateTime EventTime
		{
			set;
			get;
		}

		public string DeviceUID
		{
			set;
			get;
		}

		public int Code
		{
			set;
			get;
		}

		public string Description
		{
			set;
			get;
		}

		public int Tag
		{
			set;
			get;
		}
	}

	//отправка ивентов подсистемы
	public static class CHardwareEventSender
	{
		/// <summary>
		/// The obj argument is not used; only code and message reach the event.
		/// </summary>
		public static void sendNewHardwareEvent(int code, object obj, string message)
		{
			var new_event = new CHardwareEvent() { Code = code, Description = message };
			sendNewHardwareEvent(new_event);
		}

		private static void sendNewHardwareEvent(int code, string uid, string message)
		{
			var new_event = new CHardwareEvent() { Code = code, DeviceUID = uid, Description = message };
			sendNewHardwareEvent(new_event);
		}

		private static void sendNewHardwareEvent(IHardwareEvent new_event)
		{
			// Every event is stamped with hardware time here, so callers never set EventTime.
			new_event.EventTime = CHardwareHelper.getHardwareTime();
			MessageBus.sendMessage((int)MELRILIOMessageCode.NEW_HARDWARE_EVENT, new_event);
		}
	}

	public static class CHardwareHelper
	{
		#region Методы для работы со временем

		/// <summary>
		/// Получить время для устройства - время с учетом часового пояса
		/// </summary>
		/// <returns>Возвращает текущее время для устройства</returns>
		public static DateTime getHardwareTime()
		{
			TimeSpan offset;
			
			if (ParameterBus.isParameterExists("local_time_offset")==true)
				offset = ParameterBus.getParameter<TimeSpan>("local_time_offset");
			else
				offset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
			// The offset is subtracted from local time; when no override parameter exists, this
			// gives UTC from the system zone.
			return DateTime.Now - offset;
		}

		public static bool isTimeRelevant()
		{
			return true;
		}
		
		private static List<TimeSpan> _rightPeriods = null;
		#endregion

		#region Методы для работы с устройствами и источниками данных

		/// <summary>
		/// Найти устройство по его uid
		/// </summary>
		/// <param name="uid">OUI устройства</param>
		/// <returns></returns>
		public static IObject getDeviceByUID(string uid)
		{
			if (string.IsNullOrEmpty(uid)==true)
				return null;
			CQuery request = new CQuery();
			request.OperationCode = (int)MELRILIOQueryCode.GET_DEVICE_BY_UID;
			request.setParameter("uid", uid); 
			MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, request);
			return request.getParameter<IObject>("object"); 
		}

		public static IObject getDeviceByUID(string uid, IModel model)
		{
			if (model == null) 
				return null;
			var models = model.getObjectsCast<IActiveDevice>();
			if (models == null) 
				return null;
			// Compares by DeviceUID; a null uid only matches devices whose UID is also null.
			return models.FirstOrDefault(obj => obj.DeviceUID == uid);
		}

		//Знаю точно что эта функция ищет объект так же по uid , но тип источнка данных находиться в дескрипторе, а не в объекте
		public static IObject getDataSourceByUID(string uid, IModel model)
		{
			if (model == null) 
				return null;
			var models = model.getObjectsCast<IDataSourceDescriptionOwner>();
			if (models == null) 
				return null;
			// Entries that are not IObject become null here rather than being skipped.
			return models.Find(obj => obj.DataObjectUid == uid) as IObject;
		}

		/// <summary>
		/// Extracts all available sources from model
		/// </summary>
		/// <returns></returns>
		public static List<IDataSourceDescriptionOwner> GetAllDescriptorOwner()
		{
			IModel model = ParameterBus.getParameter<IModel>("Model", null);
			if (model == null)
				return new List<IDataSourceDescriptionOwner>();
			return model.getObjectsCast<IDataSourceDescriptionOwner>();
		}

		//Получить список всех устройств и источников из модели
		public static List<IDataSourceDescriptionOwner> GetDevicesAndDataSources()
		{
			return null;
		}

		public static IDataSourceDescriptionOwner GetDescriptorOwner(string uid)
		{
			// Depends on GetAllDescriptorOwner returning a list; a null result throws here.
			return GetAllDescriptorOwner().FirstOrDefault(c => c.DataObjectUid == uid);
		}

		public static IDataSourceDescriptionOwner GetDescriptorOwnerByName(string name)
		{
			// Owners that are not IObject are filtered out before the name comparison.
			return GetAllDescriptorOwner().OfType<IObject>().FirstOrDefault(c => c.getName() == name) as IDataSourceDescriptionOwner;
		}

		/// <summary>
		/// Найти устройство по серийному номеру.
		/// </summary>
		/// <param name="serial_number">Серийный номер устройства.</param>
		/// <param name="model">Модель.</param>
		/// <returns>Объект принадлежит модели, не отсоединять.</returns>
		public static IObject getDeviceBySerialNumber(string serial_number, int group, int type, int code, IModel model)
		{
			return null;
		}

		public static IObject getDeviceBySerialNumber(DeviceType deviceType, string serialNumber)
		{
			CQuery query = new CQuery((int)MELRILIOQueryCode.GET_DEVICE_BY_SERIAL_NUMBER);
			query.setParameter("device_group", deviceType.Group); 
			query.setParameter("device_type", deviceType.Type); 
			query.setParameter("device_code", deviceType.Code);
			query.setParameter("serial_number", serialNumber);
			MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, query);
			return query.getParameter<IObject>("object");
		}

		#region Методы для создания объектов
		/// <summary>
		/// Создает устройство если оно не найдено в модели по UID
		/// </summary>
		/// <param name="device_group">Группа</param>
		/// <param name="device_type">Тип</param>
		/// <param name="device_code">Код</param>
		/// <param name="uid">UID устройства</param>
		/// <returns>Устройство</returns>
		public static IObject createDevice(int device_group, int device_type, int device_code, string uid)
		{
			CQuery request = new CQuery();

			request.OperationCode = (int)MELRILIOQueryCode.CREATE_DEVICE;
			request.setParameter("device_group", device_group);
			request.setParameter("device_type", device_type);
			request.setParameter("device_code", device_code);
			request.setParameter("uid", uid);
			// The new object is neither added to the model nor given a parent; callers attach it,
			// e.g. with findAndSetParent.
			request.setParameter("add_to_model", false);
			request.setParameter("try_set_parent", false);

			MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, request);

			IObject obj = null;

			// A missing or mistyped "new_object" result is swallowed, and null is returned.
			try
			{
				obj = request.getParameter<IObject>("new_object");
			}
			catch (Exception)
			{
				
			}

			return obj;
		}

		
		/// <summary>
		/// Подцепить созданный объект к родителю в модели к последнему добавленному сначала
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static IObject findAndSetParent(IObject obj)
		{
			var model = obj.Model;

			if (model == null) 
				return null;

			IObject parent = null;

			// Если объект является котроллером, то его вешаем на SoftwareHost
			if ((obj as IObjectController) != null)
			{
				if (ParameterBus.isParameterExists("SoftwareHost"))
					parent = ParameterBus.getParameter<IObject>("SoftwareHost");
				else
					parent = model.getFirstObject<ISoftwareHost>();

				if (parent != null)
				{
					obj.setParent(parent);
					return parent;
				}
			}

			// Otherwise the parent comes from the model cursor, falling back to the first software
			// host, which may itself be null.
			var curr_obj = model.Cursor.Object;

			if (curr_obj != null)
				parent = obj.castToParent(curr_obj);

			if (parent == null)
				parent = model.getFirstObject<ISoftwareHost>();

			obj.setParent(parent);

			return parent;
		}

		public static IObject CreateDeviceIfNotExist(DeviceType deviceType, string serialNumber, string uid, 
			IObject parent, out bool wasCreated)
		{
		    wasCreated = false;
		    return null;
		}

        /// <summary>
        /// Создает устройство если оно не найдено в модели по UID, иначе изменяет параметры существующего устройства на полученные
        /// </summary>
        /// <param name="deviceType">Тип устройства</param>
        /// <param name="serialNumber">Серийный номер устройства</param>
        /// <param name="uid">UID устройства</param>
        /// <param name="parent">Родительский объект, если не указан, то, устройство добавится в текущий объект модели,
        /// либо в Хост, если текущий объект не задан </param>
        /// <param name="wasCreated">Параметр показывает, создавалось ли устройство, или обновлялись его параметры</param>
        /// <returns>Созданное или найденное устройство</returns>
        public static IObject CreateDeviceIfNotExistByUidUpdateExist(DeviceType deviceType, string serialNumber, string uid,
			IObject parent, out bool wasCreated)
		{
			wasCreated = false;
			return null;
		}

        /// <summary>
        /// Создает устройство если оно не найдено в модели по UID,
        /// </summary>
        /// <param name="deviceType">Тип устройства</param>
        /// <param name="serialNumber">Серийный номер устройства</param>
        /// <param name="uid">UID устройства</param>
        /// <param name="parent">Родительский объект, если не указан, то, устройство добавится в текущий объект модели,
        /// либо в Хост, если текущий объект не задан </param>
        /// <param name="wasCreated">Параметр показывает, создавалось ли устройство, или найдено в модели</param>
        /// <returns>Созданное или найденное устройство</returns>
        public static IObject CreateDeviceIfNotExistByUid(DeviceType deviceType, string serialNumber, string uid,
		    IObject parent, out bool wasCreated)
		{
			wasCreated = false;
			return null;
		}

		#endregion

		#endregion

		#region Методы для работы с отображаемыми данными (тип, имя, описание)

		/// <summary>
		/// Форматирует тип устройства в соответствии с его HW типом.
		/// </summary>
		/// <param name="hex_hardware_group"></param>
		/// <param name="hex_hardware_type"></param>
		/// <param name="hex_hardware_code"></param>
		/// <returns></returns>
		public static string convertHardwareTypeString(string hex_hardware_group, string hex_hardware_type, string hex_hardware_code)
		{
			int group = 0;
			int type = 0;
			int code = 0;
			int.TryParse(hex_hardware_group, System.Globalization.NumberStyles.HexNumber, null, out group);
			int.TryParse(hex_hardware_type, System.Globalization.NumberStyles.HexNumber, null, out type);
			int.TryParse(hex_hardware_code, System.Globalization.NumberStyles.HexNumber, null, out code);

			// Hex fields are shown in decimal; a field that fails to parse shows as 0. Example:
			// "1", "0A", "3" gives "1.10.03".
			return string.Format("{0:0}", group) + "." +
				   string.Format("{0:00}", type) + "." +
				   string.Format("{0:00}", code);
		}
		
		/// <summary>
		/// Форматирует тип и модификацию устройства в соответсвии с HW.
		/// </summary>
		/// <param name="hex_hardware_type">тип устройства</param>
		/// <param name="hex_hardware_mark">модификация тмп</param>
		/// <returns></returns>
		public static string convertHardwareTypeString(string hex_hardware_type, string hex_hardware_mark)
		{
			int type = 0;
			int mark = 0;
			int.TryParse(hex_hardware_type, System.Globalization.NumberStyles.HexNumber, null, out type);
			int.TryParse(hex_hardware_mark, System.Globalization.NumberStyles.HexNumber, null, out mark);

			return string.Format("{0:00}", type) + "." +
				   string.Format("{0:00}", mark);
		}
		
		/// <summary>
		/// Форматирует модификацию устройства в соответствии с HW.
		/// </summary>
		/// <param name="hex_hardware_mark">модификация тмп</param>
		/// <returns></returns>
		public static string convertHardwareMarkString(string hex_hardware_mark)
		{
			int mark = 0;
			int.TryParse(hex_hardware_mark, System.Globalization.NumberStyles.HexNumber, null, out mark);

			return string.Format("{0:00}", mark);
		}

		/// <summary>
		/// Обновление параметров типов значений согласно спецификации устройства.
		/// </summary>
		/// <param name="device">Устройство</param>
		public static void updateValueTypeByDeviceType(IObject device)
		{
            if (device == null)
                return;
			var request = new CQuery((int)MELRILIOQueryCode.UPDATE_VALUE_TYPE_BY_DEVICE_TYPE);
			request.setParameter("Device", device);
			MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, request);

			checkElectronicMarkProperties(device);
		}

		public static void updateCatalogueProperties(IObject device)
		{
            if (device == null)
                return;
			var request = new CQuery((int)MELRILIOQueryCode.UPDATE_CATALOGUE_PROPERTIES);
			request.setParameter("Device", device);
			MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, request);
		}
		#endregion

		#region Работа со спецификациями и справочниками устройств

		/// <summary>
		/// Устанавливает настройки, если таковые закреплены за устройством.
		/// </summary>
		public static void setDefaultSettings(IActiveDevice device)
		{
		}

		/// <summary>
		/// Выдает описание типа устройства по спецификации
		/// </summary>
		/// <param name="device_group">Группа устройства</param>
		/// <param name="device_type">Тип устройства</param>
		/// <returns>Описание устройства</returns>
		public static IDeviceHandbookDescription getDeviceHandbookDescription(int device_group, int device_type)
		{
			var request = new CQuery((int)MELRILIOQueryCode.GET_HANDBOOK_DEVICE_DESCRIPTION);
			request.setParameter("device_group", device_group);
			request.setParameter("device_type", device_type);
			MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, request);
			// A missing "description" result gives null instead of an exception from getParameter.
			if (request.isParameterExists("description") == false)
				return null;

			return request.getParameter<IDeviceHandbookDescription>("description");
		}

		/// <summary>
		/// Возвращает описание датчика для типового измерения.
		/// </summary>
		/// <param name="device_group"></param>
		/// <param name="device_type"></param>
		/// <returns></returns>
		public static IDeviceHandbookDescription getDefaultSensorDescription(int device_group, int device_type)
		{
			return null;

		}
		
		#endregion

		#region Методы для работы с устройствами и датчиками

		/// <summary>
		/// Возвращает ближайший правильный период измерения
		/// </summary>
		/// <param name="period">Желаемый период измерения</param>
		/// <returns>Ближайший правильный период измерения, например для 11 минут будет 10 или 15</returns>
		public static TimeSpan getNearestRightPeriod(TimeSpan period)
		{
			const long DAY_SECONDS = (long)60 * 60 * 24;

			if (_rightPeriods == null)
			{
				_rightPeriods = new List<TimeSpan>();

				for (long i = 1; i <= DAY_SECONDS; i++)
				{
					if (DAY_SECONDS % i == 0)
						_rightPeriods.Add(TimeSpan.FromSeconds(i));
				}
			}

			// The divisor list is built once on first call and reused; it holds every whole-second
			// period that divides a day evenly, ascending from 1 s to 86400 s, so BinarySearch on
			// it is valid. The lazy build is not locked, so two first callers may both build it.
			int pos = _rightPeriods.BinarySearch(period);
			// An exact match returns the request unchanged, e.g. 15 minutes is already a divisor
			// of 86400 seconds.
			if (pos >= 0)
				return period;

			// A negative BinarySearch result is the bitwise complement of the insertion index, so
			// right_from_pos is the first period larger than the request and left_from_pos the one
			// before it. Either may fall outside the list, for a request below 1 s or above a day,
			// and then its distance stays MaxValue.
			int right_from_pos = ~pos;
			int left_from_pos = right_from_pos - 1;

			TimeSpan right_duration = TimeSpan.MaxValue;
			if (right_from_pos >= 0 && right_from_pos < _rightPeriods.Count)
				right_duration = (period - _rightPeriods[right_from_pos]).Duration();

			TimeSpan left_duration = TimeSpan.MaxValue;
			if (left_from_pos >= 0 && left_from_pos < _rightPeriods.Count)
				left_duration = (period - _rightPeriods[left_from_pos]).Duration();

			// On a tie the larger period wins. Example: 11 minutes lies between 10 and 12 minutes
			// (both divide a day), each 1 minute away, so 12 minutes is returned.
			if (right_duration > left_duration)
				return _rightPeriods[left_from_pos];
			else
				return _rightPeriods[right_from_pos];
		}

		/// <summary>
		/// Возвращает дату ближайшего базового времени
		/// </summary>
		/// <param name="baseTime">Базовое время</param>
		/// <returns>Дата</returns>
		public static DateTime getNearestBaseTime(TimeSpan baseTime)
		{
			DateTime time = getHardwareTime();

			// A base time equal to the current time of day counts as passed and moves to tomorrow.
			if (time.TimeOfDay < baseTime)
				return time.Date + baseTime;
			else
				return time.Date.AddDays(1) + baseTime;
		}

		/// <summary>
		/// Функция получения времени последней записи при загрузке архива из устройства.
		/// </summary>
        /// <param name="uid">uid устройства</param>
        /// <returns>Время последней записи</returns>
        public static DateTime getLastDataRecordDateTime(string uid)
        {
            CQuery request = new CQuery((int)MELRILIOQueryCode.GET_LAST_DATARECORD_DATETIME);
            request.setParameter("uid", uid);
            MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, request);
            // No recorded archive time returns MinValue, so callers can treat it as "start from
            // the beginning".
            if (request.isParameterExists("date_time") == false)
                return DateTime.MinValue;
            return request.getParameter<DateTime>("date_time");
        }

		/// <summary>
		/// Возвращает дату предыдуущего измерения
		/// </summary>
		/// <param name="base_time_seconds">Базовое время</param>
		/// <param name="period_seconds">Период измерения</param>
		/// <returns>Дата предыдуущего измерения</returns>
		public static DateTime getPrevMeasureTime(int base_time_seconds, int period_seconds)
		{
			// A zero period would divide by zero, so MinValue is returned instead.
			if (period_seconds == 0)
				return DateTime.MinValue;

			DateTime hardware_time = getHardwareTime();
			DateTime date = hardware_time.Date.AddSeconds(base_time_seconds);

			// If today's base time is still ahead, yesterday's base is used so the elapsed delta
			// is never negative.
			if (date > hardware_time)
				date = date.AddDays(-1);

			TimeSpan delta_time = hardware_time - date;
			// Integer division counts whole periods elapsed since the base time. Example: base 0,
			// period 900 s, hardware time 10:07 gives 36420 s, iter 40, previous 10:00 and next
			// 10:15.
			int iter = (int)delta_time.TotalSeconds / period_seconds;
			return date.AddSeconds(iter * period_seconds);
		}

		/// <summary>
		/// Возвращает дату следующего измерения
		/// </summary>
		/// <param name="base_time_seconds">Базовое время</param>
		/// <param name="period_seconds">Период измерения</param>
		/// <returns>Дата следующего измерения</returns>
		public static DateTime getNextMeasureTime(int base_time_seconds, int period_seconds)
		{
			// A zero period would divide by zero, so MinValue is returned instead.
			if (period_seconds == 0)
				return DateTime.MinValue;

			DateTime hardware_time = getHardwareTime();
			DateTime date = hardware_time.Date.AddSeconds(base_time_seconds);

			// If today's base time is still ahead, yesterday's base is used so the elapsed delta
			// is never negative.
			if (date > hardware_time)
				date = date.AddDays(-1);

			TimeSpan delta_time = hardware_time - date;
			int iter = (int)delta_time.TotalSeconds / period_seconds;
			// One period past the previous measurement; an exact hit on a boundary still yields
			// the following slot.
			return date.AddSeconds((iter + 1) * period_seconds);
		}

		/// <summary>
		/// Возвращает период измерения для датчика в формате необходимом для записи в болванку или прибор.
		/// </summary>
		/// <param name="period"></param>
		/// <returns></returns>
		public static string ConvertPeriodToSeconds(TimeSpan period)
		{
			TimeSpan MaxPeriod = new TimeSpan(1, 0, 0, 0);
			// TimeSpan prints a full day as "1.00:00:00"; the device format needs "24:00:00"
			// instead.
			if (period == MaxPeriod)
				return "24:00:00";
			return period.ToString();
		}

		#endregion

		#region Передача сообщений в окружение
		//=========================================================================
		// Сообщения в окружение сделаны с целью предотвращения ссылки на таблицу
		// из других моделей. Подлинное содержание сообщений могут отличаться, 
		// поэтому итерфейс добавлять нельзя.
		//=========================================================================

		/// <summary>
		/// Передача сообщения клиентам
		/// </summary>
		public static void sendMessageToClients(string msg, bool isInProgress = false, int progressPercent = 0, string uid = "")
		{
			// Timeout is 10 and uid doubles as the cancel action parameter for the progress entry.
			IProcess curProgress = new CProgramProcess();
			curProgress.CancelActionParameter = uid;
			curProgress.IsInProgress = isInProgress;
			curProgress.ProgressPercent = progressPercent;
			curProgress.Text = msg;
			curProgress.Timeout = 10;
			CQuery query = new CQuery((int)MELRILIOQueryCode.SEND_PROCESS_ALL_CLIENTS);
			query.setParameter("Process", curProgress);
			MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, query);
		}

		/// <summary>
		/// Информирует клиентов об обновлении состояния устройства
		/// </summary>
		public static void showStatusMessage(string msg)
		{
			// The text goes through the parameter bus; message 24 carries no payload and only
			// tells listeners to read it.
			ParameterBus.setParameter("status_message", msg);
			MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_STATUS_MESSAGE, null);
		}

		#endregion //Передача сообщений в окружение

		/// <summary>
		/// Отлавливает момент, когда определяется что устройство-праймайм поддерживает электронные марки.
		/// </summary>
		/// <param name="device"></param>
		public static void checkElectronicMarkProperties(IObject device)
		{
            if (device == null)
                return;
			var request = new CQuery((int)MELRILIOQueryCode.CHECK_ELECTRONIC_MARK_PROPERTIES);
			request.setParameter("device", device);
			MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, request);
		}

		#region Методы для работы с датчиками

		//Получить строку данных датчика
		public static IDataRecord getDataRecord(object[] itemArray, DataTable table, 
			string uidColumnName, string timeColumnName)
		{
			return null;
		}

		#endregion

		#region Методы для работы с UID и его компонентами
		
		/// <summary>
		/// Проверить строку UID.
		/// </summary>
		/// <param name="uid">Проверяемый UID.</param>
		/// <returns>Истина, если проверка успешна.</returns>
		public static bool checkUid(string uid)
		{
			//Длина строки равна 16 - соответствует ли UID требованию
			if (string.IsNullOrWhiteSpace(uid))
				return false;

			// A UID is 16 hex characters, i.e. 8 bytes, valid only when the CRC8 over all 8 bytes
			// comes out zero.
			if (uid.Length != 16)
				return false;
			
			//Конвертируем строку в массив байт
			byte[] buf = new byte[8];

			//Будет результат: 
			//0x78 0x56 0x34 0x12 0x67 0x45 0x23 0x01
			AdaptersCommonFunctions.hexToArray(buf, 0, uid);

			//Проверка CRC8 = 0
			if (AdaptersCommonFunctions.getCRC8(ref buf) == 0)
				return true;

			return false;
		}
		#endregion

		#region Разное

		/// <summary>
		/// Возвращает количество страниц памяти устройства
		/// </summary>
		/// <param name="device_group"></param>
		/// <param name="device_type"></param>
		/// <returns></returns>
		public static int getMaxDeviceMemoryPage(int device_group, int device_type)
		{
			// Group 1 is checked by type first; every group and type not listed falls through to 7
			// pages.
			if (device_group == 1 && device_type == 7)
				return 9;
			if (device_group == 1 && device_type == 4)
				return 3;
			if (device_group == 1 && device_type == 5)
				return 3;
			if (device_group == 2)
				return 5;
			if (device_group == 3)
				return 5;
			else
				return 7;
		}

		/// <summary>
		/// Функция получения списка активных регистраторов
		/// </summary>
		/// <returns></returns>
		public static List<IObject> getActiveDataloggersList()
		{
		    return null;
		}

		/// <summary>
		/// Возвращает количество активных регистраторов
		/// </summary>
		/// <returns>Количество активных регистраторов</returns>
		public static int getActiveDataloggersCount()
		{
		    return 0;
		}

		/// <summary>
		/// Возвращает количество активных регистраторов из списка контроллеров
		/// </summary>
		/// <returns>Количество активных регистраторов</returns>
		public static int getActiveDataloggersCount(List<IObjectControllerBase> controllers)
		{
			int count = 0;
			return count;
		}

		public static bool isFWVersionGreaterEqual(object device_object, int version, int revision)
		{
			IActiveDevice device = device_object as IActiveDevice;
			if (device == null) return false;
			int dev_version = 0;
			int.TryParse(device.FirmwareVersion, out dev_version);
			int dev_revision = 0;
			int.TryParse(device.FirmwareRevision, out dev_revision);
			// A firmware field that fails to parse counts as 0. The major version compares first,
			// revision only breaks a tie.
			if (dev_version > version)
				return true;
			if (dev_version == version && dev_revision >= revision)
				return true;
			return false;
		}

		/// <summary>
		/// Создает дескриптор "Устройства-источника" и его значений
		/// <param name="device"></param>
		/// <param name="protocol_name"></param>
		/// </summary>
		/// <returns></returns>
		public static IDeviceDataRecordSourceDescriptor createDeviceRecordSourceDescriptor(IActiveDevice device, string protocol_name)
		{
			return null;
		}

		#endregion //Разное
	}
}

using System;
using System.Windows;

using System.Collections.Generic;
using telrara.Buses;
using telrara.Executors;


namespace bravobex.Adapters
{
	public class CHardwareMessage : IHardwareMessage
	{
		private DateTime _timeout_time;
		private Action<IHardwareMessage> _on_message_timeout;

		#region IHardwareMessage Members

		/// <summary>
		/// Адрес H/W, которому адресованно сообщение.
		/// </summary>
		public string DestinationAddress
		{
			get;
			set;
		}

		/// <summary>
		/// UID устройства, которому адресованно сообщение.
		/// </summary>
		public string DestinationDeviceUID
		{
			get;
			set;
		}

		/// <summary>
		/// Адрес H/W, от которого исходит сообщение.
		/// </summary>
		public string SenderAddress
		{
			get;
			set;
		}

		/// <summary>
		/// UID устройства, от которого исходит сообщение.
		/// </summary>
		public string SenderDeviceUID
		{
			get;
			set;
		}

        /// <summary>
        /// Само устройство, от которого исходит сообщение.
        /// </summary>
        public object SenderDevice
        {
            get;
            set;
        }

		/// <summary>
		/// Строковое сообщение.
		/// Используется для передачи имен, а так же для передачи настроек и
		/// файлов сформированных XSL трансформацией.
		/// </summary>
		public string MessageString
		{
			get;
			set;
		}

		/// <summary>
		/// Строковое сообщение.
		/// Используется для передачи целых чисел
		/// </summary>
		public object MessageData
		{
			get;
			set;
		}

		/// <summary>
		/// Шаблон, на основании котоого был построен пакет.
		/// </summary>
		public string MessageTemplate
		{
			get;
			set;
		}

		/// <summary>
		/// Время передачи сообщения.
		/// </summary>
		public DateTime MessageTime
		{
			get;
			set;
		}

		/// <summary>
		/// Тип канала связи.
		/// </summary>
		public string ChannelType
		{
			get;
			set;
		}

		/// <summary>
		/// Код команды.
		/// </summary>
		public int CommandCode
		{
			set;
			get;
		}

		public int Flags
		{
			set;
			get;
		}

		/// <summary>
		/// Закодированный пакет.
		/// </summary>
		public object EncodedData
		{
			get;
			set;
		}

        /// <summary>
        /// Способ кодирования данных, будет передан обработчику для принятия решения
        /// </summary>
        public string ProtocolName
        {
            get;
            set;
        }

		/// <summary>
		/// Интервал ожидания ответа от устройства.
		/// </summary>
		public TimeSpan AnswerTimeout
		{
			get;
			set;
		}

		/// <summary>
		/// Количество вызовов обработчика таймаута
		/// </summary>
		public int TimeoutEventCount
		{
			get;
			set;
		}

		/// <summary>
		/// Максимальное количество вызовов обработчика таймаута
		/// </summary>
		public int MaxTimeoutEventCount
		{
			get;
			set;
		}

		#endregion

		#region IHardwareMessage Methods

		public CHardwareMessage()
		{
			// MinValue makes checkTimeout report true until updateTimeoutTime is first called.
			_timeout_time = DateTime.MinValue;
			MaxTimeoutEventCount = 2;
			// Defaults: wait 10 seconds for an answer, allow two timeout handler calls.
			AnswerTimeout = new TimeSpan(0, 0, 10);
		}

		public void updateTimeoutTime()
		{
			_timeout_time = DateTime.Now;
		}

		public bool checkTimeout()
		{
			// Elapsed time strictly greater than AnswerTimeout counts as timed out.
			return DateTime.Now - _timeout_time > AnswerTimeout;
		}

		/// <summary>
		/// Метод необходим для приведения  MessageData к реальным данным
		/// </summary>
		public virtual void actualize(object obj)
		{
		}

		public void setOnTimeout(Action<IHardwareMessage> on_timeout)
		{
			_on_message_timeout = on_timeout;
		}

		public void executeOnTimeout()
		{
			// No handler set means a timeout is silently ignored.
			if (_on_message_timeout != null)
				_on_message_timeout(this);
		}

		#endregion
	}
	
	public abstract class CHardwareMessageDecoder : IHardwareMessageDecoder
	{
		/// <summary>
		/// Сообщения, для которых заголовки уже совпали, но декодер не может
		/// определиться с тем, есть ли трейлер.
		/// </summary>
		protected IDictionary<string, IHardwareMessage> _messages;

		/// <summary>
		/// Список декодеров для определения поддерживаемых устройств
		/// </summary>
		protected IList<IHardwareMessageDecoder> _specific_decoders;

		private StorageType _storage_type;
		private DataListSynchronizeType _data_synchronization_type;

		/// <summary>
		/// Конструктор.
		/// </summary>
		public CHardwareMessageDecoder()
		{
			_messages = new Dictionary<string, IHardwareMessage>();

			//Параметр "Тип хранения данных" - файл или база.
			_storage_type = StorageType.XML_FILE;
			// Missing settings are written back with defaults so later readers, and
			// onStorageSettingsChanged, find a value; unrecognised values keep the default.
			if(ConfigBus.isParameterExists("SaveDataTo") == false)
				ConfigBus.setParameter("SaveDataTo", "File");
			string storage_type = ConfigBus.getParameter<string>("SaveDataTo");
			if(string.IsNullOrEmpty(storage_type) == false)
			{
				storage_type = storage_type.ToLower();
				if(storage_type == "file") _storage_type = StorageType.XML_FILE;
				else if(storage_type == "database") _storage_type = StorageType.DATABASE;
				else if (storage_type == "memory") _storage_type = StorageType.MEMORY;
			}
			//Параметр "Тип синхронизации измерений" - при записи(одиночное) или по таймауту(массив)
			_data_synchronization_type = DataListSynchronizeType.ON_FLUSH;
			// Same pattern for the synchronisation mode: default OnFlush, matched
			// case-insensitively.
			if(ConfigBus.isParameterExists("SaveDataEvent") == false)
				ConfigBus.setParameter("SaveDataEvent", "OnFlush");
			string synchronization_type = ConfigBus.getParameter<string>("SaveDataEvent");
			if(string.IsNullOrEmpty(synchronization_type) == false)
			{
				synchronization_type = synchronization_type.ToLower();
				if(synchronization_type == "onflush") _data_synchronization_type = DataListSynchronizeType.ON_FLUSH;
				else if(synchronization_type == "onadd") _data_synchronization_type = DataListSynchronizeType.ON_ADD;
			}
		}

		#region Интерфейсные методы

		/// <summary>
		/// Принять или отбросить сообщение.
		/// </summary>
		/// <param name="message">Исходное сообщение.</param>
		/// <returns>Истина, если сообщение верно.</returns>
		public abstract bool Decode(IHardwareMessage message);

		private IHardwareAdaptersOwner _adapters_owner;

		public IHardwareAdaptersOwner AdaptersOwner
		{
			set
			{
				_adapters_owner = value;
				// Propagates the owner to nested decoders present at assignment time; ones added
				// later do not receive it.
				if (_specific_decoders != null)
				{
					foreach (IHardwareMessageDecoder decoder in _specific_decoders)
						decoder.AdaptersOwner = value;
				}
			}
			get { return _adapters_owner; }
		}
		
		#endregion
		
		/// <summary>
		/// Определение конкретного декодера для устройства
		/// </summary>
		/// <param name="device"></param>
		/// <returns></returns>
		public virtual IHardwareMessageDecoder getDecoderForDevice(object device)
		{
			return null;
		}

		/// <summary>
		/// Получить аппаратное время коммуникации.
		/// </summary>
		/// <returns>Аппаратное время коммуникации.</returns>
		public DateTime getHardwareTime()
		{
			// "local_time_offset" is written nowhere, so, as in CHardwareHelper.getHardwareTime,
			// the system zone's offset stands in when it is missing.
			TimeSpan offset = ParameterBus.getParameter<TimeSpan>("local_time_offset", TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now));
			return DateTime.Now - offset;
		}

		#region Реализация IMessageDecoder

		/// <summary>
		/// Добавление список измерений в коллектор
		/// </summary>
		/// <param name="data_records"></param>
		/// <param name="source_descriptor"></param>
		protected void addDataToCollector(System.Collections.Generic.IList<IDataRecord> data_records, IDataRecordSourceDescriptor source_descriptor, IObjectControllerBase controller = null)
		{
			if (data_records == null)
				return;
			List<telrara.Data.IDataRecord> records = new List<telrara.Data.IDataRecord>();
			foreach (var dr in data_records)
			{
				var crv = dr.Value as CCustomizeDataRecordValue;
				// Records without customized values are skipped; the rest are still converted and
				// sent.
				if (crv == null)
					continue;
				foreach (CDataRecordValueParameter param in crv.getParameters())
				{
					// Only parameters "T" and "F" are forwarded; all others are dropped.
					if (param.Symbol == "T" || param.Symbol == "F")
					{
						telrara.Data.CDataRecord CoreDataRecord = new telrara.Data.CDataRecord();
						CoreDataRecord.MeasureTime = dr.MeasureTime;
						// Sensor records get a per-parameter source ID "uid_T" or "uid_F"; a
						// record whose UID equals its controller's keeps the bare UID.
						if (dr.Uid != dr.controllerUID)
							CoreDataRecord.SourceID = dr.Uid + "_" + param.Symbol;
						else
							CoreDataRecord.SourceID = dr.Uid;
						CoreDataRecord.ParameterName = param.Symbol;
						double val = 0;
						switch (param.Symbol)
						{
							default:
								var tmp = param.GetValue(crv);
								// Only float, double, int and sbyte values are converted; any
								// other type is stored as 0.
								if (tmp is float) { val = (float)tmp; }
								else if (tmp is double) { val = (double)tmp; }
								else if (tmp is int) { val = (int)tmp; }
								else if (tmp is sbyte) { val = (sbyte)tmp; }
								break;
						}
						CoreDataRecord.Value = val;
						records.Add(CoreDataRecord);
					}
				}
			}
			// The query is sent even when records is empty.
			var query = new CQuery((int)telrara.Info.QueryCode.ADD_DATA_RECORDS);
			query.setParameter("DataRecords", records);
			query.setParameter("SectionId", @"sensors");
			MessageBus.sendQuery(query);

			if (controller != null && controller.IsDublicateData)//дублировать данные на модели сенсоров контроллера
			{
				var dquery = new CQuery((int)bravobex.Info.BRAVOBEXQueryCode.ADD_DATA_TO_SPR_EXPORTER);
				dquery.setParameter("DataRecords", records);
				var uid = "";
				// A duplicating controller must also be an IDataSourceDevice, otherwise this cast
				// throws.
				uid = ((IDataSourceDevice)controller).DataObjectUid;
				dquery.setParameter("ControllerUID", uid);
				MessageBus.sendQuery(dquery);
			}
		}
		/// <summary>
		/// Добавление измерений в коллектор
		/// </summary>
		/// <param name="data_record"></param>
		/// <param name="source_descriptor"></param>
		protected void addDataToCollector(IDataRecord data_record, IDataRecordSourceDescriptor source_descriptor, IObjectControllerBase controller = null)
		{
			if (data_record == null)
				return;

			List<IDataRecord> data_records = new List<IDataRecord>();
			// Wraps one record so single and batch paths share the same conversion and sending.
			data_records.Add(data_record);
			addDataToCollector(data_records, source_descriptor, controller);
		}

		#endregion

		#region  Посылка сообщений в окружение

		/// <summary>
		/// Синхронизация параметров оборудования настроек клиента и модели.
		/// </summary>
		public void sendUpdateHardwareParametersMessage()
		{
		}

		/// <summary>
		/// Посылает аппарату обновить ложешнот, поля ввода серийного номера устройства, выбранный тип устройства,а также сообщение.
		/// </summary>
		public void sendUpdateViewsMessage()
		{
			MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_TREE_VIEW, null);
		}

		/// <summary>
		/// Посылает сообщение модели об изменении данных эмуляции.
		/// </summary>
		public void sendDataChangeMessage()
		{
		}

		#endregion


		#region Общие функции декодеров

		protected ISensor createSensor(string sensor_uid, object parent_device)
		{
			return null;
		}

		#endregion // Общие функции декодеров

		#region Обработчкики гинкл

		private void onStorageSettingsChanged(object sender, EventArgs args)
		{
			// Mirrors the constructor's parsing but does not write defaults; empty or unknown
			// values leave the current mode unchanged.
			string storage_type = ConfigBus.getParameter<string>("SaveDataTo");
			if (!string.IsNullOrEmpty(storage_type))
			{
				storage_type = storage_type.ToLower();
				if (storage_type == "file") _storage_type = StorageType.XML_FILE;
				else if (storage_type == "database") _storage_type = StorageType.DATABASE;
				else if (storage_type == "memory") _storage_type = StorageType.MEMORY;
			}
			string synchronization_type = ConfigBus.getParameter<string>("SaveDataEvent");
			if (!string.IsNullOrEmpty(synchronization_type))
			{
				synchronization_type = synchronization_type.ToLower();
				if (synchronization_type == "onflush") _data_synchronization_type = DataListSynchronizeType.ON_FLUSH;
				else if (synchronization_type == "onadd") _data_synchronization_type = DataListSynchronizeType.ON_ADD;
			}
		}

		#endregion
	}
}

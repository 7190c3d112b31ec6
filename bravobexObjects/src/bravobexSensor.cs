/*
 * Models a sensor bound to a channel number and a measured quantity, with optional warning and
 * critical zones that each have a low and a high bound. initialize registers every field as a
 * property. Channel and quantity are read-only setup values, while the zone switches and bounds
 * are user-editable and hidden while the project file is locked. Each user edit of a zone value
 * broadcasts UPDATE_ALL_VIEWS, and entering edit mode unlocks the channel number. Before removal,
 * the sensor sends a query on the message bus to remove the records stored under its data source
 * ID.
 */
namespace bravobex.Objects
{
	using telrara.Buses;
	using telrara.Data;
	using telrara.Executors;
	using telrara.Objects;
	using bravobex;
	using System;
	using System.Collections.Generic;

	public class bravobexSensor : CObject, ISensor, IWarningZoneOwner, IObject, ICloneable
	{
		private int _channelNumber;
		private string _quantityName = string.Empty;
		/// <summary>
		/// Four independent switches, one per zone side, each paired with one bound below. All
		/// start off, with bounds at zero.
		/// </summary>
		private bool _isWarningLowZoneEnabled;
		private bool _isWarningHighZoneEnabled;
		private bool _isCriticalLowZoneEnabled;
		private bool _isCriticalHighZoneEnabled;
		/// <summary>
		/// The setters accept any value, so nothing here keeps a low bound below its high bound or
		/// a warning bound inside its critical one.
		/// </summary>
		private double _warningLowValue;
		private double _warningHighValue;
		private double _criticalLowValue;
		private double _criticalHighValue;

		public override void initialize()
		{
			base.initialize();

			this.IsNameIndexEnabled = true;

			// Init
			
			var p0 = new CIntProperty("ChannelNumber", this, "_channelNumber");
			p0.Category = "Init";
			p0.DisplayName = "Channel";
			// Starts read-only; onChangeEditMode lifts this only while the object is in edit mode.
			p0.IsReadOnly = true;
			this.addProperty(p0);

			// The key is "Quantity", not the accessor's name, and QuantityName's setter uses this
			// same key.
			var p1 = new CStringProperty("Quantity", this, "_quantityName");
			p1.Category = "Init";
			p1.DisplayName = "Quantity";
			p1.IsReadOnly = true;
			this.addProperty(p1);

			var p2 = new CBoolProperty("IsWarningLowZoneEnabled", this, "_isWarningLowZoneEnabled");
			p2.Category = "Zones";
			p2.DisplayName = "IsWarningLowZoneEnabled";
			// Registered as the handler for user changes of this switch; the same handler is
			// attached to all eight zone properties.
			p2.setOnChangedByUser(onZoneChanged);
			p2.IsUnvisibleIfFileLocked = true;
			this.addProperty(p2);

			p2 = new CBoolProperty("IsWarningHighZoneEnabled", this, "_isWarningHighZoneEnabled");
			p2.Category = "Zones";
			p2.DisplayName = "IsWarningHighZoneEnabled";
			p2.setOnChangedByUser(onZoneChanged);
			p2.IsUnvisibleIfFileLocked = true;
			this.addProperty(p2);

			p2 = new CBoolProperty("IsCriticalLowZoneEnabled", this, "_isCriticalLowZoneEnabled");
			p2.Category = "Zones";
			p2.DisplayName = "IsCriticalLowZoneEnabled";
			p2.setOnChangedByUser(onZoneChanged);
			p2.IsUnvisibleIfFileLocked = true;
			this.addProperty(p2);

			p2 = new CBoolProperty("IsCriticalHighZoneEnabled", this, "_isCriticalHighZoneEnabled");
			p2.Category = "Zones";
			p2.DisplayName = "IsCriticalHighZoneEnabled";
			p2.setOnChangedByUser(onZoneChanged);
			p2.IsUnvisibleIfFileLocked = true;
			this.addProperty(p2);

			var p3 = new CDoubleProperty("WarningLowValue", this, "_warningLowValue");
			p3.Category = "Zones_02";
			p3.DisplayName = "WarningLowValue";
			p3.setOnChangedByUser(onZoneChanged);
			p3.IsUnvisibleIfFileLocked = true;
			this.addProperty(p3);

			p3 = new CDoubleProperty("WarningHighValue", this, "_warningHighValue");
			p3.Category = "Zones_02";
			p3.DisplayName = "WarningHighValue";
			p3.setOnChangedByUser(onZoneChanged);
			p3.IsUnvisibleIfFileLocked = true;
			this.addProperty(p3);

			p3 = new CDoubleProperty("CriticalLowValue", this, "_criticalLowValue");
			p3.Category = "Zones_02";
			p3.DisplayName = "CriticalLowValue";
			p3.setOnChangedByUser(onZoneChanged);
			p3.IsUnvisibleIfFileLocked = true;
			this.addProperty(p3);

			p3 = new CDoubleProperty("CriticalHighValue", this, "_criticalHighValue");
			p3.Category = "Zones_02";
			p3.DisplayName = "CriticalHighValue";
			p3.setOnChangedByUser(onZoneChanged);
			p3.IsUnvisibleIfFileLocked = true;
			this.addProperty(p3);
		}

		public override void onChangeEditMode()
		{
			// Passes true when the object is not in edit mode. Leaving edit mode locks the channel
			// number again, and entering it makes the number editable.
			this.setPropertyReadOnly("ChannelNumber", this.IsInEditMode == false);
		}

		/// <summary>
		/// The argument is ignored and the message carries no payload, so every view update is the
		/// same broadcast whichever zone value changed.
		/// </summary>
		private void onZoneChanged(object args)
		{
			MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_ALL_VIEWS, null);
		}

		public override bool isCreatable()
		{
			return true;
		}

		public override string getDefaultName()
		{
			return LocalizerBus.getL("Sensor");
		}

		/// <summary>
		/// Calls the base first, then builds a filter over "sensors" keyed by this sensor's data
		/// source ID and sends a REMOVE_RECORDS query with it.
		/// </summary>
		public override void beforeRemove(List<IObject> removingObjects)
		{
			base.beforeRemove(removingObjects);

			IFindFilter filter = new CFindFilter("sensors", this.getDataSourceID());

			IQuery query = new CQuery((int)telrara.Info.QueryCode.REMOVE_RECORDS);
			query.setParameter("Filter", filter);
			MessageBus.sendQuery(query);
		}

		public int ChannelNumber
		{
			get { return this._channelNumber; }
			// Writes the registered property before the field so both hold the new value. This is
			// the path by which the read-only channel number is set from code.
			set
			{
				// Свойства
				this.setPropertyValue("ChannelNumber", value);
				// Поля
				this._channelNumber = value;
			}
		}

		public string QuantityName
		{
			get { return this._quantityName; }
			set
			{
				// Свойства
				this.setPropertyValue("Quantity", value);
				// Поля
				this._quantityName = value;
			}
		}

		/// <summary>
		/// Включить зону отклонений
		/// </summary>
		public bool IsWarningLowZoneEnabled
		{
			get { return this._isWarningLowZoneEnabled; }
			set
			{
				// Свойства
				this.setPropertyValue("IsWarningLowZoneEnabled", value);
				// Поля
				this._isWarningLowZoneEnabled = value;
			}
		}

		/// <summary>
		/// Включить зону отклонений
		/// </summary>
		public bool IsWarningHighZoneEnabled
		{
			get { return this._isWarningHighZoneEnabled; }
			set
			{
				// Свойства
				this.setPropertyValue("IsWarningHighZoneEnabled", value);
				// Поля
				this._isWarningHighZoneEnabled = value;
			}
		}

		/// <summary>
		/// Включить Критическую зону
		/// </summary>
		public bool IsCriticalLowZoneEnabled
		{
			get { return this._isCriticalLowZoneEnabled; }
			set
			{
				// Свойства
				this.setPropertyValue("IsCriticalLowZoneEnabled", value);
				// Поля
				this._isCriticalLowZoneEnabled = value;
			}
		}

		/// <summary>
		/// Включить Критическую зону
		/// </summary>
		public bool IsCriticalHighZoneEnabled
		{
			get { return this._isCriticalHighZoneEnabled; }
			set
			{
				// Свойства
				this.setPropertyValue("IsCriticalHighZoneEnabled", value);
				// Поля
				this._isCriticalHighZoneEnabled = value;
			}
		}

		/// <summary>
		/// Граница зоны отклонений
		/// </summary>
		public double WarningLowValue
		{
			get { return this._warningLowValue; }
			// Changing a bound here updates the property, but the setter itself sends no
			// UPDATE_ALL_VIEWS message.
			set
			{
				// Свойства
				this.setPropertyValue("WarningLowValue", value);
				// Поля
				this._warningLowValue = value;
			}
		}

		/// <summary>
		/// Граница зоны отклонений
		/// </summary>
		public double WarningHighValue
		{
			get { return this._warningHighValue; }
			set
			{
				// Свойства
				this.setPropertyValue("WarningHighValue", value);
				// Поля
				this._warningHighValue = value;
			}
		}

		/// <summary>
		/// Граница Критического среза
		/// </summary>
		public double CriticalLowValue
		{
			get { return this._criticalLowValue; }
			set
			{
				// Свойства
				this.setPropertyValue("CriticalLowValue", value);
				// Поля
				this._criticalLowValue = value;
			}
		}

		/// <summary>
		/// Граница Критического среза
		/// </summary>
		public double CriticalHighValue
		{
			get { return this._criticalHighValue; }
			set
			{
				// Свойства
				this.setPropertyValue("CriticalHighValue", value);
				// Поля
				this._criticalHighValue = value;
			}
		}
	}
}

/*
 * Models a data registrator in the object tree. It holds its FTP connection settings, its local
 * data folders, a duplication option and its import state. initialize registers each backing field
 * as an editable or read-only property, grouped by category, and the public accessors let other
 * code read and update those values. Most setters push the new value through setPropertyValue
 * before storing it in the field, so the registered property and the field stay equal. The three
 * connection accessors only write the field.
 */
namespace bravobex.Objects
{
	using telrara.Buses;
	using telrara.Objects;
	using System;

	public class bravobexRegistrator : CObject, IRegistrator
	{
		/// <summary>
		/// These connection defaults apply until the user edits them in the FTP category. All three
		/// fields are marked to be hidden while the project file is locked.
		/// </summary>
		protected string _ipAddress = "192.168.1.1";
		protected string _ftpUserName = "user";
		protected string _ftpPass = "pass";
		/// <summary>
		/// Both times start at DateTime.MinValue. Their registered properties are read-only, so
		/// they change only through their setters.
		/// </summary>
		protected DateTime _lastDataImportTime = DateTime.MinValue;
		protected DateTime _lastMeasureTime = DateTime.MinValue;
		protected string _dataFolderName = "";
		protected bool _isDublicateData = false;
		protected string _dublicateDataFolder = "";
		protected string _dataObjectUID = "";
		protected string _firmwareVersion = "";
		protected string _serialNumber = "";

		public override void initialize()
		{
			base.initialize();

			this.IsNameIndexEnabled = true;

			// Общее
			var p0 = new CStringProperty("SerialNumber", this, "_serialNumber");
			// Each property gets this object and the name of its backing field as a string, which
			// matches the field declarations above. Serial number and firmware version are
			// read-only, so they are set from code through their accessors.
			p0.Category = "02_A";
			p0.DisplayName = "SerialNumber";
			p0.IsReadOnly = true;
			this.addProperty(p0);
			p0 = new CStringProperty("FirmwareVersion", this, "_firmwareVersion");
			p0.Category = "02_A";
			p0.DisplayName = "FirmwareVersion";
			p0.IsReadOnly = true;
			this.addProperty(p0);
			p0 = new CStringProperty("IPAddress", this, "_ipAddress");
			p0.Category = "02_FTP";
			p0.DisplayName = "IP";
			// Hides the address, user and password rows while the project file is locked.
			p0.IsUnvisibleIfFileLocked = true;
			this.addProperty(p0);
			p0 = new CStringProperty("FTPUser", this, "_ftpUserName");
			p0.Category = "02_FTP";
			p0.DisplayName = "User";
			p0.IsUnvisibleIfFileLocked = true;
			this.addProperty(p0);
			p0 = new CStringProperty("FTPPass", this, "_ftpPass");
			p0.Category = "02_FTP";
			p0.DisplayName = "Password";
			p0.IsUnvisibleIfFileLocked = true;
			this.addProperty(p0);
			var p2 = new CFolderPathProperty("DataFolderName", this, "_dataFolderName");
			p2.Category = "03_Files";
			p2.DisplayName = "DataFolderName";
			// Widens the edit field for folder paths; the duplicate-data folder below uses the
			// same width.
			p2.WidthEditField = 200;
			this.addProperty(p2);

			var p1 = new CDateTimeProperty("LastDataImportTime", this, "_lastDataImportTime");
			p1.Category = "03_State";
			p1.DisplayName = "LastImportTime";
			p1.WidthEditField = 120;
			p1.IsReadOnly = true;
			this.addProperty(p1);
			p1 = new CDateTimeProperty("LastMeasureTime", this, "_lastMeasureTime");
			p1.Category = "03_State";
			p1.DisplayName = "LastMeasureTime";
			p1.WidthEditField = 120;
			p1.IsReadOnly = true;
			this.addProperty(p1);

			// Duplication is a switch plus a target folder. The folder is stored apart from the
			// switch, so it keeps its value while the switch is off.
			var p4 = new CBoolProperty("IsDublicateData", this, "_isDublicateData");
			p4.Category = "04_DublicateData";
			p4.DisplayName = "IsDublicateData";
			this.addProperty(p4);
			p2 = new CFolderPathProperty("DublicateDataFolder", this, "_dublicateDataFolder");
			p2.Category = "04_DublicateData";
			p2.DisplayName = "DublicateDataFolder";
			p2.WidthEditField = 200;
			this.addProperty(p2);
		}

		public override bool isCreatable()
		{
			return true;
		}

		public override string getDefaultName()
		{
			return LocalizerBus.getL("Registrator");
		}

		/// <summary>
		/// These three accessors assign the field directly and do not call setPropertyValue, unlike
		/// the setters further down.
		/// </summary>
		public string IPAddress
		{
			get { return this._ipAddress; }
			set { this._ipAddress = value; }
		}

		public string FTPUserName
		{
			get { return this._ftpUserName; }
			set { this._ftpUserName = value; }
		}

		public string FTPPass
		{
			get { return this._ftpPass; }
			set { this._ftpPass = value; }
		}

		public DateTime LastDataImportTime
		{
			get { return this._lastDataImportTime; }
			// Updates the registered property first and then the field. The property key must
			// equal the name given in initialize.
			set
			{
				// Свойства
				this.setPropertyValue("LastDataImportTime", value);
				// Поля
				this._lastDataImportTime = value;
			}
		}

		public DateTime LastMeasureTime
		{
			get { return this._lastMeasureTime; }
			set
			{
				// Свойства
				this.setPropertyValue("LastMeasureTime", value);
				// Поля
				this._lastMeasureTime = value;
			}
		}

		public string DataFolderName
		{
			get { return this._dataFolderName; }
			set
			{
				// Свойства
				this.setPropertyValue("DataFolderName", value);
				// Поля
				this._dataFolderName = value;
			}
		}

		public bool IsDublicateData
		{
			get { return this._isDublicateData; }
			set
			{
				// Свойства
				this.setPropertyValue("IsDublicateData", value);
				// Поля
				this._isDublicateData = value;
			}
		}

		public string DublicateDataFolder
		{
			get { return this._dublicateDataFolder; }
			set
			{
				// Свойства
				this.setPropertyValue("DublicateDataFolder", value);
				// Поля
				this._dublicateDataFolder = value;
			}
		}

		public string DataObjectUid
		{
			get { return this._dataObjectUID; }
			set
			{
				// Свойства
				this.setPropertyValue("DataObjectUid", value);
				// Поля
				this._dataObjectUID = value;
			}
		}

		public string FirmwareVersion
		{
			get { return this._firmwareVersion; }
			set
			{
				// Свойства
				this.setPropertyValue("FirmwareVersion", value);
				// Поля
				this._firmwareVersion = value;
			}
		}

		public string SerialNumber
		{
			get { return this._serialNumber; }
			set
			{
				// Свойства
				this.setPropertyValue("SerialNumber", value);
				// Поля
				this._serialNumber = value;
			}
		}
	}
}

/*
 * Holds project-wide import settings: switches for automatic FTP and folder import, the import
 * period, and a hidden project password. The object cannot be deleted and is selected by default.
 * After loading, it publishes through ParameterBus whether the project file is locked, which is
 * true whenever a non-blank password is stored.
 */
namespace bravobex.Objects
{
	using telrara.Buses;
	using telrara.Objects;

	public class bravobexRegistratorManager : CObject, IRegistratorManager
    {
		/// <summary>
		/// Edited through the ImportPeriod property. Nothing here limits the range, so zero or
		/// negative values are stored as given.
		/// </summary>
		protected int _importPeriod = 600; // 10 min
		protected bool _isAutoImportEnabled = false;
		protected bool _isAutoImportFromFolderEnabled = false;
		protected string _projectFilePassword = "";

		public override void initialize()
		{
			base.initialize();

			this.setCanBeDeleted(false);

			// Импорт

			var p = new CBoolProperty("IsAutoImportEnabled", this, "_isAutoImportEnabled");
			p.Category = "02_Import";
			p.DisplayName = "AutoImportFTP";
			// While the file is locked, the import settings become read-only rather than hidden.
			p.IsReadOnlyIfFileLocked = true;
			this.addProperty(p);

			p = new CBoolProperty("IsAutoImportFromFolderEnabled", this, "_isAutoImportFromFolderEnabled");
			p.Category = "02_Import";
			p.DisplayName = "AutoImportFromFolder";
			p.IsReadOnlyIfFileLocked = true;
			this.addProperty(p);

			var p0 = new CIntProperty("ImportPeriod", this, "_importPeriod");
			p0.Category = "02_Import";
			p0.DisplayName = "Period";
			p0.IsReadOnlyIfFileLocked = true;
			this.addProperty(p0);

			// Безопасность

			var p1 = new CStringProperty("ProjectFilePassword", this, "_projectFilePassword");
			p1.Category = "Security";
			p1.DisplayName = "Password";
			// Registered like the other properties but kept out of view in the property grid.
			p1.IsVisible = false;
			this.addProperty(p1);
		}

		public override bool isCreatable()
		{
			return true;
		}

		public override bool isDefaultSelectedObject()
		{
			return true;
		}

		public override string getDefaultName()
		{
			return LocalizerBus.getL("Registrators");
		}

		public override void afterLoad()
		{
			base.afterLoad();
			// Evaluated after base.afterLoad. A password that is null, empty or only spaces gives
			// IsFileLocked false, while "abc" gives true.
			ParameterBus.setParameter("IsFileLocked", !string.IsNullOrWhiteSpace(this._projectFilePassword));
		}

		public bool IsAutoImportEnabled
		{
			get { return this._isAutoImportEnabled; }
			set
			{
				// Свойства
				this.setPropertyValue("IsAutoImportEnabled", value);
				// Поля
				this._isAutoImportEnabled = value;
			}
		}

		public bool IsAutoImportFromFolderEnabled
		{
			get { return this._isAutoImportFromFolderEnabled; }
			set
			{
				// Свойства
				this.setPropertyValue("IsAutoImportFromFolderEnabled", value);
				// Поля
				this._isAutoImportFromFolderEnabled = value;
			}
		}

		public int ImportPeriod
		{
			get { return this._importPeriod; }
			set
			{
				// Свойства
				this.setPropertyValue("ImportPeriod", value);
				// Поля
				this._importPeriod = value;
			}
		}

		/// <summary>
		/// Пароль для проекта
		/// </summary>
		public string ProjectFilePassword
		{
			get { return this._projectFilePassword; }
			set
			{
				// Свойства
				this.setPropertyValue("ProjectFilePassword", value);
				// Поля
				this._projectFilePassword = value;
			}
		}
	}
}

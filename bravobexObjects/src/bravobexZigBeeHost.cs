/*
 * Holds the settings of a host object that cannot be deleted: authorization type, automatic PAN
 * creation, a read-only line state text, and folder import settings. initialize registers these
 * settings as properties under the 02_Additional and 03_Import categories. Each registered
 * property is bound by a field-name string, so the field names must match those strings.
 */
#region Usings

using telrara.Buses;
using telrara.Executors;
using telrara.Objects;
using telrara.Data;
using bravobex.Adapters;

#endregion

namespace bravobex.Objects
{
    public class bravobexZigBeeHost : CObject, ISoftwareHost
    {
        #region Support fields

        /// <summary>
        /// Off by default; the IsAutoCreatePan property reads and writes this field.
        /// </summary>
        private bool _isAutoCreatePan = false;

        #endregion

        #region CObject
        protected bool _isAutoImportFromFolderEnabled;

        public override void initialize()
        {
            base.initialize();
            // Marked undeletable as soon as it is initialized.
            this.setCanBeDeleted(false);
            this.addProperty(new CEnumProperty<MELRILIOAutorizationType>("AuthorizationType", this, "_authorizationType") { Category = "02_Additional", DisplayName = "AuthorizationType", WidthEditField = 170 });
            this.addProperty(new CBoolProperty("IsAutoCreatePan", this, "_isAutoCreatePan") { Category = "02_Additional", DisplayName = "IsAutoCreatePan" });
            // Shown read-only in the editor, so it changes only through the LineStateString
            // setter. It starts as an empty string.
            this.addProperty(new CStringProperty("LineStateString", this, "_lineStateString") { Category = "02_Additional", DisplayName = "LineStateString", IsReadOnly = true });

            this.addProperty(new CBoolProperty("IsAutoImportFromFolderEnabled", this, "_isAutoImportFromFolderEnabled") { Category = "03_Import", DisplayName = "AutoImportFromFolder", IsReadOnlyIfFileLocked = true });
            this.addProperty(new CIntProperty("ImportPeriod", this, "_importPeriod") { Category = "03_Import", DisplayName = "Period", IsReadOnlyIfFileLocked = true });
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("ZigBeeHost");
        }

        #endregion

        #region Properties

        public bool UseDeviceTimeslots //устаревшее свойство, поддерживается для обратной совместимости
        {
            // Reading it always gives false, and anything assigned is ignored.
            get { return false; }
            set { }
        }

        /// <summary>
        /// Defaults to network authorization, which the authorization executor never grants, so new
        /// devices are refused until changed in the editor.
        /// </summary>
        private MELRILIOAutorizationType _authorizationType = MELRILIOAutorizationType.AUTORIZATION_DISABLED;
        public MELRILIOAutorizationType AuthorizationType
        {
            get { return _authorizationType; }
            set
            {
                // Unlike the other setters in this class, this one stores the field without
                // calling setPropertyValue.
                _authorizationType = value;
            }
        }

        private string _lineStateString = string.Empty;
        public string LineStateString
        {
            get { return _lineStateString; }
            set
            {
                base.setPropertyValue("LineStateString", value);
                _lineStateString = value;
            }
        }

        public bool IsAutoCreatePan
        {
            get
            {
                return _isAutoCreatePan;
            }
            set
            {
                base.setPropertyValue("IsAutoCreatePan", value);
                _isAutoCreatePan = value;
            }
        }

        /// <summary>
        /// Defaults to 600. Like the auto-import flag, it is read-only in the editor while the file
        /// is locked.
        /// </summary>
        protected int _importPeriod = 600;
        public int ImportPeriod
        {
            get { return _importPeriod; }
            set
            {
                this.setPropertyValue("ImportPeriod", value);
                _importPeriod = value;
            }
        }

        public bool IsAutoImportFromFolderEnabled
        {
            get { return _isAutoImportFromFolderEnabled; }
            set
            {
                this.setPropertyValue("IsAutoImportFromFolderEnabled", value);
                _isAutoImportFromFolderEnabled = value;
            }
        }
        #endregion
    }
}

/*
 * Holds the settings for one 3D model: the path of a .3ds model file, a mesh name pattern, and a
 * camera pose stored as twelve separate doubles. initialize registers each setting with the base
 * object's property system and binds it by name to its backing field, so the values can be reached
 * both as object properties and through the typed C# properties below. The typed camera properties
 * pack and unpack those doubles into WPF Vector3D and Point3D values, and each setter writes the
 * field and the registered property. When the user picks a new model file, the saved look
 * direction and position are cleared to NaN, and the view, the tree and the meshes are asked to
 * refresh over the message bus.
 */
using telrara.Objects;
using System.Windows.Media.Media3D;
using telrara.Buses;
using telrara.Info;
using bravobex.Info;

namespace bravobex.Objects
{
    public class bravobex3DModelManager: CObject, I3dModelManager
    {
        #region Base

        /// <summary>
        /// Path of the model file, empty until one is chosen. The field's name is passed as text to
        /// the property created in initialize, so renaming the field means changing that string
        /// too.
        /// </summary>
        protected string _modelFileName = string.Empty;

        /// <summary>
        /// Camera pose components. All twelve start as NaN, so until something assigns them, the
        /// Camera getters return vectors and points whose components are all NaN. Each one is
        /// registered as a hidden double property in initialize.
        /// </summary>
        protected double _cameraLookDirectionX = double.NaN;
        protected double _cameraLookDirectionY = double.NaN;
        protected double _cameraLookDirectionZ = double.NaN;
        protected double _cameraPositionX = double.NaN;
        protected double _cameraPositionY = double.NaN;
        protected double _cameraPositionZ = double.NaN;
        protected double _cameraTargetX = double.NaN;
        protected double _cameraTargetY = double.NaN;
        protected double _cameraTargetZ = double.NaN;
        protected double _cameraUpDirectionX = double.NaN;
        protected double _cameraUpDirectionY = double.NaN;
        protected double _cameraUpDirectionZ = double.NaN;

        /// <summary>
        /// Mesh name pattern, empty by default. It is registered as a visible string property in
        /// the Files category and is only stored and exposed here.
        /// </summary>
        protected string _meshNamePattern = string.Empty;

        /// <summary>
        /// Registers fourteen settings. Only the file path and the mesh pattern are visible. The
        /// twelve camera components have IsVisible false and are split by camera vector into
        /// categories 02 to 05, so each vector's X, Y and Z are grouped together.
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            // This is set once here, so every manager instance is non-deletable from the moment it
            // is initialized.
            base.setCanBeDeleted(false);

            CFilePathProperty filePath = new CFilePathProperty("ModelFileName", this, "_modelFileName");
            filePath.Category = "01_Files";
            filePath.DisplayName = "ModelFileName";
            // File dialog filter in the usual description|pattern form, so only .3ds files are
            // offered.
            filePath.Filter = "(*.3ds)|*.3ds;";
            filePath.WidthEditField = 200;
            // Connects the reset-and-refresh handler to edits of the path made by the user.
            filePath.setOnChangedByUser(onModelFileChanged);
            base.addProperty(filePath);

            CStringProperty patternName = new CStringProperty("MeshNamePattern", this, "_meshNamePattern");
            patternName.Category = "01_Files";
            patternName.DisplayName = "MeshNamePattern";
            base.addProperty(patternName);

            // The camera components are hidden from the grid but still registered, so the values
            // written by the typed Camera properties are kept as object properties.
            CDoubleProperty cameraLookDirectionX = new CDoubleProperty("CameraLookDirectionX", this, "_cameraLookDirectionX");
            cameraLookDirectionX.Category = "02_Camera";
            cameraLookDirectionX.DisplayName = "CameraLookDirectionX";
            cameraLookDirectionX.IsVisible = false;
            base.addProperty(cameraLookDirectionX);

            CDoubleProperty cameraLookDirectionY = new CDoubleProperty("CameraLookDirectionY", this, "_cameraLookDirectionY");
            cameraLookDirectionY.Category = "02_Camera";
            cameraLookDirectionY.DisplayName = "CameraLookDirectionY";
            cameraLookDirectionY.IsVisible = false;
            base.addProperty(cameraLookDirectionY);

            CDoubleProperty cameraLookDirectionZ = new CDoubleProperty("CameraLookDirectionZ", this, "_cameraLookDirectionZ");
            cameraLookDirectionZ.Category = "02_Camera";
            cameraLookDirectionZ.DisplayName = "CameraLookDirectionZ";
            cameraLookDirectionZ.IsVisible = false;
            base.addProperty(cameraLookDirectionZ);

            CDoubleProperty cameraPositionX = new CDoubleProperty("CameraPositionX", this, "_cameraPositionX");
            cameraPositionX.Category = "03_Camera";
            cameraPositionX.DisplayName = "CameraPositionX";
            cameraPositionX.IsVisible = false;
            base.addProperty(cameraPositionX);

            CDoubleProperty cameraPositionY = new CDoubleProperty("CameraPositionY", this, "_cameraPositionY");
            cameraPositionY.Category = "03_Camera";
            cameraPositionY.DisplayName = "CameraPositionY";
            cameraPositionY.IsVisible = false;
            base.addProperty(cameraPositionY);

            CDoubleProperty cameraPositionZ = new CDoubleProperty("CameraPositionZ", this, "_cameraPositionZ");
            cameraPositionZ.Category = "03_Camera";
            cameraPositionZ.DisplayName = "CameraPositionZ";
            cameraPositionZ.IsVisible = false;
            base.addProperty(cameraPositionZ);

            CDoubleProperty cameraTargetX = new CDoubleProperty("CameraTargetX", this, "_cameraTargetX");
            cameraTargetX.Category = "04_Camera";
            cameraTargetX.DisplayName = "CameraTargetX";
            cameraTargetX.IsVisible = false;
            base.addProperty(cameraTargetX);

            CDoubleProperty cameraTargetY = new CDoubleProperty("CameraTargetY", this, "_cameraTargetY");
            cameraTargetY.Category = "04_Camera";
            cameraTargetY.DisplayName = "CameraTargetY";
            cameraTargetY.IsVisible = false;
            base.addProperty(cameraTargetY);

            CDoubleProperty cameraTargetZ = new CDoubleProperty("CameraTargetZ", this, "_cameraTargetZ");
            cameraTargetZ.Category = "04_Camera";
            cameraTargetZ.DisplayName = "CameraTargetZ";
            cameraTargetZ.IsVisible = false;
            base.addProperty(cameraTargetZ);

            CDoubleProperty cameraUpDirectionX = new CDoubleProperty("CameraUpDirectionX", this, "_cameraUpDirectionX");
            cameraUpDirectionX.Category = "05_Camera";
            cameraUpDirectionX.DisplayName = "CameraUpDirectionX";
            cameraUpDirectionX.IsVisible = false;
            base.addProperty(cameraUpDirectionX);

            CDoubleProperty cameraUpDirectionY = new CDoubleProperty("CameraUpDirectionY", this, "_cameraUpDirectionY");
            cameraUpDirectionY.Category = "05_Camera";
            cameraUpDirectionY.DisplayName = "CameraDirectionY";
            cameraUpDirectionY.IsVisible = false;
            base.addProperty(cameraUpDirectionY);

            CDoubleProperty cameraUpDirectionZ = new CDoubleProperty("CameraUpDirectionZ", this, "_cameraUpDirectionZ");
            cameraUpDirectionZ.Category = "05_Camera";
            cameraUpDirectionZ.DisplayName = "CameraUpDirectionZ";
            cameraUpDirectionZ.IsVisible = false;
            base.addProperty(cameraUpDirectionZ);

        }
        /// <summary>
        /// Clears look direction and position to NaN through the typed setters, which update both
        /// the fields and the registered properties. Target and up direction keep their values. The
        /// args parameter is not read.
        /// </summary>
        private void onModelFileChanged(object args)
        {
            CameraLookDirection = new Vector3D(double.NaN, double.NaN, double.NaN);
            CameraPosition = new Point3D(double.NaN, double.NaN, double.NaN);

            // After the reset, the 3D view (settings changed), the object tree and the model's
            // meshes are told to refresh, in that order.
            MessageBus.sendMessage((int)BRAVOBEXMessageCode.VIEW_3D_SETTINGS_CHANGED, null);
            MessageBus.sendMessage((int)MessageCode.UPDATE_TREE_VIEW, null);
            // Unlike the two notifications above, the mesh update is sent as a query.
            MessageBus.sendQuery((int)BRAVOBEXQueryCode.UPDATE_3D_MESHES);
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
            // The default name is the localized text for the "3DModel" key.
            return LocalizerBus.getL("3DModel");
        }
        #endregion

        #region Parameters

        /// <summary>
        /// The setter updates the registered property first and then the field, so both hold the
        /// same value afterward.
        /// </summary>
        public string ModelFileName
        {
            get { return this._modelFileName; }
            set
            {
                base.setPropertyValue("ModelFileName", value);
                _modelFileName = value;
            }
        }
        /// <summary>
        /// Holds the loaded WPF model. It is a plain auto-property with no entry added in
        /// initialize, so unlike the other settings it is not part of the registered property set.
        /// </summary>
        public System.Windows.Media.Media3D.Model3D Current3DModel { get; set; }

        /// <summary>
        /// A new vector is built from the three stored components on each get. For example, fields
        /// 0, 0, -1 give Vector3D(0, 0, -1), and before any assignment the result is (NaN, NaN,
        /// NaN). The setter writes each field and then the matching registered property.
        /// </summary>
        public System.Windows.Media.Media3D.Vector3D CameraLookDirection
        {
            get { return new Vector3D(_cameraLookDirectionX, _cameraLookDirectionY, _cameraLookDirectionZ); }
            set 
            {
                _cameraLookDirectionX = value.X;
                _cameraLookDirectionY = value.Y;
                _cameraLookDirectionZ = value.Z;

                base.setPropertyValue("CameraLookDirectionX", value.X);
                base.setPropertyValue("CameraLookDirectionY", value.Y);
                base.setPropertyValue("CameraLookDirectionZ", value.Z);
            }
        }
        /// <summary>
        /// Uses the same pack and unpack scheme as CameraLookDirection, applied to the position
        /// fields.
        /// </summary>
        public System.Windows.Media.Media3D.Point3D CameraPosition
        {
            get { return new Point3D(_cameraPositionX, _cameraPositionY, _cameraPositionZ); }
            set
            {
                _cameraPositionX = value.X;
                _cameraPositionY = value.Y;
                _cameraPositionZ = value.Z;

                base.setPropertyValue("CameraPositionX", value.X);
                base.setPropertyValue("CameraPositionY", value.Y);
                base.setPropertyValue("CameraPositionZ", value.Z);
            }
        }
        /// <summary>
        /// Uses the same scheme, applied to the target fields.
        /// </summary>
        public System.Windows.Media.Media3D.Point3D CameraTarget
        {
            get { return new Point3D(_cameraTargetX, _cameraTargetY, _cameraTargetZ); }
            set
            {
                _cameraTargetX = value.X;
                _cameraTargetY = value.Y;
                _cameraTargetZ = value.Z;

                base.setPropertyValue("CameraTargetX", value.X);
                base.setPropertyValue("CameraTargetY", value.Y);
                base.setPropertyValue("CameraTargetZ", value.Z);
            }
        }
        /// <summary>
        /// Uses the same scheme, applied to the up-direction fields.
        /// </summary>
        public System.Windows.Media.Media3D.Vector3D CameraUpDirection
        {
            get { return new Vector3D(_cameraUpDirectionX, _cameraUpDirectionY, _cameraUpDirectionZ); }
            set 
            {
                _cameraUpDirectionX = value.X;
                _cameraUpDirectionY = value.Y;
                _cameraUpDirectionZ = value.Z;

                base.setPropertyValue("CameraUpDirectionX", value.X);
                base.setPropertyValue("CameraUpDirectionY", value.Y);
                base.setPropertyValue("CameraUpDirectionZ", value.Z);
            }
        }

        /// <summary>
        /// Unlike ModelFileName, this setter assigns the field before it updates the registered
        /// property.
        /// </summary>
        public string MeshNamePattern
        {
            get { return _meshNamePattern; }
            set { this._meshNamePattern = value;
            base.setPropertyValue("MeshNamePattern", value);
            }
        }
        #endregion

    }
}

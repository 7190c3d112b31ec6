/*
 * Colours a 3D mesh by the latest reading of the object it is linked to. addDataSource attaches a
 * data-source child pointing at that object, reusing the mesh's first existing data source when
 * there is one. updateMeshColor first calls updateColorBySourceValue, which reads the first data
 * source's last record and stores a colour in ValueColor. When the linked object owns warning
 * zones, that colour is blended from the zone colours around the value. updateMeshColor then
 * paints LinkedModel with ValueColor when the model is a GeometryModel3D, so the colour reaches
 * the model only through that call.
 */
using telrara.Buses;
using telrara.Common;
using telrara.Data;
using telrara.Executors;
using telrara.Info;
using telrara.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace bravobex.Objects
{
    public class bravobex3DModelMesh
        : CObject
        , I3DModelMesh
    {
        #region Constructors

        #endregion
         
        #region Methods
        //===============================================
        public override void initialize()
        {
            base.initialize();
            this.IsNameIndexEnabled = true;
        }
        //===============================================
        public override bool isCreatable()
        {
            return true;
        }
        //----------------------------------------------------------------------------
        public override string getDefaultName()
        {
            return LocalizerBus.getL("Mesh");
        }
        //===============================================
        public void addDataSource(IObject obj)
        {
            if (obj == null)
                return;

            // Existing data-source children are collected first, so a second link to the same
            // object is ignored and an existing source can be reused.
            List<IDataSource> descs = new List<IDataSource>();
            this.getAllChildsCast<IDataSource>(descs);

            IDataSource dsDesc = descs.FirstOrDefault((ds) => { return ds.LinkedObject == obj; });
            if (dsDesc != null)
                return;

            // With no data source yet, one is created through the message bus, and a failed
            // creation leaves the "Object" parameter null, which ends the method below. Otherwise
            // the first existing source is re-pointed at obj, so the mesh keeps its one source
            // rather than gaining another.
            if (descs.Count == 0)
            {
                CQuery createDataSourceQuery = new CQuery(((int)QueryCode.CREATE_OBJECT), "ClassName", ("bravobexDataSource"));
                MessageBus.sendQuery(createDataSourceQuery);
                dsDesc = createDataSourceQuery.getParameter<IDataSource>("Object", null);
            }
            else 
            {
                dsDesc = descs.First();
            }

            if (dsDesc == null)
                return;

            // Notifications are paused while parent, link and order are set, so listeners see one
            // finished change when they are switched back on. Order is count plus one: 1 for a
            // newly created source, 2 when the single existing source is reused.
            dsDesc.IsChangeNotificationEnabled = false;

            dsDesc.setParent(this);
            dsDesc.LinkedObject = obj;
            dsDesc.Order = descs.Count + 1;
            dsDesc.IsChangeNotificationEnabled = true;
        }
        //===============================================
        public void updateColorBySourceValue()
        {
            // Each missing piece (no data source, no linked object or no record yet) returns early
            // and leaves ValueColor as it was.
            List<IDataSource> descs = new List<IDataSource>();
            this.getAllChildsCast<IDataSource>(descs);
            IDataSource dsDesc = descs.FirstOrDefault();
            if (dsDesc == null)
                return;

            IObject obj = dsDesc.LinkedObject;
            if (obj == null)
                return;

            IDataRecord dataRecord = dsDesc.LastDataRecord;
            if (dataRecord == null)
                return;
            //-------------------------------------------
            Double value = dataRecord.Value;
            // Green is the result whenever the linked object owns no warning zones. Both gradient
            // bounds start as NaN to mean that no bound has been found yet.
            Color mesh_color = Colors.Green;
            Color mesh_gradient_color = Colors.Green;
            Double gradient_from_value = Double.NaN;
            Color mesh_gradient_color_back = Colors.Red;
            Double gradient_from_value_back = Double.NaN;
            Double gv = value;

            IWarningZoneOwner zone = obj as IWarningZoneOwner;
            if (zone != null)
            {
                // Each side prefers its warning threshold and falls back to the critical one only
                // when the warning zone is off.
                Double warning_value_high = Double.NaN;
                Double warning_value_low = Double.NaN;
                if (zone.IsWarningHighZoneEnabled)
                    warning_value_high = zone.WarningHighValue;
                else if (zone.IsCriticalHighZoneEnabled)
                    warning_value_high = zone.CriticalHighValue;

                if (zone.IsWarningLowZoneEnabled)
                    warning_value_low = zone.WarningLowValue;
                else if (zone.IsCriticalLowZoneEnabled)
                    warning_value_low = zone.CriticalLowValue;

                // gv is the centre of the green band. With high 80 and low 20 it is 50; with only
                // high 80 it is 40; with only low 20 it is 30. With no zone enabled it stays equal
                // to value.
                if (!Double.IsNaN(warning_value_high) && !Double.IsNaN(warning_value_low))
                    gv = (warning_value_high + warning_value_low) / 2;
                else if (!Double.IsNaN(warning_value_high))
                {
                    gv = warning_value_high - Math.Abs(warning_value_high) * (0.5);
                }
                else if (!Double.IsNaN(warning_value_low))
                    gv = warning_value_low + Math.Abs(warning_value_low) * (0.5);

                // Zone colours come from configuration and default to red for critical and yellow
                // for warning.
                Color critical_high_color = ConfigBus.getParameter<Color>("CriticalHighColor", Colors.Red);
                Color critical_low_color = ConfigBus.getParameter<Color>("CriticalLowColor", Colors.Red);
                Color warning_high_color = ConfigBus.getParameter<Color>("WarningHighColor", Colors.Yellow);
                Color warning_low_color = ConfigBus.getParameter<Color>("WarningLowColor", Colors.Yellow);
                
                // These checks run from the lowest threshold up, and each match overwrites the
                // last one, so the lower bound ends on the last threshold in this order that value
                // has reached. The later block mirrors this from the highest threshold down, so
                // the upper bound ends on the nearest threshold at or above value.
                if (zone.IsCriticalLowZoneEnabled && value >= zone.CriticalLowValue)
                {
                    gradient_from_value = zone.CriticalLowValue;
                    mesh_gradient_color = critical_low_color;
                }
                if (zone.IsWarningLowZoneEnabled && value >= zone.WarningLowValue)
                {
                    gradient_from_value = zone.WarningLowValue;
                    mesh_gradient_color = warning_low_color;
                }

                if (value >= gv)
                {
                    gradient_from_value = gv;
                    mesh_gradient_color = Colors.Green;
                }

                if (zone.IsWarningHighZoneEnabled && value >= zone.WarningHighValue)
                {
                    gradient_from_value = zone.WarningHighValue;
                    mesh_gradient_color = warning_high_color;
                }
                if (zone.IsCriticalHighZoneEnabled && value >= zone.CriticalHighValue)
                {
                    gradient_from_value = zone.CriticalHighValue;
                    mesh_gradient_color = critical_high_color;
                }
                //---------------------------------------------------
                if (zone.IsCriticalHighZoneEnabled && value <= zone.CriticalHighValue)
                {
                    gradient_from_value_back = zone.CriticalHighValue;
                    mesh_gradient_color_back = critical_high_color;
                }
                if (zone.IsWarningHighZoneEnabled && value <= zone.WarningHighValue)
                {
                    gradient_from_value_back = zone.WarningHighValue;
                    mesh_gradient_color_back = warning_high_color;
                }

                if (value <= gv)
                {
                    gradient_from_value_back = gv;
                    mesh_gradient_color_back = Colors.Green;
                }

                if (zone.IsWarningLowZoneEnabled && value <= zone.WarningLowValue)
                {
                    gradient_from_value_back = zone.WarningLowValue;
                    mesh_gradient_color_back = warning_low_color;
                }
                if (zone.IsCriticalLowZoneEnabled && value <= zone.CriticalLowValue)
                {
                    gradient_from_value_back = zone.CriticalLowValue;
                    mesh_gradient_color_back = critical_low_color;
                }

                // Example with warning low 20, warning high 80 and no critical zones: value 65
                // gives lower bound 50 (green) and upper bound 80 (yellow). getPercent(50, 80, 65)
                // then sets the blend of those two colours. With no zone enabled, both bounds
                // equal value and both colours are green.
                if (!Double.IsNaN(gradient_from_value) && !Double.IsNaN(gradient_from_value_back))
                {
                    Double gradient_value = CCommonFunctions.getPercent(gradient_from_value, gradient_from_value_back, value);
                    mesh_color = CCommonFunctions.getGradient(mesh_gradient_color, mesh_gradient_color_back, gradient_value);
                }
                else 
                {
                    // Only one bound is found when value lies beyond every threshold on one side,
                    // so that bound's colour is used without blending.
                    if (!Double.IsNaN(gradient_from_value))
                    {
                        mesh_color = mesh_gradient_color;
                    }
                    else if (!Double.IsNaN(gradient_from_value_back))
                    {
                        mesh_color = mesh_gradient_color_back;
                    }
                }
            }
            this.ValueColor = mesh_color;
        }
        //===============================================
        public void updateMeshColor()
        {
            // The colour is recomputed first, so each call paints from the latest record.
            this.updateColorBySourceValue();

            // Only a GeometryModel3D has a Material. A null model or another Model3D such as a
            // Model3DGroup is left unchanged, and a new brush and material are built on every
            // call.
            GeometryModel3D geom_model = this._linkedModel as GeometryModel3D;

            if (geom_model != null)
            {
                DiffuseMaterial mat = new DiffuseMaterial(new SolidColorBrush(this.ValueColor));
                geom_model.Material = mat;
            }
        }
        #endregion

        #region Properties
        //===============================================
        protected Model3D _linkedModel = null;
        /// <summary>
        /// The WPF model that this mesh colours is assigned from outside, and within this class
        /// only updateMeshColor reads it.
        /// </summary>
        public Model3D LinkedModel
        {
            get { return _linkedModel; }
            set { _linkedModel = value; }
        }
        //----------------------------------------------------------------------------
        public Color ValueColor { get; set; }
        #endregion
    }
}

/*
 * Computes a derived series by running a Lua formula over the readings of linked objects. It also
 * carries warning and critical zone thresholds that other code, such as the mesh colouring, reads
 * through IWarningZoneOwner. addDataSource attaches linked objects as data-source children, and
 * getFilter and both getData overloads use those children's source IDs to choose records.
 * convertData turns the chosen records into one output record per distinct measurement time,
 * preprocessing the formula once and evaluating it for each time in a single reused Lua state. A
 * zone edit made by the user redraws all views.
 */
using telrara.Buses;
using telrara.Common;
using telrara.Data;
using telrara.Executors;
using telrara.Info;
using telrara.Objects;
using NLua;
using System;
using System.Collections.Generic;
using System.Linq;

namespace bravobex.Objects
{
    public class bravobexDataConvertor
        : CObject
        , IDataConvertor
        , IWarningZoneOwner
    {

        #region Fields

        /// <summary>
        /// Quantity label, filled from the first linked sensor while it is still blank.
        /// </summary>
        private String _quantityName = String.Empty;
        /// <summary>
        /// Formula text, run through the preprocessing in convertData before it reaches Lua; the
        /// default doubles I.
        /// </summary>
        private String _calculation_script = "I*2"; 
        #endregion

        #region Constructors

        #endregion

        #region Methods
        //===============================================
        public override void initialize()
        {
            base.initialize();

            IsNameIndexEnabled = true;

            {
                // Each property binds to a backing field named by a string, so renaming a field
                // needs the matching string changed as well.
                CStringProperty p = new CStringProperty("Quantity", this, "_quantityName");
                p.Category = "Init";
                p.DisplayName = "Quantity";
                p.WidthEditField = 200;
                this.addProperty(p);
            }
            {
                // The script turns read-only while the file is locked, whereas the zone settings
                // below are hidden entirely.
                CStringProperty p = new CStringProperty("CalculationScript", this, "_calculation_script");
                p.Category = "Init";
                p.DisplayName = "CalculationScript";
                p.WidthEditField = 200;
                p.IsReadOnlyIfFileLocked = true;
                this.addProperty(p);
            }
            {
                // Every zone switch and threshold shares onZoneChanged, so a user edit to any of
                // them triggers the redraw.
                CBoolProperty p = new CBoolProperty("IsWarningLowZoneEnabled", this, "_isWarningLowZoneEnabled");
                p.Category = "Zones";
                p.DisplayName = "IsWarningLowZoneEnabled";
                p.setOnChangedByUser(onZoneChanged);
                p.IsUnvisibleIfFileLocked = true;
                this.addProperty(p);
            }
            {
                CBoolProperty p = new CBoolProperty("IsWarningHighZoneEnabled", this, "_isWarningHighZoneEnabled");
                p.Category = "Zones";
                p.DisplayName = "IsWarningHighZoneEnabled";
                p.setOnChangedByUser(onZoneChanged);
                p.IsUnvisibleIfFileLocked = true;
                this.addProperty(p);
            }
            {
                CBoolProperty p = new CBoolProperty("IsCriticalLowZoneEnabled", this, "_isCriticalLowZoneEnabled");
                p.Category = "Zones";
                p.DisplayName = "IsCriticalLowZoneEnabled";
                p.setOnChangedByUser(onZoneChanged);
                p.IsUnvisibleIfFileLocked = true;
                this.addProperty(p);
            }
            {
                CBoolProperty p = new CBoolProperty("IsCriticalHighZoneEnabled", this, "_isCriticalHighZoneEnabled");
                p.Category = "Zones";
                p.DisplayName = "IsCriticalHighZoneEnabled";
                p.setOnChangedByUser(onZoneChanged);
                p.IsUnvisibleIfFileLocked = true;
                this.addProperty(p);
            }
            {
                // The mesh colouring in this document uses a threshold only when its matching
                // switch is on.
                CDoubleProperty p = new CDoubleProperty("WarningLowValue", this, "_warningLowValue");
                p.Category = "Zones_02";
                p.DisplayName = "WarningLowValue";
                p.setOnChangedByUser(onZoneChanged);
                p.IsUnvisibleIfFileLocked = true;
                this.addProperty(p);
            }
            {
                CDoubleProperty p = new CDoubleProperty("WarningHighValue", this, "_warningHighValue");
                p.Category = "Zones_02";
                p.DisplayName = "WarningHighValue";
                p.setOnChangedByUser(onZoneChanged);
                p.IsUnvisibleIfFileLocked = true;
                this.addProperty(p);
            }
            {
                CDoubleProperty p = new CDoubleProperty("CriticalLowValue", this, "_criticalLowValue");
                p.Category = "Zones_02";
                p.DisplayName = "CriticalLowValue";
                p.setOnChangedByUser(onZoneChanged);
                p.IsUnvisibleIfFileLocked = true;
                this.addProperty(p);
            }
            {
                CDoubleProperty p = new CDoubleProperty("CriticalHighValue", this, "_criticalHighValue");
                p.Category = "Zones_02";
                p.DisplayName = "CriticalHighValue";
                p.setOnChangedByUser(onZoneChanged);
                p.IsUnvisibleIfFileLocked = true;
                this.addProperty(p);
            }
        }
        //----------------------------------------------------------------------------
        private void onZoneChanged(object args)
        {
            // The message carries no payload, so every view is redrawn rather than only what
            // shows this object.
            MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null);
        }
        //===============================================
        public override bool isCreatable()
        {
            return true;
        }
        //----------------------------------------------------------------------------
        public override string getDefaultName()
        {
            return LocalizerBus.getL("Formula");
        }
        //===============================================
        public void addDataSource(IObject obj)
        {
            if (obj == null)
                return;

            // A second call with an already linked object is ignored. Unlike the mesh, each new
            // object gets a freshly created source, so a formula can combine several inputs.
            List<IDataSource> descs = new List<IDataSource>();
            this.getAllChildsCast<IDataSource>(descs);

            IDataSource dsDesc = descs.FirstOrDefault((ds) => { return ds.LinkedObject == obj; });
            if (dsDesc != null)
                return;

            CQuery createDataSourceQuery = new CQuery(((int)QueryCode.CREATE_OBJECT), "ClassName", ("bravobexDataSource"));
            MessageBus.sendQuery(createDataSourceQuery);
            dsDesc = createDataSourceQuery.getParameter<IDataSource>("Object", null);
            if (dsDesc == null)
                return;

            dsDesc.IsChangeNotificationEnabled = false;

            dsDesc.setParent(this);
            dsDesc.LinkedObject = obj;
            // Order numbers the sources 1, 2, 3 in the order they were added, counting the sources
            // that were present before this one.
            dsDesc.Order = descs.Count + 1;
            dsDesc.IsChangeNotificationEnabled = true;
             
            // The first linked sensor names the quantity only while the name is blank, and later
            // sensors leave it alone.
            ISensor sensor = obj as ISensor;
            if (sensor != null && String.IsNullOrWhiteSpace(_quantityName))
            {
                this.QuantityName = sensor.QuantityName;
            }
        }
        //=============================================================
        public void getFilter(IFindFilter filter)
        {
            // Source IDs are merged into the caller's filter without duplicates, so several
            // converters can add to one filter. Children with no linked object add nothing.
            if (filter == null)
                return;

            List<IDataSource> sources = new List<IDataSource>();
            this.getAllChildsCast<IDataSource>(sources);

            if (sources.Count == 0)
                return;

            for (int i = 0; i < sources.Count; i++)
            {
                if (sources[i].LinkedObject != null)
                {
                    String id = sources[i].LinkedObject.getDataSourceID();
                    if (filter.SourceID.Contains(id) == false)
                        filter.SourceID.Add(id);
                }
            }
        }
        //=============================================================
        public void getData(List<IDataRecord> records, List<IDataRecord> sourceRecords)
        {
            List<IDataSource> sources = new List<IDataSource>();
            this.getAllChildsCast<IDataSource>(sources);

            if (sources.Count == 0)
                return;

            // objects holds the data-source children themselves, including unlinked ones, for
            // script preprocessing. ids holds only the linked objects' source IDs.
            List<IObject> objects = new List<IObject>();
            List<String> ids = new List<string>();
            for (int i = 0; i < sources.Count; i++)
            {
                if (sources[i].LinkedObject != null)
                {
                    ids.Add(sources[i].LinkedObject.getDataSourceID());
                }
                objects.Add(sources[i]);
            }

            List<IDataRecord> selectedRecords = new List<IDataRecord>();
            // Only records from this converter's own inputs are passed on, and the rest of
            // sourceRecords is ignored.
            foreach (IDataRecord record in sourceRecords)
            {
                if (ids.Contains(record.SourceID))
                    selectedRecords.Add(record);
            }

            List<IDataRecord> outRecords = new List<IDataRecord>();
            this.convertData(selectedRecords, outRecords, objects);
            // Results are appended, so records may already hold entries from earlier calls.
            records.AddRange(outRecords);
        }

        public void getData(List<IDataRecord> records, IFindFilter filter)
        {
            List<IDataSource> sources = new List<IDataSource>();
            this.getAllChildsCast<IDataSource>(sources);

            if (sources.Count == 0)
                return;

            List<IObject> objects = new List<IObject>();
            List<String> ids = new List<string>();
            for (int i = 0; i < sources.Count; i++)
            {
                if (sources[i].LinkedObject != null)
                {
                    ids.Add(sources[i].LinkedObject.getDataSourceID());
                }
                objects.Add(sources[i]);
            }

            // A fresh filter keeps the caller's date range but replaces the caller's sources with
            // this converter's inputs.
            IFindFilter myFilter = new CFindFilter();
            myFilter.StartDate = filter.StartDate;
            myFilter.EndDate = filter.EndDate;
            myFilter.SectionID = "sensors";
            myFilter.SourceID = ids;
            
            CQuery readRecordsQuery = new CQuery(((int)QueryCode.GET_RECORDS));
            readRecordsQuery.setParameter("SectionId", "sensors");
            readRecordsQuery.setParameter("Filter", myFilter);
            MessageBus.sendQuery(readRecordsQuery);
            // If the query leaves no list here, the null reaches convertData, whose type check
            // makes it return with nothing added.
            List<IDataRecord> selectedRecords = readRecordsQuery.getParameter<List<IDataRecord>>("DataRecords");

            List<IDataRecord> outRecords = new List<IDataRecord>();
            this.convertData(selectedRecords, outRecords, objects);
            records.AddRange(outRecords);
        }
         
        public void convertData(Object in_data, Object out_data, List<IObject> objects)
        {
            // Both arguments are typed as Object, and anything that is not an IList of IDataRecord
            // makes the call a no-op.
            IList<IDataRecord> inDatas = in_data as IList<IDataRecord>;
            IList<IDataRecord> outDatas = out_data as IList<IDataRecord>;

            if (inDatas == null)
                return;

            if (outDatas == null)
                return;

            var lua_string_parameters = new Dictionary<String, CLuaScriptParameter>();
            // The formula is preprocessed once per call, and the parameters it yields are then
            // filled in for each time step.
            String scriptForExecution = CScriptCalculationsHelper.preprocessCalculationScript(_calculation_script, lua_string_parameters, objects);
                 
            // Records are sorted by time and grouped by source, and the distinct times drive the
            // loop. Example: source A at t1 and t2 plus source B at t2 and t3 give three output
            // records, for t1, t2 and t3.
            List<IDataRecord> review = new List<IDataRecord>(inDatas.OrderBy(record => record.MeasureTime));
            IEnumerable<IGrouping<String, IDataRecord>> grp_by_source_id = new List<IGrouping<String, IDataRecord>>(review.GroupBy(record => record.SourceID));

            IEnumerable<DateTime> measurement = review.Select(record => record.MeasureTime).Distinct();
            
            // Parameter UIDs are set to source IDs before any values are filled in.
            resolveNames(lua_string_parameters);

            foreach (DateTime measure_time in measurement)
            {
                CScriptCalculationsHelper.updateParameterValues(grp_by_source_id, lua_string_parameters, measure_time);

                String script_to_execute = CScriptCalculationsHelper.createResultScript(scriptForExecution, lua_string_parameters);

                // calculateScript returns null for a blank script, a Lua error, a missing result
                // or a result that is not a Double.
                Double? result = this.calculateScript(script_to_execute);

                // Each output carries this converter's own source ID. When no number comes back,
                // the record is still added, with Value left at whatever CDataRecord starts with.
                IDataRecord outRecord = new CDataRecord();
                outRecord.SourceID = this.getDataSourceID();
                outRecord.MeasureTime = measure_time;
                if (result.HasValue)
                    outRecord.Value = result.Value;
                outDatas.Add(outRecord);
            }
        }

        private void resolveNames(Dictionary<string, CLuaScriptParameter> lua_string_parameters)
        {
            foreach (KeyValuePair<String, CLuaScriptParameter> pair in lua_string_parameters)
            {
                CLuaScriptParameter parameter = pair.Value;
                IObject obj = parameter.DescriptionOwner as IObject;
                
                if (obj != null)
                {
                    // A parameter whose owner is not an IObject gets an empty UID instead of
                    // keeping an older one.
                    parameter.UID = obj.getDataSourceID();
                }
                else 
                { 
                    parameter.UID = string.Empty; 
                }
            }
        }
        //----------------------------------------------------------------------------
        private Double? calculateScript(String script)
        {
            // A blank script returns null without creating the Lua state.
            if (String.IsNullOrWhiteSpace(script))
                return null;
            
            Double? result = null;

            // The Lua state is created on first use and reused by later calls, so globals set by
            // one script stay set for the next. The lock keeps two threads from running scripts on
            // it at once.
            if (_lua == null)
                _lua = new Lua();

            lock (_lua)
            {
                try
                {
                    // A Lua error in the script yields null instead of propagating.
                    _lua.DoString(script);
                }
                catch (NLua.Exceptions.LuaException)
                {
                    return null;
                }

                // The answer is read from the Lua global named result, and nil comes back as null.
                object lua_result = _lua["result"];

                if (lua_result == null)
                    return null;

                try
                {
                    // This is an unboxing cast, so it succeeds only when Lua hands back a boxed
                    // Double. Any other type is swallowed and null is returned.
                    result = (Double)lua_result;
                }
                catch (Exception)
                {
                }
            }
            return result;
        } 
        //----------------------------------------------------------------------------
        public virtual String getCalculationScriptWithChannels()
        {
            String formula = this._calculation_script;
            IDataSource dataSource = this.getChildCast<IDataSource>();
            if (dataSource != null)
            {
                ISensor sensor = dataSource.LinkedObject as ISensor;
                if (sensor != null)
                {
                    formula = formula.Replace(("I"), ("#" + sensor.ChannelNumber.ToString() + "#"));
                }
            }
            return formula;
        }

        #endregion

        #region Properties
        //===============================================
        public String QuantityName
        {
            get { return _quantityName; }
            set
            {
                // The property system is told of the new value before the field is assigned, and
                // the zone properties below follow the same order.
                setPropertyValue("Quantity", value);
                _quantityName = value;
            }
        }
        // === Warning zones =========================================================
        private bool _isWarningLowZoneEnabled;
        public bool IsWarningLowZoneEnabled
        {
            get { return _isWarningLowZoneEnabled; }
            set
            {
                setPropertyValue("IsWarningLowZoneEnabled", value);
                _isWarningLowZoneEnabled = value;
            }
        }

        private bool _isWarningHighZoneEnabled;
        public bool IsWarningHighZoneEnabled
        {
            get { return _isWarningHighZoneEnabled; }
            set
            {
                setPropertyValue("IsWarningHighZoneEnabled", value);
                _isWarningHighZoneEnabled = value;
            }
        }

        private bool _isCriticalLowZoneEnabled;
        public bool IsCriticalLowZoneEnabled
        {
            get { return _isCriticalLowZoneEnabled; }
            set
            {
                setPropertyValue("IsCriticalLowZoneEnabled", value);
                _isCriticalLowZoneEnabled = value;
            }
        }

        private bool _isCriticalHighZoneEnabled;
        public bool IsCriticalHighZoneEnabled
        {
            get { return _isCriticalHighZoneEnabled; }
            set
            {
                setPropertyValue("IsCriticalHighZoneEnabled", value);
                _isCriticalHighZoneEnabled = value;
            }
        }

        private double _warningLowValue;
        public double WarningLowValue
        {
            get { return _warningLowValue; }
            set
            {
                setPropertyValue("WarningLowValue", value);
                _warningLowValue = value;
            }
        }

        private double _warningHighValue;
        public double WarningHighValue
        {
            get { return _warningHighValue; }
            set
            {
                setPropertyValue("WarningHighValue", value);
                _warningHighValue = value;
            }
        }

        private double _criticalLowValue;
        public double CriticalLowValue
        {
            get { return _criticalLowValue; }
            set
            {
                setPropertyValue("CriticalLowValue", value);
                _criticalLowValue = value;
            }
        }

        private double _criticalHighValue;
        public double CriticalHighValue
        {
            get { return _criticalHighValue; }
            set
            {
                setPropertyValue("CriticalHighValue", value);
                _criticalHighValue = value;
            }
        }
       
        #endregion

        #region Fields
        /// <summary>
        /// Lua state shared by calculateScript; it stays null until the first non-blank script
        /// runs.
        /// </summary>
        private NLua.Lua _lua;
        #endregion
    }
}

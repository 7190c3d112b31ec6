/*
 * Defines a configurable data-converter object that holds a quantity name, four alarm thresholds
 * (warning and critical, low and high) and an enable flag for each. initialize registers these as
 * editable properties bound to the fields by name, and any user edit to a zone triggers a refresh
 * of all views. Sources are added as data-source children created through a MessageBus query, up
 * to _maxSourceCount. getCalculationScriptWithChannels rewrites the stored script to use the
 * linked sensor's channel number.
 */
using telrara.Buses;
using telrara.Executors;
using telrara.Objects;
using System;
using System.Collections.Generic;

namespace bravobex.Objects
{
    public class CDataConverterBase : CObject, IWarningZoneOwner
    {
        protected string _calculation_script = "";
        /// <summary>
        /// Limit on data-source children accepted by addDataSource. Zero or less means no limit.
        /// </summary>
        protected int _maxSourceCount = 1;
        protected string _quantityName = string.Empty;
        protected bool _isWarningLowZoneEnabled;
        protected bool _isWarningHighZoneEnabled;
        protected bool _isCriticalLowZoneEnabled;
        protected bool _isCriticalHighZoneEnabled;
        protected double _warningLowValue;
        protected double _warningHighValue;
        protected double _criticalLowValue;
        protected double _criticalHighValue;

        /// <summary>
        /// Each property is bound by the field name string. Renaming one of the fields without
        /// updating its string here would break that binding.
        /// </summary>
        public override void initialize()
        {
            // first call default method to initialize all the basic things	
            base.initialize();
            IsNameIndexEnabled = true;

            var prop = new CStringProperty("Quantity", this, "_quantityName");
            prop.Category = "Init";
            prop.DisplayName = "Quantity";
            prop.WidthEditField = 200;
            addProperty(prop);


            var prop2 = new CBoolProperty("IsWarningLowZoneEnabled", this, "_isWarningLowZoneEnabled");
            prop2.Category = "Zones";
            prop2.DisplayName = "IsWarningLowZoneEnabled";
            // Every zone flag and threshold shares this handler, so any user change redraws all
            // views and shows the new limits.
            prop2.setOnChangedByUser(onZoneChanged);
            addProperty(prop2);

            prop2 = new CBoolProperty("IsWarningHighZoneEnabled", this, "_isWarningHighZoneEnabled");
            prop2.Category = "Zones";
            prop2.DisplayName = "IsWarningHighZoneEnabled";
            prop2.setOnChangedByUser(onZoneChanged);
            addProperty(prop2);

            prop2 = new CBoolProperty("IsCriticalLowZoneEnabled", this, "_isCriticalLowZoneEnabled");
            prop2.Category = "Zones";
            prop2.DisplayName = "IsCriticalLowZoneEnabled";
            prop2.setOnChangedByUser(onZoneChanged);
            addProperty(prop2);

            prop2 = new CBoolProperty("IsCriticalHighZoneEnabled", this, "_isCriticalHighZoneEnabled");
            prop2.Category = "Zones";
            prop2.DisplayName = "IsCriticalHighZoneEnabled";
            prop2.setOnChangedByUser(onZoneChanged);
            addProperty(prop2);

            var prop3 = new CDoubleProperty("WarningLowValue", this, "_warningLowValue");
            prop3.Category = "Zones_02";
            prop3.DisplayName = "WarningLowValue";
            prop3.setOnChangedByUser(onZoneChanged);
            addProperty(prop3);

            prop3 = new CDoubleProperty("WarningHighValue", this, "_warningHighValue");
            prop3.Category = "Zones_02";
            prop3.DisplayName = "WarningHighValue";
            prop3.setOnChangedByUser(onZoneChanged);
            addProperty(prop3);

            prop3 = new CDoubleProperty("CriticalLowValue", this, "_criticalLowValue");
            prop3.Category = "Zones_02";
            prop3.DisplayName = "CriticalLowValue";
            prop3.setOnChangedByUser(onZoneChanged);
            addProperty(prop3);

            prop3 = new CDoubleProperty("CriticalHighValue", this, "_criticalHighValue");
            prop3.Category = "Zones_02";
            prop3.DisplayName = "CriticalHighValue";
            prop3.setOnChangedByUser(onZoneChanged);
            addProperty(prop3);
        }

        private void onZoneChanged(object args)
        {
            MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_ALL_VIEWS, null);
        }

        public override Boolean isCreatable()
        {
            return true;
        }
        public override String getDefaultName()
        {
            return LocalizerBus.getL("Convertor");
        }

        /// <summary>
        /// The new source is created through a CREATE_OBJECT query rather than directly. Nothing is
        /// added if the limit is reached or the query returns no object.
        /// </summary>
        public virtual void addDataSource(IObject obj)
        {
            if (obj == null)
                return;

            List<IDataSource> list = new List<IDataSource>();
            getAllChildsCast(list);
            if (_maxSourceCount > 0)
                if (list.Count >= _maxSourceCount)
                    return;

            IDataSource ds = null;
            CQuery query = new CQuery((int)telrara.Info.QueryCode.CREATE_OBJECT, "ClassName", "bravobexDataSource");
            MessageBus.sendQuery(query);
            ds = query.getParameter<IDataSource>("Object", null);

            if (ds == null)
                return;
            // Change notifications stay off while parent, link and order are set, so the
            // half-built child is never reported. Order is 1-based: with one existing source, the
            // new one gets 2.
            ds.IsChangeNotificationEnabled = false;
            ds.setParent(this);
            ds.LinkedObject = obj;
            ds.Order = list.Count + 1;
            ds.IsChangeNotificationEnabled = true;
            var sensor = obj as ISensor;
            // The sensor's quantity is adopted only when none is set yet, so a name the user
            // entered is kept.
            if (sensor != null)
                if (String.IsNullOrWhiteSpace(_quantityName))
                    QuantityName = sensor.QuantityName;
        }

        public string QuantityName 
        {
            get { return _quantityName; }
            // Updates the registered property first, then the field, so both stay in step. The
            // same pattern is used by every setter below.
            set
            {
                setPropertyValue("Quantity", value);
                _quantityName = value;
            }
        }

        public bool IsWarningLowZoneEnabled
        {
            get { return _isWarningLowZoneEnabled; }
            set
            {
                setPropertyValue("IsWarningLowZoneEnabled", value);
                _isWarningLowZoneEnabled = value;
            }
        }
        public bool IsWarningHighZoneEnabled
        {
            get { return _isWarningHighZoneEnabled; }
            set
            {
                setPropertyValue("IsWarningHighZoneEnabled", value);
                _isWarningHighZoneEnabled = value;
            }
        }
        public bool IsCriticalLowZoneEnabled
        {
            get { return _isCriticalLowZoneEnabled; }
            set
            {
                setPropertyValue("IsCriticalLowZoneEnabled", value);
                _isCriticalLowZoneEnabled = value;
            }
        }
        public bool IsCriticalHighZoneEnabled
        {
            get { return _isCriticalHighZoneEnabled; }
            set
            {
                setPropertyValue("IsCriticalHighZoneEnabled", value);
                _isCriticalHighZoneEnabled = value;
            }
        }

        public double WarningLowValue
        {
            get { return _warningLowValue; }
            set
            {
                setPropertyValue("WarningLowValue", value);
                _warningLowValue = value;
            }
        }
        public double WarningHighValue
        {
            get { return _warningHighValue; }
            set
            {
                setPropertyValue("WarningHighValue", value);
                _warningHighValue = value;
            }
        }
        public double CriticalLowValue
        {
            get { return _criticalLowValue; }
            set
            {
                setPropertyValue("CriticalLowValue", value);
                _criticalLowValue = value;
            }
        }
        public double CriticalHighValue
        {
            get { return _criticalHighValue; }
            set
            {
                setPropertyValue("CriticalHighValue", value);
                _criticalHighValue = value;
            }
        }

        /// <summary>
        /// Uses the data-source child returned by getChildCast. Without a linked sensor, the script
        /// is returned unchanged. "I1" is replaced before "I" so that the "1" is not left behind.
        /// With channel 3, "I1*2+I" becomes "#3#*2+#3#".
        /// </summary>
        public virtual string getCalculationScriptWithChannels()
        {
            string script = _calculation_script;
            IDataSource dataSource = getChildCast<IDataSource>();
            if (dataSource != null)
            {
                var sensor = dataSource.LinkedObject as ISensor;
                if (sensor != null)
                {
                    script = script.Replace("I1", "#" + sensor.ChannelNumber.ToString() +"#");
                    script = script.Replace("I", "#" + sensor.ChannelNumber.ToString()+"#");
                }
            }
            return script;
        }
    }
}

/*
 * Represents one sensor channel: a read-only channel number and quantity name, plus four optional
 * alarm zones (warning and critical, each with a low and a high side). initialize registers every
 * field as a property on the base object. The zone flags and limits are hidden when the file is
 * locked, and any user edit to them broadcasts a refresh of all views through onZoneChanged. When
 * the sensor is deleted, beforeRemove asks the data layer over the message bus to drop the
 * sensor's stored records. Each typed property writes the registered property first and then the
 * field.
 */
using System.Collections.Generic;

using telrara.Objects;
using telrara.Buses;
using bravobex.Adapters;
using telrara.Executors;
using telrara.Data;
using telrara.Info;

namespace bravobex.Objects
{
    public class bravobexAlviriaSensor : CAlviriaSensorBase, ISensor, IWarningZoneOwner
    {
        /// <summary>
        /// Quantity measured on this channel. It is stored under the property key "Quantity", not
        /// "QuantityName", and stays empty until assigned.
        /// </summary>
        string _quantityName = string.Empty;

        /// <summary>
        /// Channel index, 0 by default. It is read-only in the grid, so it changes only when code
        /// assigns ChannelNumber.
        /// </summary>
        int _channelNumber;
        /// <summary>
        /// Per-zone enable flags, all false by default, so a new sensor starts with no zone active.
        /// </summary>
        bool _isWarningLowZoneEnabled, _isWarningHighZoneEnabled, _isCriticalLowZoneEnabled, _isCriticalHighZoneEnabled;
        /// <summary>
        /// Zone limits, all 0 by default.
        /// </summary>
        double _warningLowValue, _warningHighValue, _criticalLowValue, _criticalHighValue;

        public override void initialize()
        {
            base.initialize();
            base.IsNameIndexEnabled = true;

            // Channel and quantity are shown but cannot be edited in the grid. Code sets them
            // through the setters below.
            CIntProperty channelNumber = new CIntProperty("ChannelNumber", this, "_channelNumber");
            channelNumber.Category = "Init";
            channelNumber.DisplayName = "Channel";
            channelNumber.IsReadOnly = true;
            base.addProperty(channelNumber);

            CStringProperty quantityName = new CStringProperty("Quantity", this, "_quantityName");
            quantityName.Category = "Init";
            quantityName.DisplayName = "Quantity";
            quantityName.IsReadOnly = true;
            base.addProperty(quantityName);

            // Each zone flag and each limit hides itself when the file is locked and calls
            // onZoneChanged on a user edit. Flags are placed in the Zones category and limits in
            // Zones_02.
            CBoolProperty isWarningLowZoneEnabled = new CBoolProperty("IsWarningLowZoneEnabled", this, "_isWarningLowZoneEnabled");
            isWarningLowZoneEnabled.Category = "Zones";
            isWarningLowZoneEnabled.DisplayName = "IsWarningLowZoneEnabled";
            isWarningLowZoneEnabled.setOnChangedByUser(onZoneChanged);
            isWarningLowZoneEnabled.IsUnvisibleIfFileLocked = true;
            base.addProperty(isWarningLowZoneEnabled);

            CBoolProperty isWarningHighZoneEnabled = new CBoolProperty("IsWarningHighZoneEnabled", this, "_isWarningHighZoneEnabled");
            isWarningHighZoneEnabled.Category = "Zones";
            isWarningHighZoneEnabled.DisplayName = "IsWarningHighZoneEnabled";
            isWarningHighZoneEnabled.setOnChangedByUser(onZoneChanged);
            isWarningHighZoneEnabled.IsUnvisibleIfFileLocked = true;
            base.addProperty(isWarningHighZoneEnabled);

            CBoolProperty isCriticalLowZoneEnabled = new CBoolProperty("IsCriticalLowZoneEnabled", this, "_isCriticalLowZoneEnabled");
            isCriticalLowZoneEnabled.Category = "Zones";
            isCriticalLowZoneEnabled.DisplayName = "IsCriticalLowZoneEnabled";
            isCriticalLowZoneEnabled.setOnChangedByUser(onZoneChanged);
            isCriticalLowZoneEnabled.IsUnvisibleIfFileLocked = true;
            base.addProperty(isCriticalLowZoneEnabled);

            CBoolProperty isCriticalHighZoneEnabled = new CBoolProperty("IsCriticalHighZoneEnabled", this, "_isCriticalHighZoneEnabled");
            isCriticalHighZoneEnabled.Category = "Zones";
            isCriticalHighZoneEnabled.DisplayName = "IsCriticalHighZoneEnabled";
            isCriticalHighZoneEnabled.setOnChangedByUser(onZoneChanged);
            isCriticalHighZoneEnabled.IsUnvisibleIfFileLocked = true;
            base.addProperty(isCriticalHighZoneEnabled);

            CDoubleProperty warningLowValue = new CDoubleProperty("WarningLowValue", this, "_warningLowValue");
            warningLowValue.Category = "Zones_02";
            warningLowValue.DisplayName = "WarningLowValue";
            warningLowValue.setOnChangedByUser(onZoneChanged);
            warningLowValue.IsUnvisibleIfFileLocked = true;
            base.addProperty(warningLowValue);

            CDoubleProperty warningHighValue = new CDoubleProperty("WarningHighValue", this, "_warningHighValue");
            warningHighValue.Category = "Zones_02";
            warningHighValue.DisplayName = "WarningHighValue";
            warningHighValue.setOnChangedByUser(onZoneChanged);
            warningHighValue.IsUnvisibleIfFileLocked = true;
            base.addProperty(warningHighValue);

            CDoubleProperty criticalLowValue = new CDoubleProperty("CriticalLowValue", this, "_criticalLowValue");
            criticalLowValue.Category = "Zones_02";
            criticalLowValue.DisplayName = "CriticalLowValue";
            criticalLowValue.setOnChangedByUser(onZoneChanged);
            criticalLowValue.IsUnvisibleIfFileLocked = true;
            base.addProperty(criticalLowValue);

            CDoubleProperty criticalHighValue = new CDoubleProperty("CriticalHighValue", this, "_criticalHighValue");
            criticalHighValue.Category = "Zones_02";
            criticalHighValue.DisplayName = "CriticalHighValue";
            criticalHighValue.setOnChangedByUser(onZoneChanged);
            criticalHighValue.IsUnvisibleIfFileLocked = true;
            base.addProperty(criticalHighValue);
        }
        /// <summary>
        /// Sends UPDATE_ALL_VIEWS with no payload, so listeners reload everything rather than just this
        /// sensor.
        /// </summary>
        private void onZoneChanged(object args)
        {
            MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null);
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
        /// Before the sensor is removed, its stored records in the "sensors" section are deleted by
        /// its data source ID (the device uid the records are stored under). Without this step,
        /// data with no owning sensor would remain.
        /// </summary>
        public override void beforeRemove(List<IObject> removingObjects)
        {
            base.beforeRemove(removingObjects);

            // The filter pairs the "sensors" section with this sensor's data source ID, and the
            // REMOVE_RECORDS code tells the receiver to delete the records that match.
            CFindFilter filter = new CFindFilter("sensors", getDataSourceID());
            CQuery query = new CQuery((int)QueryCode.REMOVE_RECORDS);
            query.setParameter("Filter", filter);
            MessageBus.sendQuery(query);
        }

        /// <summary>
        /// The keys passed to setPropertyValue must match the names used in initialize for the grid
        /// and the field to stay in step.
        /// </summary>
        public int ChannelNumber
        {
            get { return _channelNumber; }
            set { base.setPropertyValue("ChannelNumber", value);  _channelNumber = value; }
        }
        public string QuantityName
        {
            get { return _quantityName; }
            set { base.setPropertyValue("Quantity", value);  _quantityName = value; }
        }

        /// <summary>
        /// The zone setters do not broadcast UPDATE_ALL_VIEWS themselves. In this class, only the
        /// user edits wired up in initialize do that.
        /// </summary>
        public bool IsWarningLowZoneEnabled
        {
            get { return _isWarningLowZoneEnabled; }
            set { base.setPropertyValue("IsWarningLowZoneEnabled", value);  _isWarningLowZoneEnabled = value; }
        }
        public bool IsWarningHighZoneEnabled
        {
            get { return _isWarningHighZoneEnabled; }
            set { base.setPropertyValue("IsWarningHighZoneEnabled", value);  _isWarningHighZoneEnabled = value; }
        }
        public bool IsCriticalLowZoneEnabled
        {
            get { return _isCriticalLowZoneEnabled; }
            set { base.setPropertyValue("IsCriticalLowZoneEnabled", value);  _isCriticalLowZoneEnabled = value; }
        }
        public bool IsCriticalHighZoneEnabled
        {
            get { return _isCriticalHighZoneEnabled; }
            set { base.setPropertyValue("IsCriticalHighZoneEnabled", value);  _isCriticalHighZoneEnabled = value; }
        }

        /// <summary>
        /// Limit values are stored as given. No ordering between low and high limits, or between
        /// warning and critical limits, is enforced here.
        /// </summary>
        public double WarningLowValue
        {
            get { return _warningLowValue; }
            set { base.setPropertyValue("WarningLowValue", value);  _warningLowValue = value; }
        }
        public double WarningHighValue
        {
            get { return _warningHighValue; }
            set { base.setPropertyValue("WarningHighValue", value);  _warningHighValue = value; }
        }
        public double CriticalLowValue
        {
            get { return _criticalLowValue; }
            set { base.setPropertyValue("CriticalLowValue", value);  _criticalLowValue = value; }
        }
        public double CriticalHighValue
        {
            get { return _criticalHighValue; }
            set { base.setPropertyValue("CriticalHighValue", value);  _criticalHighValue = value; }
        }

    }
}

/*
 * Describes a data record source that came from a live device communication session: protocol,
 * device name, serial number and session start time. fillDisplayPropertiesList appends these four
 * values after the entries the base class adds. Each one becomes a localized name/value pair under
 * the localized "Source" category for display.
 */
using System;
using System.Collections.Generic;
using telrara.Buses;


namespace bravobex.Adapters
{
    public class CDeviceDataRecordSourceDescriptor : ACDataRecordSourceDescriptor, IDeviceDataRecordSourceDescriptor
    {
        private string _protocol_name = "";
        private string _device_name = "";
        private string _serial_number = "";
        private DateTime _session_start_time;


        public CDeviceDataRecordSourceDescriptor()
        {
            // The description text comes from the localizer, so it uses the language that is
            // current at construction.
            _description = LocalizerBus.getL("DeviceCommunicationSession");
        }


        public override void fillDisplayPropertiesList(List<INamedValue> properties)
        {
            // The base call runs before the null check, so the base also receives a null list;
            // this class then adds nothing.
            base.fillDisplayPropertiesList(properties);
            if (properties == null) return;

            INamedValue property;

            property = new CNamedValue();
            property.CategoryName = LocalizerBus.getL("Source");
            property.DisplayName  = LocalizerBus.getL("ProtocolName");
            property.Value = _protocol_name;
            properties.Add(property);

            property = new CNamedValue();
            property.CategoryName = LocalizerBus.getL("Source");
            property.DisplayName  = LocalizerBus.getL("DataloggerName");
            property.Value = _device_name;
            properties.Add(property);

            property = new CNamedValue();
            property.CategoryName = LocalizerBus.getL("Source");
            property.DisplayName  = LocalizerBus.getL("SerialNumber");
            property.Value = _serial_number;
            properties.Add(property);

            property = new CNamedValue();
            property.CategoryName = LocalizerBus.getL("Source");
            property.DisplayName  = LocalizerBus.getL("SessionStartTime");
            property.Value = _session_start_time;
            // Shows the session start as day.month.year followed by 24-hour time to the second.
            property.Format = "{0:dd.MM.yyyy HH:mm:ss}";
            properties.Add(property);
        }


        public string ProtocolName
        {
            get { return _protocol_name; }
            set { _protocol_name = value; }
        }
        public string DeviceName
        {
            get { return _device_name; }
            set { _device_name = value; }
        }
        public string SerialNumber
        {
            get { return _serial_number; }
            set { _serial_number = value; }
        }
        public DateTime SessionStartTime
        {
            get { return _session_start_time; }
            set { _session_start_time = value; }
        }
    }
}

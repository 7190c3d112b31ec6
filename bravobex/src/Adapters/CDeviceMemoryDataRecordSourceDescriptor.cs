/*
 * Describes a data record source read from a device's stored memory: protocol name, device name,
 * serial number and read time. The controller constructor fills these from whatever interfaces the
 * controller implements. fillDisplayPropertiesList adds them after the base entries as localized
 * name/value pairs under the "Source" category.
 */
using System;
using System.Collections.Generic;
using telrara.Buses;


namespace bravobex.Adapters
{
  public class CDeviceMemoryDataRecordSourceDescriptor : ACDataRecordSourceDescriptor, IDeviceMemoryDataRecordSourceDescriptor
  {
    private string _protocol_name = "";
    private string _device_name = "";
    private string _serial_number = "";
    private DateTime _read_time;


    public CDeviceMemoryDataRecordSourceDescriptor()
    {
      // Both constructors set the same fixed description and protocol name. Only the controller
      // constructor sets the device fields and the read time, so the parameterless one leaves
      // ReadTime at DateTime's default.
      _description  = "Чтение из памяти устройства";
      _protocol_name = "ZigBee";
    }
    public CDeviceMemoryDataRecordSourceDescriptor(IObjectControllerBase controller)
    {
      _description = "Чтение из памяти устройства";
      _protocol_name = "ZigBee";

      // Each field is filled only when the controller implements the matching interface; otherwise
      // it stays an empty string.
      telrara.Objects.IObject obj = controller as telrara.Objects.IObject;
      if (obj != null) _device_name = obj.getName();
      if (controller is IActiveDevice) _serial_number = (controller as IActiveDevice).SerialNumber;
      
      // The read time comes from CHardwareHelper.getHardwareTime when this descriptor is
      // constructed.
      _read_time = CHardwareHelper.getHardwareTime();
    }


    public void fillDisplayPropertiesList(List<INamedValue> properties)
        {
      // The base entries come first. A null list is still passed to the base before this method
      // returns without adding anything.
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
      property.DisplayName  = LocalizerBus.getL("ReadTime");
      property.Value = _read_time;
      // Shows the read time as day.month.year followed by 24-hour time to the second.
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
    public DateTime ReadTime
    {
      get { return _read_time; }
      set { _read_time = value; }
    }
  }
}

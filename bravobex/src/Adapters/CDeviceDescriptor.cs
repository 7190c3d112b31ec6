/*
 * A plain holder for one device's group, type and code numbers, class name, UID and serial number.
 */
using System;

namespace bravobex.Adapters
{
    public class CDeviceDescriptor
    {
        public Int32 DeviceGroup { get; set; }
        public Int32 DeviceType { get; set; }
        public Int32 DeviceCode { get; set; }
        public String ClassName { get; set; }
        public string UID { get; set; }
        public int serialNumber { get; set; }


    }






}

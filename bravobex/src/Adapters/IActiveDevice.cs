/*
 * Defines a device that is also a data source and an object in the object tree. It carries
 * identity, firmware, timing, state-parameter and connection information. Activity is updated
 * through two methods that each take a connection state. The device keeps its last data record and
 * exposes a hook that takes a record value.
 */
using telrara.Objects;
using System;
using System.Windows.Controls;

namespace bravobex.Adapters
{
    /// <summary>
    /// Through ICloneable every implementer must supply Clone, and how deep the copy goes is up to
    /// the implementation.
    /// </summary>
    public interface IActiveDevice: IDataSourceDevice, IObject, ICloneable
    {
        int GroupNumber { get; set; }
        int TypeNumber { get; set; }
        string SerialNumber { get; set; }
        string FirmwareVersion { get; set; }
        string FirmwareRevision { get; set; }
        byte IsDeviceSerial { get; set; }
        int CodeNumber { get; set; }
        ushort DeviceModify { get; set; }        
        
        DateTime FirmwareVersionSetTime { get; set; }
        TimeSpan HardwareTimeDifference { get; set; }
        string DeviceUID { get; set; }

        CStateParametersList StateParameters { get; set; }
        TimeSpan ActivityTimeout { get; set; }

        bool IsEnabled { get; set; }
        string Description {get;set;}
        
        string SegmentGuid { get; set; }
        void updateActivityTime(MELRILIOConnectionState state);
        object getExtendedState();
        MELRILIOConnectionState ConnectionState { get; set; }

        void updateInformationalActivityTime(MELRILIOConnectionState state);
        

        string DefaultName {get;set;}
        string CatologyDeviceName { get; set; }
        void addToPredefinedModel();
        

        IDataRecord LastValue { get; set; }
        void updateLimitsByValue(IDataRecordValue value);

        IObject findInChildByUID(string uid);
    }
}

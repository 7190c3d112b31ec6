/*
 * Data record for one topology table entry: its own UID and a parent UID as strings, a channel
 * number, device group, type and code integers, the device as an untyped object, and a flag asking
 * for extended info. There is no logic or validation.
 */
using System;

namespace bravobex.Adapters
{
    public class COCTopologyTableRecord : IOCTopologyTableRecord
    {
        public string UID
        {
            get;
            set;
        }

        public string parentUID
        {
            get;
            set;
        }

        public int ChannelNumber
        {
            get;
            set;
        }

        public int DeviceGroup
        {
            get;
            set;
        }

        public int DeviceType
        {
            get;
            set;
        }

        public int DeviceCode
        {
            get;
            set;
        }

        public Object Device
        {
            get;
            set;
        }

        public bool IsNeedGetExtendedInfo
        {
            get;
            set;
        }
    }
}

/*
 * Parses a modem NEWNODE line into the node's short ID, EUI64 and parent ID; CZigBeeAdapter caches
 * these by EUI and uses them to find a device's router.
 */
using System;

namespace bravobex.Adapters
{
    public class CZigBeeNodeDescriptor
    {
        public bool fillFromString(String str)
        {
            if (String.IsNullOrEmpty(str)) return false;

            int idx = -1;
            if ((idx = str.IndexOf("NEWNODE:")) < 0) return false;

            // The text after the 8-character NEWNODE: prefix is split on commas, so
            // "NEWNODE:1234,<16 hex>,ABCD" gives NodeID 1234 and ParentNodeID ABCD. A field
            // shorter than its width is left unset, and true is returned once the prefix is found.
            str = str.Substring(idx + 8);

            if (String.IsNullOrEmpty(str)) return false;



            string[] parts = str.Split(',');

            int len = parts.Length;

            if (len >= 1)
            {
                String s = parts[0];
                if (s != null && s.Length >= 4)
                {
                    NodeID = s.Substring(0, 4);
                }

            }
            if (len >= 2)
            {
                String s = parts[1];
                if (s != null && s.Length >= 16)
                {
                    EUI = s.Substring(0, 16);
                }
            }
            if (len >= 3)
            {
                String s = parts[2];
                if (s != null && s.Length >= 4)
                {
                    ParentNodeID = s.Substring(0, 4);
                }

            }



            return true;
        }


        public String NodeID { get; set; }
        public String EUI { get; set; }
        public String ParentNodeID { get; set; }


    }
}

using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Parses the AT+EN answer after "FFD:" or "SINK:" as EUI64, channel, PID and SID, each cut to
    /// a fixed width.
    /// </summary>
    public class CPANDescriptor
    {
        public bool fillFromString(String str)
        {
            if (String.IsNullOrEmpty(str)) return false;

            int idx = -1;
            int marker_length = 4;
            // FFD is looked for first. The marker length changes to 5 only when SINK is what
            // matched, so the cut lands just past the colon.
            if ((idx = str.IndexOf("FFD:")) < 0)
            {
                if ((idx = str.IndexOf("SINK:")) < 0)
                {
                    return false;
                }
                marker_length = 5;
            }

            str = str.Substring(idx + marker_length);

            if (String.IsNullOrEmpty(str)) return false;



            string[] parts = str.Split(',');

            int len = parts.Length;

            if (len >= 1)
            {
                String s = parts[0];
                if (s != null && s.Length >= 16)
                {
                    EUI = s.Substring(0, 16);
                }

            }
            if (len >= 2)
            {
                String s = parts[1];
                if (s != null && s.Length >= 4)
                {
                    Channel = s.Substring(0, 4);
                }
            }
            if (len >= 3)
            {
                String s = parts[2];
                if (s != null && s.Length >= 4)
                {
                    PID = s.Substring(0, 4);
                }

            }

            if (len >= 4)
            {
                String s = parts[3];
                if (s != null && s.Length >= 4)
                {
                    SID = s.Substring(0, 4);
                }

            }




            // True only means a marker was found. Fields that are missing or too short stay null,
            // so callers should not assume Channel or PID are set.
            return true;
        }


        

        public String EUI { get; set; }
        public String Channel { get; set; }
        public String PID { get; set; }
        public String SID { get; set; }
    }
}

/*
 * Cuts fixed-width fields out of comma-separated reply text after a JPAN:, FFD: or SINK: tag. A
 * field that is missing or too short is skipped and keeps its previous value, so one instance can
 * carry values over from earlier parses.
 */
namespace bravobex.Adapters
{
    using System;

    /// <summary>
    /// Holds the PAN fields parsed from a JPAN, FFD or SINK reply.
    /// </summary>
    public class CPANDescriptor
    {
        public string Channel { get; set; }
        public string PID { get; set; }
        public string EPID { get; set; }
        public String EUI { get; set; }
        public String SID { get; set; }

        /// <summary>
        /// Reads the AT+EN answer the adapter receives: the JPAN form first, else the FFD/SINK form.
        /// </summary>
        public bool fillFromString(string str)
        {
            return fillFromJPANString(str) || fillFromFFDString(str);
        }

        /// <summary>
        /// Reads the text after the first "JPAN:". The first part gives 2 characters of Channel,
        /// the second 4 of PID and the third 16 of EPID; any extra characters in a part are
        /// ignored. For "JPAN:11,1A2B,..." Channel is "11" and PID is "1A2B". It returns true
        /// whenever the tag is followed by any text, even if no field was long enough.
        /// </summary>
        public bool fillFromJPANString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            int ind = -1;
            if ((ind = str.IndexOf("JPAN:")) < 0)
            {
                return false;
            }

            str = str.Substring(ind + "JPAN:".Length);

            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            string[] pans = str.Split(',');
            int pans_count = pans.Length;

            if (pans_count >= 1)
            {
                string pan_str = pans[0];

                if (pan_str != null && pan_str.Length >= 2)
                {
                    Channel = pan_str.Substring(0, 2);
                }
            }

            if (pans_count >= 2)
            {
                string pan_str = pans[1];

                if (pan_str != null && pan_str.Length >= 4)
                {
                    PID = pan_str.Substring(0, 4);
                }
            }

            if (pans_count >= 3)
            {
                string pan_str = pans[2];

                if (pan_str != null && pan_str.Length >= 16)
                {
                    EPID = pan_str.Substring(0, 16);
                }
            }

            return true;
        }

        /// <summary>
        /// SINK: is only looked for when there is no FFD:, which sets the tag length to 5 instead
        /// of 4. The parts give EUI (16 characters), then Channel, PID and SID (4 each), so Channel
        /// is four characters here but two in the JPAN form.
        /// </summary>
        public bool fillFromFFDString(String str)
        {
            if (String.IsNullOrEmpty(str)) return false;

            int idx = -1;
            int marker_length = 4;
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




            // Returns true even when no part was long enough to fill a field.
            return true;
        }
    }

}

namespace bravobex.Adapters
{
    using System;

    /// <summary>
    /// Holds the PAN fields parsed from a JPAN reply.
    /// </summary>
    public class CPANDescriptor
    {
        public string Channel { get; set; }
        public string PID { get; set; }
        public string EPID { get; set; }

        /// <summary>
        /// Reads "JPAN:" followed by channel, PID and EPID separated by commas, taking 2, 4 and 16
        /// characters of each. Fields that are too short are left unchanged. Returns true once the
        /// prefix and some text after it are present, even if no field was set.
        /// </summary>
        public bool fillFromString(string str)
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
    }

}

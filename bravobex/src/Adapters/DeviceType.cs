/*
 * Immutable device identity made of integer group, type and code plus serial and modification
 * strings. It can be built from integers, from numeric strings, or from one dot-separated string.
 * Any value that fails to parse as an integer becomes 0.
 */
using System;

namespace bravobex.Adapters
{
    public class DeviceType
    {
        private int _group;
        private int _type;
        private int _code;
        private String _serial;
        private String _modification;

        public DeviceType(int group, int type, int code, String serial, String modification)
        {
            _group = group;
            _type = type;
            _code = code;
            _serial = serial;
            _modification = modification;
        }

        public DeviceType(String group, String type, String code, String serial, String modification)
        {
            _group = parseToInt(group);
            _type = parseToInt(type);
            _code = parseToInt(code);
            _serial = serial;
            _modification = modification;
        }

        public DeviceType(string rawType)
        {
            // rawType must be non-null. Three parts give serial and modification "0", as in
            // "1.2.3"; five parts take them from the string, as in "1.2.3.S.M". Any other count
            // leaves group, type and code at 0 and serial and modification null.
            string[] vals = rawType.Split('.');
            if(vals.Length == 3)
            {
                _group = parseToInt(vals[0]);
                _type = parseToInt(vals[1]);
                _code = parseToInt(vals[2]);
                _serial = "0";
                _modification = "0";
            }
            else if(vals.Length == 5)
            {
                _group = parseToInt(vals[0]);
                _type = parseToInt(vals[1]);
                _code = parseToInt(vals[2]);
                _serial = vals[3];
                _modification = vals[4];
            }
        }

        private int parseToInt(String str)
        {
            int res = 0;
            // TryParse sets res to 0 on failure, so null, empty or non-numeric text such as "x"
            // yields 0.
            int.TryParse(str, out res);
            return res;
        }

        public int Group
        {
            get
            {
                return _group;
            }
        }
        public int Type
        {
            get
            {
                return _type;
            }
        }
        public int Code
        {
            get
            {
                return _code;
            }
        }

        public string Serial
        {
            get
            {
                return _serial;
            }
        }

        public string Modification
        {
            get
            {
                return _modification;
            }
        }
    }

}

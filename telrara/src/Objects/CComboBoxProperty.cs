/*
 * Single-choice property whose value is one key/value pair, saved in the &quot;-wrapped Key= and
 * Value= form and parsed back. The Items dictionary is created empty by both constructors and is
 * not used by parse or ToString.
 */
using System;
using System.Collections.Generic;
using telrara.Common;

namespace telrara.Objects
{
    public class CComboBoxProperty : CProperty<KeyValuePair<string, object>>
    {
        public CComboBoxProperty()
        {
            setup();
        }

        public CComboBoxProperty(string name, IObject linkedObject, string fieldName)
            : base(name, linkedObject, fieldName)
        {
            setup();
        }

        private void setup()
        {
            Items = new Dictionary<string, object>();
        }

        public Dictionary<string, object> Items { get; set; }

        public override string ToString()
        {
            synchronizeField();
            // An empty or missing key counts as no selection and saves as an empty string, even
            // when a value is set.
            if (String.IsNullOrEmpty(_value.Key))
            {
                return string.Empty;
            }
            string str = "";
            if (!String.IsNullOrEmpty(_value.Key))
            {
                // The format is "&quot;Key=k&quot;&quot;Value=v&quot;". When the value is null,
                // only the key part is written.
                str = "&quot;" + "Key=" + _value.Key + "&quot;";
                if (_value.Value != null)
                    str += "&quot;" + "Value=" + _value.Value.ToString() + "&quot;";

            }

            return str;
        }

        public override object parse(string str)
        {
            double parsedDouble;
            string key = null;
            string value = null;
            KeyValuePair<string, object> parsedKeyValuePair;

            // Null or empty text selects the default pair, whose key and value are both null.
            if (string.IsNullOrEmpty(str))
            {
                parsedKeyValuePair= new KeyValuePair<string, object>();
            }
            else
            {
                string[] subProperties = str.Split(new string[] { "&quot;" }, StringSplitOptions.RemoveEmptyEntries);

                // Each piece is matched by its prefix. A later Key= or Value= piece overwrites an
                // earlier one, and a missing Key= piece leaves the key null.
                foreach (string property in subProperties)
                {
                    if (property.Substring(0, 4) == "Key=")
                    {
                        key = property.Substring(4);
                    }
                    else if (property.Substring(0, 6) == "Value=")
                    {
                        value = property.Substring(6);
                    }
                }

                // The value is kept only as a double. "&quot;Key=Size&quot;&quot;Value=2.5&quot;"
                // gives ("Size", 2.5) when TryStrToDouble accepts "2.5", while a non-numeric value
                // is read back as null.
                if (value != null && CCommonFunctions.TryStrToDouble(value, out parsedDouble))
                {
                    parsedKeyValuePair = new KeyValuePair<string, object>(key, parsedDouble);
                }
                else {
                    parsedKeyValuePair = new KeyValuePair<string, object>(key, null);
                }
            }

            setValue(parsedKeyValuePair);


            return parsedKeyValuePair;
        }
    }
}

/*
 * Double property with limits, a lenient parser and optional display formatting through a
 * composite format string and a measure unit.
 */
using telrara.Common;
using System;

namespace telrara.Objects
{
	public class CDoubleProperty:CLimitedProperty<double>
	{

        //To translate format info to user 
        //see format info in http://msdn.microsoft.com/en-us/library/0c899ak8.aspx
        protected string _format;

		public CDoubleProperty()
		{

		}

		public CDoubleProperty(string name, IObject linkedObject, string fieldName)
			:base(name, linkedObject, fieldName)
		{

		}
	

		public override object parse(string str)
		{
			// Blank text stores 0. Rejected text is cut one character at a time from the end until
			// a prefix parses. So "12.5 mm" is retried as "12.5 m", then as "12.5 " trimmed to
			// "12.5", which stores 12.5. If no prefix parses, result keeps whatever the last
			// attempt left in it.
			double result = 0.0f;
			if (string.IsNullOrWhiteSpace (str))
			{
				result = 0.0f;
			}
            else if(!CCommonFunctions.TryStrToDouble(str, out result))
            {

                //use from last to the beginning, 
                //for skipping  garbage
                for (int i = str.Length - 1; i > 0; i--)
                {
                    //Information about translate to number
                    //https://msdn.microsoft.com/en-en/library/502f7ca2(v=vs.110).aspx
                    if(CCommonFunctions.TryStrToDouble(str.Substring(0,i).Trim(), out result))
                        break;
                }

            } 
			// The value is stored in every branch, including the fallback.
			setValue (result);
            return result;
		}

        public override string ToFormattedString()
        {
            synchronizeField();
            if (double.IsNaN(_value))
            {
                return "---";
            }

            // _format must be a composite pattern such as "{0:0.00}". With that pattern and the
            // unit "Inch", 3.14159 shows as "3.14 Inch", using the current culture's decimal
            // separator. NaN always shows as "---", whatever the format.
            if (string.IsNullOrWhiteSpace(_format))
            {
                return _value.ToString();
            }
            if (string.IsNullOrWhiteSpace(_measureUnit))
            {
                return string.Format(_format, _value);
            }

            //doing in format "{0:0.00} Inch"
            //where "0.00" - definition format and "Inch" - measure unite
            return string.Format(_format + " " + _measureUnit, _value);
        }
        public string Format 
        {
            get
            {
                return _format;
            }
            set
            {
                _format = value;
            }
        }
    }
}

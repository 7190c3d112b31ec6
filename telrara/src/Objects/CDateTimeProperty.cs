/*
 * Date-time property saved and read in the fixed pattern dd/MM/yyyy HH:mm:ss.
 */
using System;
using System.Globalization;

namespace telrara.Objects
{
	public class CDateTimeProperty:CProperty<DateTime>
	{
		public CDateTimeProperty()
		{

		}

		public CDateTimeProperty(string name, IObject linkedObject, string fieldName)
			:base(name, linkedObject, fieldName)
		{

		}

		public override object parse(string str)
		{
			DateTime converted = DateTime.MinValue;
			// A null provider means the current culture supplies the / and : separators. On a
			// mismatch the stored value is left untouched and DateTime.MinValue is returned.
			if(DateTime.TryParseExact(str,"dd/MM/yyyy HH:mm:ss", null, DateTimeStyles.None,out converted))
			{
				setValue (converted);
				return converted;
			}
			return converted;
		}

		public override string ToString()
		{
			synchronizeField ();
			DateTime time = _value;
			return time.ToString ("dd/MM/yyyy HH:mm:ss");
		}

	}
}

/*
 * Boolean property whose parse turns text into a bool. On unparseable text the stored value is
 * left alone and false is returned.
 */
using telrara.Common;

namespace telrara.Objects
{
	public class CBoolProperty:CProperty<bool>
	{
		public CBoolProperty()
		{

		}

		public CBoolProperty(string name, IObject linkedObject, string fieldName)
			:base(name, linkedObject, fieldName)
		{

		}
			

		public override object parse(string str)
		{
			bool result;
			if (bool.TryParse (str, out result))
			{
				setValue (result);
			}
            return result;
		}
	}
}

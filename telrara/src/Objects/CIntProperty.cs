/*
 * Integer property with no behaviour beyond the base class constructors.
 */
namespace telrara.Objects
{
	public class CIntProperty:CProperty<int>
	{
		public CIntProperty()
		{

		}

		public CIntProperty(string name, IObject linkedObject, string fieldName)
			:base(name, linkedObject, fieldName)
		{

		}
	}
}

/*
 * Property with MinValue and MaxValue bounds, held as doubles whatever T is. Nothing here checks
 * values against them.
 */
using telrara.Common;
namespace telrara.Objects
{
	public class CLimitedProperty<T> : CProperty<T>,ILimitedProperty
	{
		public CLimitedProperty()
		{

		}

		public CLimitedProperty(string name, IObject linkedObject, string fieldName)
			:base(name, linkedObject, fieldName)
		{

		}
		public double MinValue { get; set; }
		public double MaxValue { get; set; }
	}
}

/*
 * String property for a folder path that adds nothing beyond its two constructors.
 */
using telrara.Common;

namespace telrara.Objects
{
	public class CFolderPathProperty:CProperty<string>
	{
		public CFolderPathProperty()
		{

		}

		public CFolderPathProperty(string name, IObject linkedObject, string fieldName)
			:base(name, linkedObject, fieldName)
		{
		}
	}
}

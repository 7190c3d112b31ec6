/*
 * String property for a file path, plus a Filter string that defaults to empty and is only stored
 * here.
 */
using telrara.Common;

namespace telrara.Objects
{
	public class CFilePathProperty:CProperty<string>
	{
		string _filter=string.Empty;

		public CFilePathProperty()
		{

		}

		public CFilePathProperty(string name, IObject linkedObject, string fieldName)
			:base(name, linkedObject, fieldName)
		{

		}

		public string Filter
		{
			get
			{
				return _filter;
			}
			set
			{
				_filter = value;
			}
		}

	}
}

/*
 * String property that also carries an Items list. Both constructors leave Items null, so a caller
 * must assign it before use.
 */
using System.Collections.Generic;
using telrara.Common;

namespace telrara.Objects
{
    public class CStringListProperty : CProperty<string>
	{
        public List<string> Items { get; set; }

        public CStringListProperty()
        {
            Items = null;
        }

        public CStringListProperty(string name, IObject linkedObject, string fieldName)
           : base(name, linkedObject, fieldName)
        {
        }
    }
}

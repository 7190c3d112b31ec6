using telrara.Common;
using System.Collections.Generic;

namespace telrara.Objects
{
	///<summary>
	///Correct using: <para/>
	///1. Create new class inherited from this class. <para/>
	///2. Override function setup. <para/>
	///3. Create items list in setup. <para/>
	///Example: <para/>
	///public class CMyEnum : CEnumPropertyBase <para/>
	///{<para/>
	///	public override void setup() <para/>
	///	{ <para/>
	///		Items = new List&lt;string&gt;{"First_Item", "Second_Item"}; <para/>
	///	} <para/>
	///}</summary>
	public class CEnumPropertyBase : CProperty<int>
	{
		/// <summary>
		/// Filled in by a subclass's setup. The int value is presumably an index into this list.
		/// </summary>
		public List<string> Items;

        public CEnumPropertyBase()
        {
            setup();
        }

        public CEnumPropertyBase(string name, IObject linkedObject, string fieldName)
			:base(name, linkedObject, fieldName)
		{
            // setup runs after the base constructor, so Items is not set yet while that
            // constructor runs.
            setup();
		}

        public virtual void setup()
        {
        }

    }
}

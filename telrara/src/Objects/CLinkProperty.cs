/*
 * Property that links to another object by its ID: parse resolves the ID through the owner's
 * model, and ToString writes the linked object's ID back. The last parsed ID is kept so that
 * CObject.restorePointers can resolve links that failed while the model was still loading.
 */
using telrara.Buses;
using telrara.Common;
using telrara.Model;
namespace telrara.Objects
{
	public class CLinkProperty:CProperty<IObject>
	{
		private bool _isUseCachedValues = false;
		private bool _isRemoveOwnerWithLinkedObject = false;
		//need for restoring after model loading. Last value that was parsed.
		private string _lastParsedValueObjectID = string.Empty;

		public CLinkProperty()
		{

		}

		public CLinkProperty(string name, IObject linkedObject, string fieldName)
			:base(name, linkedObject, fieldName)
		{

		}

		public override object parse(string str)
		{
			// Recorded before resolving, so the ID survives when there is no owner, no model or no
			// matching object and the value becomes null.
			_lastParsedValueObjectID = str;
			IObject result = null;
			if(_linkedObject!=null)
			{
                IModel model = _linkedObject.Model;
                if (model != null)
                {
                    // IsUseCachedValues picks getObjectByIdCached over getObjectById.
                    if (_isUseCachedValues)
                    {
                        result = model.getObjectByIdCached(str);
                    }
                    else
                    {
                         result = model.getObjectById(str);
                    }
                }
			}
			setValue (result);
            return result;
		}

		public override string ToString()
		{
			// Reads _value directly without synchronizeField. No link saves as an empty string.
			if(_value==null)
			{
				return string.Empty;
			}

            return _value.getId();
		}

		public bool IsUseCachedValues
		{
			get
			{
				return _isUseCachedValues;
			}
			set
			{
				_isUseCachedValues = value;
			}
		}

		public bool isRemoveOwnerWithLinkedObject
		{
			get
			{
				return _isRemoveOwnerWithLinkedObject;
			}
			set
			{
				_isRemoveOwnerWithLinkedObject = value;
			}
		}

		public string LastParsedValueObjectID
		{
			get
			{
				return _lastParsedValueObjectID;
			}
			set
			{
				_lastParsedValueObjectID = value;
			}
		}
	}
}

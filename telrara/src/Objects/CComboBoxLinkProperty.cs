/*
 * Link property that also carries a caller-supplied function producing the key/object pairs a
 * combo box can offer.
 */
using System;
using System.Collections.Generic;
using telrara.Common;

namespace telrara.Objects
{
    public class CComboBoxLinkProperty:CLinkProperty
    {
        private Func<List<KeyValuePair<string, object>>> _getItemsFunction;

        public CComboBoxLinkProperty()
        {

        }

        public CComboBoxLinkProperty(string name, IObject linkedObject, string fieldName)
			:base(name,linkedObject,fieldName)
        {

		}
        
        /// <summary>
        /// Calls the supplied function on every request, so the list is rebuilt each time. Returns
        /// null until setGetItemsFunctions has been called.
        /// </summary>
        public List<KeyValuePair<string, object>> getObjectsList()
        {
            if (_getItemsFunction != null)
                return _getItemsFunction();

            return null;
        }
        
        public void setGetItemsFunctions(Func<List<KeyValuePair<string, object>>> getItemsFunction)
        {
            _getItemsFunction = getItemsFunction;
        }

    }
}

/*
 * Multi-selection property whose value is a dictionary of selected keys, saved as a run of
 * &quot;-wrapped keys and read back with null values. Items and SelectedItems are separate public
 * dictionaries created empty by both constructors; parse and ToString work only on the property
 * value, not on these.
 */
using System;
using System.Collections.Generic;

namespace telrara.Objects
{
    public class CComboBoxMultiProperty: CProperty<Dictionary<string, object>>
    {
        public Dictionary<string, object> Items;
        public Dictionary<string, object> SelectedItems;

        public delegate double GetCalcValue();

        /// <summary>
        /// Optional callback that stays null unless a caller assigns it.
        /// </summary>
        public GetCalcValue getCalcValue;

        public CComboBoxMultiProperty()
        {
            setup();
            getCalcValue = null;
        }

        public CComboBoxMultiProperty(string name, IObject linkedObject, string fieldName)
            : base(name, linkedObject, fieldName)
        {
            setup();
        }

        private void setup()
        {
            Items = new Dictionary<string,object>();
            SelectedItems = new Dictionary<string, object>();
        }

        public override string ToString()
        {
            synchronizeField();
            // A null dictionary saves as an empty string.
            if (_value == null)
            {
                return string.Empty;
            }
            string str = "";
            foreach (KeyValuePair<string, object> selectedItem in _value)
            {
                // Writes only the keys, for example &quot;A&quot;&quot;B&quot;. The values are
                // never saved.
                str += "&quot;" + selectedItem.Key + "&quot;"; 
            }
            return str;
        }

        /// <summary>
        /// Splitting on the &amp;quot; marker drops empty pieces, so
        /// "&amp;quot;A&amp;quot;&amp;quot;B&amp;quot;" gives keys A and B, each with a null value.
        /// A repeated key makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public override object parse(string str)
        {
            Dictionary<string, object> _selectedItems=new Dictionary<string,object>();
            string[] selectedItems = str.Split(new string[] { "&quot;" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string item in selectedItems)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    _selectedItems.Add(item,null);
                }
            }
            setValue(_selectedItems);
            
            return _selectedItems;
        }
    }
}

namespace telrara.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using telrara.Buses;

    /// <summary>
    /// Items and SelectedIndex both follow the order of Enum.GetValues, so entry i of Items names
    /// the same enum value that SelectedIndex i selects.
    /// </summary>
    public class CEnumProperty<T> : CProperty<T>, IListSelectProperty
    {
        public CEnumProperty()
        {
            // Both constructors call setup, so Items is filled as soon as the object exists.
            this.setup();
        }

        public CEnumProperty(string name, IObject linkedObject, string fieldName)
            : base(name, linkedObject, fieldName)
        {
            this.setup();
        }

        #region Properties

        public List<string> Items { get; set; }

        public int SelectedIndex
        {
            get
            {
                // Compares enum names as strings, so a current value that matches no declared name
                // (such as an undefined number) gives -1.
                return Enum.GetValues(typeof(T))
                          .OfType<object>()
                          .ToArray()
                          .Select(c => c.ToString())
                          .ToList()
                          .IndexOf(this._value.ToString());
            }

            set
            {
                var vals = Enum.GetValues(typeof(T)).OfType<object>().ToArray();
                // Indexes the raw value array with no range check, so -1 or a value past the end
                // throws.
                var selected = vals[value];
                this.setValue((T)selected);
            }
        }

        #endregion

        public virtual void setup()
        {
            this.Items = new List<string>();
            var vals = Enum.GetValues(typeof(T)).OfType<object>().ToArray();
            // Items hold localized text, not raw names, so pass SelectedIndex rather than an Items
            // entry when choosing a value.
            var strs = vals.Select(c => LocalizerBus.getL(c.ToString())).ToArray();
            this.Items.AddRange(strs);
        }


        public override string ToString()
        {
            // Gives the raw enum name, which parse matches exactly.
            return this._value.ToString();
        }

        public override object parse(string str)
        {
            var opts = Enum.GetValues(typeof(T)).OfType<object>().ToArray();
            // Matching is exact and case-sensitive; with no match the current value stays.
            var selected = opts.FirstOrDefault(x => x.ToString() == str);
            if (selected != null)
                this.setValue((T)selected);
            return this._value;
        }
    }
}

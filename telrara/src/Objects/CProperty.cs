/*
 * Typed properties that mirror a field of an IObject through reflection. Every read first calls
 * synchronizeField, which reloads _value from the field. setValue writes both _value and the
 * field, then onValueChanged runs the callback, posts OBJECT_PROPERTY_CHANGED if the owner allows
 * notifications, and marks the model changed. Values that are not already a T go through parse.
 * The subclasses override parse and ToString with a "&quot;"-delimited Key=/Value= text form.
 * Visibility and read-only state can depend on the "IsFileLocked" bus parameter.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using telrara.Buses;
using telrara.Common;
using telrara.Info;

namespace telrara.Objects
{
    /// свойство, которое синхронизируется с переменной объекта CObject
    public class CProperty<T> : IProperty
    {
        /// Конструктор по умолчанию
        public CProperty() 
        {
            // No field is linked here, so _value is the only storage until setAssociatedField is
            // called.
            EditorType = null;
            WidthEditField = -1;
            MinWidthEditField = 50;
        }

        /// Конструктор
        public CProperty(string name, IObject linkedObject, string fieldName)
        {
            _name = name;
            // Reads the field's current value at once; a null linkedObject leaves the property
            // unlinked, but the name is still kept.
            setAssociatedField(linkedObject, fieldName);

            WidthEditField = 100;
            MinWidthEditField = 50;
        }

        public void setValue(object value)
        {
            if (value == null)
            {
                // Null maps to default(T): null for reference types, and the zero pair for the
                // KeyValuePair subclasses.
                setValue( default(T));
                return;
            }

            if (value is T)
            {
                T val = (T)value;
                setValue(val);
            }
            else
            {
                // Any other type is converted through its text, e.g. an int 5 given to a
                // CProperty<double> becomes "5" and then double.Parse gives 5.0.
                parse(value.ToString());
            }
        }

        public void setValue(T value)
        {
            // Resyncs first, so the comparison below is made against the field's real value and
            // not a stale copy.
            synchronizeField();

            // если значения одинаковые, то пропускаем 
            if (value == null && _value == null)
            {
                return;
            }

            // An equal value skips the field write, the callbacks and the model-changed flag; null
            // over a non-null value still counts as a change.
            if (value!= null && value.Equals(_value))
            {
                return;
            }

            // _lastValue changes only on a real change, so it always holds the value before the
            // latest change.
            _lastValue = _value;
            _value = value;
            // The field is written before notification, so handlers that read the property (which
            // resyncs) see the new value.
            setValueInFieldInfo(value);

            onValueChanged();
        }

        public object getValueAsObject()
        {
            // Every read resyncs, so writes made directly to the field are picked up here.
            synchronizeField();
            return _value;
        }

        public T getValue()
        {
            synchronizeField();
            return _value;
        }

        public void setAssociatedField(IObject obj, string fieldName)
        {
            if (obj == null) { return; }

            _linkedObject = obj;
            // Looks up the field by name among public and non-public instance fields of the
            // runtime type; private fields declared in a base class are not found. An unknown name
            // leaves _fieldInfo null, while _linkedObject is still set for notifications.
            _fieldInfo = obj.GetType().GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

            // после того, как мы обновились, синхронизируем значения переменной и привязанного поля
            synchronizeField();
        }

        public void setOnChange(Action<object> onChange)
        {
            // A single callback is kept; a new one replaces the old rather than being added to it.
            _onChange = onChange;
        }

        public void setOnChangedByUser(Action<object> onChange)
        {
            // This callback runs only from onValueChangedByUser, never from setValue.
            _onValueChangedByUser = onChange;
        }

        /// <summary>
        /// Looks for a static Parse(string) on T. If there is none, the raw string is passed on to
        /// setValue(object) only if it is a T; otherwise default(T) is returned and the current
        /// value stays. If Parse throws, default(T) is returned and the current value stays as
        /// it is.
        /// </summary>
        public virtual object parse(string str)
        {
            object val = str;

            try
            {
                // Only a public Parse(string) is found; string has none, so for CProperty<string>
                // the raw text passes through. For int, "42" gives 42, while "abc" throws inside
                // Invoke, lands in the catch, and returns 0, the same as a parsed "0".
                MethodInfo mi = typeof(T).GetMethod("Parse", new Type[]{typeof(string)});

                if (mi != null)
                {
                    val = mi.Invoke(null, new object[]{str});
                }
            }
            catch 
            {
                return default(T);
            }

            // A value that is still not a T here is not stored.
            if (val != null && !(val is T))
            {
                return default(T);
            }

            // val is a T or null here, so setValue(object) goes straight to the typed setValue or
            // to default(T).
            setValue(val);

            return val; 
        }

        protected void synchronizeField()
        {
            if (_fieldInfo == null) { return; }
            // Unboxing needs the field's type to match T exactly for value types; an int field
            // read by a CProperty<double> throws InvalidCastException.
            _value = (T)_fieldInfo.GetValue(_linkedObject);
        }

        private void setValueInFieldInfo(T value)
        {
            if (_fieldInfo != null)
            {
                _fieldInfo.SetValue(_linkedObject, value);
            }
        }

        public void onValueChanged()
        {
            // обновим проперти
            if (_onChange != null)
            {
                // The callback receives the property itself, not the new value.
                _onChange(this);
            }

            // отправим нотификацию в объект
            if (_linkedObject != null && _linkedObject.IsChangeNotificationEnabled)
            {
                // отправляем сообщение о том, что свойство поменяло свое значение
                // данное мессадж присылает только проперти, т.к. только она знает об изменениях
                MessageBus.sendMessage((int)MessageCode.OBJECT_PROPERTY_CHANGED, this);
            }

			// The model is marked changed even when the owner's notifications are off.
			ParameterBus.setParameter("IsModelChanged", true);
        }


        /// <summary>
        /// Only runs the user callback: no bus message is sent and no model-changed flag is set.
        /// </summary>
        public void onValueChangedByUser()
        {
            // обновим проперти
            if (_onValueChangedByUser != null)
            {
                _onValueChangedByUser(this);
            }

        }

        public override string ToString()
        {
            // Resyncs before formatting; a null value gives an empty string.
            synchronizeField();
            if (_value == null)
            {
                return string.Empty;
            }
            else
            {
                return _value.ToString();
            }
        }

        public virtual string ToFormattedString()
        {
            return ToString();
        }
        #region IProperty Members

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        /// Ключ имени компонента в контроллере компонентов рендеринга (ListBox, TreeView и пр.)
        public string EditorType { get; set; }
		
		public string DisplayName
        {
            get
            {
                // The stored text is a key passed through LocalizerBus on every read; the setter
                // stores the key untranslated.
                return LocalizerBus.getL(_displayName);
            }

            set
            {
                _displayName = value;
            }
        }

        public string Category
		{
            get
            {
                return _category;
            }

            set
            {
                _category = value;
            }
        }
		
        public IObject LinkedObject
        {
            get
            {
                return _linkedObject;
            }

            set
            {
                _linkedObject = value;
            }
        }

        public Type ValueType { get { return typeof(T); } }
        /// Только для чтения
        public bool IsReadOnly
        {
            get
            {
                // An explicit read-only flag always wins; otherwise, with the lock flag set, the
                // result follows "IsFileLocked", which defaults to false.
                if (_isReadOnlyIfFileLocked && !_isReadOnly)
                {
                    return ParameterBus.getParameter<bool>("IsFileLocked", false);
                }

                return  _isReadOnly;
            }
            set
            {
                _isReadOnly = value;
            }
        }

        public bool IsVisible
        {
            get
            {
                // An explicitly hidden property stays hidden; otherwise, with the flag set, it
                // hides while "IsFileLocked" is true.
                if (_isUnvisibleIfFileLocked && _isVisible)
                {
                    return !ParameterBus.getParameter<bool>("IsFileLocked", false);
                }
                
                return _isVisible;
            }
            set
            {
                _isVisible = value;
            }
        }

		public string MeasureUnit
		{
            get
            {
                return _measureUnit;
            }

            set
            {
                _measureUnit = value;
            }
		}

        public string ToolTip
        {
            get
            {
                return _toolTip;
            }

            set
            {
                _toolTip = value;
            }
        }
	
        #endregion

        public bool IsUnvisibleIfFileLocked
        {
            get
            {
                return _isUnvisibleIfFileLocked;
            }
            set
            {
                _isUnvisibleIfFileLocked = value;
            }
        }

        public bool IsReadOnlyIfFileLocked
        {
            get
            {
                return _isReadOnlyIfFileLocked;
            }
            set
            {
                _isReadOnlyIfFileLocked = value;
            }
        }

        public double WidthEditField { get; set; }

        public double MinWidthEditField { get; set; }

        #region Fields

        private string _name = string.Empty;
        private string _displayName = string.Empty;
        private string _category = string.Empty;

        private bool _isVisible = true;
        private bool _isReadOnly = false;

        protected string _toolTip = string.Empty;

        // значение переменной, которая обновляется
        protected T _value;

        // значение переменной на предыдущем шаге
        protected T _lastValue;

        protected IObject _linkedObject; 
        /// <summary>
        /// Null when unlinked; then reads and writes touch only _value.
        /// </summary>
        private FieldInfo _fieldInfo;

        /// <summary>
        /// Set by setOnChange and invoked from onValueChanged.
        /// </summary>
        private Action<object> _onChange;
        private Action<object> _onValueChangedByUser;
        
        protected string _measureUnit;

        protected bool _isUnvisibleIfFileLocked = false;
        protected bool _isReadOnlyIfFileLocked = false;
        #endregion
    }

    /// <summary>
    /// A string property with a list of choices; the default constructor leaves Items null.
    /// </summary>
    public class CListSelectProperty : CProperty<string>
    {
        public CListSelectProperty()
        {
            Items = null;
        }

        public CListSelectProperty(string name, IObject linkedObject, string fieldName) : base(name, linkedObject, fieldName)
        {}

        // list of key-value pairs holding the items
        public Dictionary<string, object> Items { get; set; }
    }

    /// <summary>
    /// Holds a string key with a double, written as text in the form
    /// "&amp;quot;Key=k&amp;quot;&amp;quot;Value=v&amp;quot;".
    /// </summary>
    public class CSelectDBPropery : CProperty<KeyValuePair<string, double>>
    {
        public CSelectDBPropery(string name, IObject linkedObject, string fieldName) : base(name, linkedObject, fieldName)
        {
        }

        public static Dictionary<string, double> getDB(string dbFilePath)
        {
            // The path is joined to the entry assembly's directory with no separator added, so
            // dbFilePath has to start with one, e.g. "C:\app" + "\data.db".
            return telrara.Helpers.DB.DBSimpleHelper.getDB3Col(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) + dbFilePath);
        }

        public override string ToString()
        {
            synchronizeField();
            
            // For example, key "A" and 1.5 give "&quot;Key=A&quot;&quot;Value=1.5&quot;", which
            // parse reads back.
            return "&quot;Key=" + _value.Key + "&quot;&quot;Value=" + _value.Value.ToString() + "&quot;";
        }

        public override object parse(string str)
        {
            string key = string.Empty;
            // A missing Value token leaves "0" to convert.
            string val = "0";

            KeyValuePair<string, double> dbValue;

            if (string.IsNullOrEmpty(str))
            {
                dbValue = default(KeyValuePair<string, double>);
            }
            else
            {
                // Splitting on "&quot;" with empty entries removed leaves the tokens "Key=..." and
                // "Value=...". A token shorter than the prefix it is compared with makes Substring
                // throw.
                string[] tokens = str.Split(new string[] { "&quot;" }, System.StringSplitOptions.RemoveEmptyEntries);

                foreach (string token in tokens)
                {
                    // Trace: "&quot;Key=A&quot;&quot;Value=1.5&quot;" splits into "Key=A" and
                    // "Value=1.5", giving key "A" and val "1.5"; tokens matching neither prefix
                    // are ignored, and a later token overwrites an earlier one.
                    if (token.Substring(0, 4) == "Key=")
                    {
                        key = token.Substring(4);
                    }
                    else if (token.Substring(0, 6) == "Value=")
                    {
                        val = token.Substring(6);
                    }
                }

                double dval;
                // The return value is ignored, so dval is whatever TryStrToDouble leaves in the
                // out parameter.
                CCommonFunctions.TryStrToDouble(val, out dval);
                dbValue = new KeyValuePair<string, double>(key, dval);
            }

            // Goes through the typed setValue, so a pair equal to the current one causes no
            // notification.
            setValue(dbValue);
            return dbValue;
        }

        /// <summary>
        /// Stored only; getDB takes its path as an argument instead.
        /// </summary>
        public string DBFilePath { get { return _dbFilePath; } set { _dbFilePath = value; } }

        private string _dbFilePath = string.Empty;
    }

    /// <summary>
    /// Holds a generated key with a resource path, using the same "&amp;quot;" text form as
    /// CSelectDBPropery.
    /// </summary>
    public class CResourceProperty : CProperty<KeyValuePair<string, string>>
    {
        public CResourceProperty() { }

        public CResourceProperty(string name, IObject linkedObject, string fieldName) : base(name, linkedObject, fieldName) { }

        public override string ToString()
        {
            synchronizeField();
            
            // Uses the same "&quot;"-delimited form as CSelectDBPropery, with the value written as
            // plain text.
            return "&quot;Key=" + _value.Key + "&quot;&quot;Value=" + _value.Value + "&quot;";
        }

        public override object parse(string str)
        {
            string key = string.Empty;
            string val = string.Empty;

            KeyValuePair<string, string> resValue;

            if (string.IsNullOrEmpty(str))
            {
                // Empty text gives the default pair, whose key and value are both null.
                resValue = default(KeyValuePair<string, string>);
            }
            else
            {
                string[] tokens = str.Split(new string[] { "&quot;" }, System.StringSplitOptions.RemoveEmptyEntries);

                foreach (string token in tokens)
                {
                    if (token.Substring(0, 4) == "Key=")
                    {
                        key = token.Substring(4);
                    }
                    else if (token.Substring(0, 6) == "Value=")
                    {
                        // A missing Value token leaves the path empty, not null.
                        val = token.Substring(6);
                    }
                }

                resValue = new KeyValuePair<string, string>(key, val);
            }

            setValue(resValue);
            return resValue;
        }

        /// внести новый путь к ресурсу, получим ключ и назначим его в value
        public void setResourcePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                // A blank path clears the value to the default pair.
                setValue(default(KeyValuePair<string, string>));
                return;
            }
            
            // Each call makes a fresh GUID key, so setting the same path twice still gives a
            // different pair and counts as a change.
            string key = Guid.NewGuid().ToString();

            KeyValuePair<string, string> resValue = new KeyValuePair<string, string>(key, path);
            setValue(resValue);
        }

        /// получить ключ, соответствующий resource path
        public string getResourceKey()
        {
            // Reads _value without synchronizeField, so this returns the last synced value, not a
            // direct read of the linked field; getResourcePath behaves the same.
            return _value.Key;
        }

        /// получить resource path
        public string getResourcePath()
        {
            return _value.Value;
        }

		/// если это свойство в классе-прототипе, это значение содержит ключ элемента ресурса в CPrototypesResourceContainer
		/// который будет использован в качестве значения данного свойства в объекте, создаваемом из прототипа
		public string ClonePrototypeResourceKey { get; set; }

    }

    /// свойство, которое синхронизируется с переменной объекта CObject
    public class CStringProperty : CProperty<string>
    {
        /// Конструктор по умолчанию
        public CStringProperty() 
        {
        }

        /// Конструктор
        public CStringProperty(string name, IObject linkedObject, string fieldName): base(name, linkedObject, fieldName)
        {
        }
    }
}

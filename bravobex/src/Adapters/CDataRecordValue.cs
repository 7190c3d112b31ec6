/*
 * Base class for record values whose parameters are reached by name or symbol through
 * TypeDescriptor.GetProperties(this), not through typed members. Reads and writes go through the
 * returned PropertyDescriptor objects. Lookups by symbol look only at descriptors that are
 * CDataRecordValueParameter instances. parseValue turns text into the property's declared type
 * before storing it.
 */
using System;
using System.ComponentModel;
using System.Reflection;


using bravobex;


namespace bravobex.Adapters
{
    public abstract class CDataRecordValue : IDataRecordValue
    {
        public IDataRecord Owner   {get; set;}

        protected CDataRecordValue() { }



        /// <summary>
        /// The name lookup ignores case. An unknown name is silently ignored, so a misspelt name
        /// changes nothing.
        /// </summary>
        public void setParameterValue(string parameter_name, object value)
        {
            PropertyDescriptor property;
            property = TypeDescriptor.GetProperties(this).Find(parameter_name, true);
            if (property != null)
                property.SetValue(this, value);
        }


        public object getParameterValue(string parameter_name)
        {
            // A null or empty name yields null before any lookup, the same result as an unknown
            // name.
            if (string.IsNullOrEmpty(parameter_name)) return null;

            var result = (object)null;
            PropertyDescriptor property;
            property = TypeDescriptor.GetProperties(this).Find(parameter_name, true);
            if (property != null)
                result = getValue(property);
            return result;
        }


        private object getValue(PropertyDescriptor property)
        {
            return property.GetValue(this);
        }


        /// <summary>
        /// Returns 0.0 for every name.
        /// </summary>
        private float getShift(string parameter_name)
        {
            return 0.0f;
        }


        /// <summary>
        /// Returns 0 for every name.
        /// </summary>
        protected int GetDigitsNumber(string parameter_name)
        {
            return 0;
        }


        /// <summary>
        /// Scans descriptors in enumeration order and returns the value of the first
        /// CDataRecordValueParameter whose Symbol equals the argument exactly, case included. Other
        /// descriptor types are skipped, and no match gives null.
        /// </summary>
        public object getParameterValueBySymbol(string parameter_symbol)
        {
            object result = null;

            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this))
            {
                CDataRecordValueParameter data_record_value_parameter = property as CDataRecordValueParameter;
                if (data_record_value_parameter == null) continue;
                if (data_record_value_parameter.Symbol != parameter_symbol) continue;
                result = property.GetValue(this);
                break;
            }

            return result;
        }


        /// <summary>
        /// Runs the same search as getParameterValueBySymbol but returns the matching descriptor
        /// itself, so callers can read its metadata or set its value.
        /// </summary>
        public object getParameterBySymbol(string parameter_symbol)
        {
            object result = null;

            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this))
            {
                CDataRecordValueParameter data_record_value_parameter = property as CDataRecordValueParameter;
                if (data_record_value_parameter == null) continue;
                if (data_record_value_parameter.Symbol != parameter_symbol) continue;
                result = property;
                break;
            }

            return result;
        }


        /// <summary>
        /// The loop has no break, so when several properties have type exactly T the last one
        /// enumerated wins. Subtypes of T do not match.
        /// </summary>
        public object getParameter<T>()
        {
            object result = null;
            
            Type type = typeof(T);
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this))
            {
                if (property.PropertyType == type) result = property;
            }

            return result;
        }


        /// <summary>
        /// Unknown names and property types other than double, int and string are ignored. A double
        /// that fails to parse leaves the old value in place. An int that fails to parse is stored
        /// as 0, because int.TryParse sets its out value to 0; for example "abc" on an int property
        /// stores 0.
        /// </summary>
        public virtual void parseValue(string parameter_name, string value)
        {
            PropertyDescriptor pd = TypeDescriptor.GetProperties(this).Find(parameter_name, true);
            if (pd == null) return;
            Type type = pd.PropertyType;

            if      (type == typeof(double)) { double d; if (telrara.Common.CCommonFunctions.TryStrToDouble(value, out d)) pd.SetValue(this, d); }
            else if (type == typeof(int)) { int i; int.TryParse(value, out i); pd.SetValue(this, i); }
            else if (type == typeof(string)) pd.SetValue(this, value);
        }


        public void UpdateCalculatedParams()
        {
        }
    }
}

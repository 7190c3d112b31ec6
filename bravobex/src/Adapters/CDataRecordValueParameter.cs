/*
 * Describes one named record parameter as a PropertyDescriptor, so it can appear in property lists
 * and be read or written by CDataRecordValue. It carries display metadata (category, display name,
 * symbol, unit, multiplier, digit count) and a calculation script. A non-empty script marks the
 * parameter as computed and excludes it from serialization. The value itself lives in this
 * descriptor, not in the component passed to GetValue and SetValue.
 */
using System;
using System.ComponentModel;



namespace bravobex.Adapters
{
    public class CDataRecordValueParameter : PropertyDescriptor
    {
        public CDataRecordValue Owner { get; set; }

        /// <summary>
        /// Static, so one value is shared by every parameter instance.
        /// </summary>
        public static int CalculationOperationCode { get; set; }


        private string _category = "";
        private string _description = "";
        private string _display_name = "";
        private string _symbol = "";
        private string _calculation_script = "";
        private string _measure_unit = "";
        /// <summary>
        /// Defaults are a multiplier of 1, four digits, and a float value type until
        /// setPropertyType changes it.
        /// </summary>
        private float _measure_unit_multiplier = 1;
        private int _digits_number = 4;
        private bool _isReadOnly;
        private object _value;
        private System.Type _parameter_type = typeof(float);
        /// <summary>
        /// Records whether the last CalculationScript assignment changed the text; AfterInitialize
        /// clears it.
        /// </summary>
        private bool _calculationScriptWasChanged = false;

        public CDataRecordValueParameter(string name_) : base(name_, (Attribute[])null) { }


        /// <summary>
        /// A parameter is computational exactly when its script is non-empty. isSerializable is the
        /// inverse, so computed parameters are the ones left out of serialization.
        /// </summary>
        public bool isComputational()
        {
            if (String.IsNullOrEmpty(_calculation_script)) return false;
            return true;
        }
        public bool isSerializable()
        {
            return !isComputational();
        }

        public override string Category { get { return _category; } }
        public void setCategory(string category) { _category = category; }


        public void setDisplayName(string name_) { _display_name = name_; }
        public override string DisplayName { get { return _display_name; } }
        public override string Description { get { return _description; } }

        public override bool ShouldSerializeValue(object component) { return true; }


        /// <summary>
        /// The component argument is ignored. A null value is dropped and the previous value kept.
        /// A boxed float that is NaN or infinite clears the stored value to null; for example
        /// SetValue(x, float.NaN) makes GetValue return null. Only float is checked, so a double
        /// NaN is stored as given.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            if (value == null) return;
            if (value is float)
                if (float.IsNaN((float)value) || float.IsInfinity((float)value))
                {
                     _value = null;
                     return;
                }
                
            _value = value;
        }


        /// <summary>
        /// Reports this descriptor's own type, not the type of the record it belongs to.
        /// </summary>
        public override Type ComponentType { get { return this.GetType(); } }
        public override Type PropertyType  { get { return _parameter_type; } }
        public void setPropertyType(Type property_type) {_parameter_type = property_type;}



        public override bool IsReadOnly { get { return _isReadOnly; } }
        public override bool CanResetValue(object component) { return false; }
        public override object GetValue(object component) { return (object)_value; }
        public override void ResetValue(object component) { }

        public void AfterInitialize()
        {
            _calculationScriptWasChanged = false;
        }

        public string Symbol
        {
            get { return _symbol; }
            set { _symbol = value; }
        }
        public string CalculationScript
        {
            get { return _calculation_script; }
            set
            {
                // The comparison runs before the assignment, so setting the same text again resets
                // the flag to false instead of keeping an earlier true.
                _calculationScriptWasChanged = (_calculation_script != value);
                _calculation_script = value;
            }
        }
        public string MeasureUnit
        {
            get { return _measure_unit; }
            set { _measure_unit = value; }
        }
        public float MeasureUnitMultiplier
        {
            get { return _measure_unit_multiplier; }
            set { _measure_unit_multiplier = value; }
        }
        public int DigitsNumber
        {
            get { return _digits_number; }
            set { _digits_number = value; }
        }
    }
}

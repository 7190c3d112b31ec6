/*
 * Plain record describing a value error for a named parameter: a name plus min, max and error
 * values as floats. The name starts as a non-null string and the floats start at zero. Nothing
 * enforces MinValue not exceeding MaxValue or ties ValueError to that range.
 */
using System;

namespace bravobex.Adapters
{
    public class CParameterValueError : IParameterValueError
    {
        private String _parameter_name= "";
        private float _min_value;
        private float _max_value;
        private float _value_error;

        public String ParameterName
        {
            get
            {
                return _parameter_name;
            }
            set
            {
                _parameter_name = value;
            }
        }

        public float MinValue
        {
            get
            {
                return _min_value;
            }
            set
            {
                _min_value = value;
            }
        }

        public float MaxValue
        {
            get
            {
                return _max_value;
            }
            set
            {
                _max_value = value;
            }
        }

        public float ValueError
        {
            get
            {
                return _value_error;
            }
            set
            {
                _value_error = value;
            }
        }
    }
}

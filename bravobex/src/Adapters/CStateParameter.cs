/*
 * Named parameter whose value is either stored directly or recomputed by a supplied function on
 * every read of Value. Each computed result is written back into the stored field. getCleanValue
 * therefore returns the last computed or last assigned value without calling the function.
 * Assigning a non-null Value also records its runtime type in ValueType.
 */
using System;

namespace bravobex.Adapters
{
    public class CStateParameter
    {
        private String _name;
        private String _display_name;
        private Object _value;
        private Type _value_type;
        private bool _is_measured_parameter;
        private bool _is_function_parameter;
        private bool _is_value_relevant;
        /// <summary>
        /// When non-null, this function takes priority over any assigned value on each read.
        /// </summary>
        private Func<Object> _calculate_value_function;


        public CStateParameter()
        {
            _name = "";
            _display_name = "";
            _value = null;
            _is_measured_parameter = false;
            _is_function_parameter = false;
        }

        /// <summary>
        /// Also marks IsFunctionParameter. Passing null later removes the function but leaves that
        /// flag true.
        /// </summary>
        public void setCalculateValueFunction(Func<Object> func)
        {
            _calculate_value_function = func;
            _is_function_parameter = true;
        }

        public Object getCleanValue()
        {
            return _value;
        }

        public String Name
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

        public String DisplayName
        {
            get
            {
                return _display_name;
            }
            set
            {
                _display_name = value;
            }
        }

        public Type ValueType
        {
            get
            {
                return _value_type;
            }
            set
            {
                _value_type = value;
            }
        }

        public Object Value
        {
            get
            {
                // The choice depends on the function being present, not on IsFunctionParameter, so
                // clearing that flag alone does not stop recomputation.
                if (_calculate_value_function != null)
                {
                    _value = _calculate_value_function();
                }
                return _value;
            }
            set
            {
                _value = value;
                // Null leaves ValueType as it was; for example, setting 5 and then null keeps
                // typeof(int).
                if (_value != null)
                {
                    _value_type = _value.GetType();
                }
            }
        }

        public bool IsMeasuredParameter
        {
            get
            {
                return _is_measured_parameter;
            }
            set
            {
                _is_measured_parameter = value;
            }
        }

        public bool IsFunctionParameter
        {
            get
            {
                return _is_function_parameter;
            }
            set
            {
                _is_function_parameter = value;
            }
        }

        /// <summary>
        /// Starts false by field default; nothing here updates it when the value changes.
        /// </summary>
        public bool IsRelevant
        {
            get
            {
                return _is_value_relevant;
            }
            set
            {
                _is_value_relevant = value;
            }
        }
    }
}

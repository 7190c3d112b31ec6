/*
 * Metadata for one named parameter: its type, display name, default value, symbol, calculation
 * script text, measure unit with multiplier, and display digits. Identity is the Name alone.
 * Equals and GetHashCode both ignore every other field, so two descriptors that differ only in
 * unit or type count as the same parameter.
 */
using System;

namespace bravobex.Adapters
{
    public class CParameterDescriptor : IParameterDescriptor, IEquatable<IParameterDescriptor>
    {
        private Object _default_value;

        public CParameterDescriptor()
        {
            // A multiplier of 1 leaves values unscaled, and 4 digits holds until a caller sets
            // another count.
            MeasureUnitMultiplier = 1f ;
            DigitsNumber = 4;
        }
        public string Name
        {
            get;
            set;
        }

        public Type ParameterType
        {
            get;
            set;
        }

        public string DisplayName
        {
            get;
            set;
        }

        public object DefaultValue
        {
            get
            {
                return _default_value;
            }
            set
            {
                _default_value = value;
            }
        }

        public string Symbol
        {
            get;
            set;
        }

        public string CalculationScript
        {
            get;
            set;
        }
        public string MeasureUnit
        {
            get;
            set;
        }
        public float MeasureUnitMultiplier
        {
            get;
            set;
        }

        public int DigitsNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Null is never equal. Two descriptors with null names compare equal, because string ==
        /// treats two nulls as equal.
        /// </summary>
        public bool Equals(IParameterDescriptor other)
        {
            if(other == null)
            {
                return false;
            }
            return this.Name == other.Name;
        }

        public override int GetHashCode()
        {
            // Name must be non-null before hashing, or this call throws NullReferenceException.
            return this.Name.GetHashCode();
        }
    }
}

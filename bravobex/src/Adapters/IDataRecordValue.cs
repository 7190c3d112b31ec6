/*
 * Treats a record's value as named parameters that can be set, read, found by symbol or type,
 * parsed from strings and recalculated.
 */
using telrara.Objects;

namespace bravobex.Adapters
{
    public interface IDataRecordValue
    {
        void setParameterValue( string parameter_name, object value );
        object getParameterValue( string parameter_name );
        object getParameterBySymbol( string parameter_symbol );
        object getParameter<T>();
        void parseValue( string parameter_name, string value );
        IDataRecord Owner { get; set; }
        void UpdateCalculatedParams();
    }
}

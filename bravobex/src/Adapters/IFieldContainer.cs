using System.Collections.Generic;


namespace bravobex.Adapters
{
    /// <summary>
    /// Interface, using for to manage record fileds hierarchy planed.
    /// </summary>
    public interface IFieldContainer
    {
        /// <summary>
        /// Fields are looked up by name; use isFieldExists before getField when the name may be
        /// absent.
        /// </summary>
        void            setFieldValue( string name, object value );
        List<IField>    getAttributeList();
        List<IField>    getElementList();
        IField          getField( string name );
        bool            isFieldExists( string name );
    }
}

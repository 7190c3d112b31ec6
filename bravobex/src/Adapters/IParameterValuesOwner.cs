/*
 * Gives a parameter's object and its user measure unit by parameter name.
 */
using telrara.Objects;

namespace bravobex.Adapters
{
    public interface IParameterValuesOwner
    {
        object getParameterObject(string name);
        string getParameterUserMeasureUnit(string name);
    }
}

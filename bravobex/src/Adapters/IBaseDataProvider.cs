/*
 * Declares one settable string uid for a provider's data object.
 */
using telrara.Objects;

namespace bravobex.Adapters
{
    public interface IBaseDataProvider
    {
        string DataObjectUid { get; set; }
    }
}

/*
 * Declares two operations on a CChange: writing it and applying it.
 */
using telrara.Objects;

namespace bravobex.Adapters
{
    public interface IChangeProcessor
    {
        void writeChange(CChange change);
        void applyChange(CChange change);
    }
}

/*
 * Declares an edited flag that is set explicitly and read back.
 */
namespace bravobex.Adapters
{
    public interface IEditable
    {
        void SetEdited(bool edited);
        bool IsEdited
        {
            get;
        }
    }
}

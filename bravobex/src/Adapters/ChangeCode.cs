/*
 * Enumerates the kinds of change, with explicit integer codes 0 to 5.
 */
namespace bravobex.Adapters
{
    public enum ChangeCode : int
    {
        ADD = 0,
        DELETE = 1,
        UPDATE = 2,
        UPDATE_FIELD = 3,
        UPDATE_PARENT = 4,
        TEMPLATE_WAS_UPDATED = 5
    }
}

using telrara.Buses;

namespace bravobex.Adapters
{
    /// <summary>
    /// Chooses when a data list is synchronized, from never up to every change.
    /// </summary>
    public enum DataListSynchronizeType : int
    {
        NONE, // no synchronizing, all data is local
        ON_ADD, // synchronize only when adding to data list or clearing data
        ON_FLUSH, // synchronize only when call flush function
        FULL // synchronize all, when adding to data list, and when changing parameters
    }
}

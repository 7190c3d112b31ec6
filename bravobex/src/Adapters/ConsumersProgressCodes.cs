/*
 * Enumerates progress stages: loading data, adding data and loading events.
 */
namespace bravobex.Adapters
{
    public enum ConsumersProgressCodes : int
    { 
        LOAD_DATA = 0,
        ADD_DATA = 1,
        LOAD_EVENTS = 2,
    }
}

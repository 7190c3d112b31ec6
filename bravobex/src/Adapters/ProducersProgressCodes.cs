/*
 * Lists three progress stages: loading data, adding data and loading events.
 */
namespace bravobex.Adapters
{
  public enum ProducersProgressCodes
  {
    LOAD_DATA,
    ADD_DATA,
    LOAD_EVENTS,
  }
}

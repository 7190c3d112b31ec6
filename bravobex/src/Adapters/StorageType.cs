/*
 * Lists where data is kept: in memory, in an XML file or in a database.
 */
namespace bravobex.Adapters
{
  public enum StorageType
  {
    MEMORY,

    XML_FILE,

    DATABASE
  }
}

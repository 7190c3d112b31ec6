using telrara.Objects;
using telrara.Data;
using bravobex.Adapters;
using System.Data;
using IDataRecord = telrara.Data.IDataRecord;

namespace bravobex.Objects
{
  /// <summary>
  /// Declares an ordered object that links to another object and keeps a last data record.
  /// </summary>
  public interface IDataSource: IOrderedObject
  {
    IObject LinkedObject { get; set; }
    IDataRecord LastDataRecord { get; set; }
  }
}

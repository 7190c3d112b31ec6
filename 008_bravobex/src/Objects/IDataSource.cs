using telrara.Objects;
using telrara.Objects.Primitives;
using telrara.Objects.Entities;
using telrara.Objects.Procedures;
using telrara.Managers;
using telrara.Data;
using bravobex.Adapters;
using telrara.UI.Objects.Tables;
using System.Data;

namespace bravobex.Objects
{
  /// <summary>
  /// This combines ordering from IOrderedObject with a link to the object whose data it supplies.
  /// </summary>
  public interface IDataSource: IOrderedObject
  {
    IObject LinkedObject { get; set; }
    /// <summary>
    /// This holds the most recent record. It is settable so that the owner can replace it as new
    /// data arrives.
    /// </summary>
    IDataRecord LastDataRecord { get; set; }
  }
}

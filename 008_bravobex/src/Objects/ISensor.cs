using telrara.Objects;
using telrara.Objects.Primitives;
using telrara.Objects.Entities;
using telrara.Objects.Procedures;
using bravobex.Adapters;
using telrara.Data;
using telrara.UI.Objects.Tables;
using telrara.UI.Managers;
using bravobex.Info;

namespace bravobex.Objects  
{
  /// <summary>
  /// Сенсор
  /// </summary>
  public interface ISensor: IWarningZoneOwner, IObject
  {    
    /// <summary>
    /// Номер канала
    /// </summary>
    int ChannelNumber { get; set; }

    /// <summary>
    /// Физическая величина
    /// </summary>
    string QuantityName { get; set; }
  }
}

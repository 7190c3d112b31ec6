using telrara.Objects;
using bravobex.Adapters;
using telrara.Data;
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

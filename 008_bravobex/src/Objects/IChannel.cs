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
  /// интерфейс для сенсора и конвертора
  /// </summary>
  public interface IChannel: IObject
  {
    /// <summary>
    /// Номер канала
    /// </summary>
    int ChannelNumber { get; set; }
  }
}

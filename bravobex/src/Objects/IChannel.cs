using telrara.Objects;
using bravobex.Adapters;
using telrara.Data;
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

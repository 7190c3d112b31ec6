using telrara.Objects;
using telrara.Data;
using bravobex.Info;

namespace bravobex.Objects
{
    /// <summary>
    /// Интерфейс для владельцев границ допустимых значений
    /// </summary>
  public interface IWarningZoneOwner
  {
    /// <summary>
    /// Активность предупредительной зоны снизу
    /// </summary>
    bool IsWarningLowZoneEnabled { get; set; }

    /// <summary>
    /// Активность предупредительной зоны сверху
    /// </summary>
    bool IsWarningHighZoneEnabled { get; set; }

    /// <summary>
    /// Активность критической зоны снизу
    /// </summary>
    bool IsCriticalLowZoneEnabled { get; set; }

    /// <summary>
    /// Активность критической зоны сверху
    /// </summary>
    bool IsCriticalHighZoneEnabled { get; set; }

    /// <summary>
    /// Граница предупредительной зоны снизу
    /// </summary>
    double WarningLowValue { get; set; }

    /// <summary>
    /// Граница предупредительной зоны сверху
    /// </summary>
    double WarningHighValue { get; set; }

    /// <summary>
    /// Граница критической зоны снизу
    /// </summary>
    double CriticalLowValue { get; set; }

    /// <summary>
    /// Граница критической зоны сверху
    /// </summary>
    double CriticalHighValue { get; set; }
  }
}

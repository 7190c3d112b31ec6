using telrara.Objects;
using bravobex.Adapters;
using telrara.Data;
using bravobex.Info;

namespace bravobex.Objects
{
  /// <summary>
  /// Интерфейс для регистратора
  /// </summary>
  public interface IRegistratorManager: IObject
  {
    /// <summary>
    /// Автоматическая обработка данных
    /// </summary>
    bool IsAutoImportEnabled{ get; set; }

    /// <summary>
    /// Автоматическая обработка данных из папки
    /// </summary>
    bool IsAutoImportFromFolderEnabled { get; set; }

    /// <summary>
    /// Период опроса КР
    /// </summary>
    int ImportPeriod { get; set; }

    /// <summary>
    /// This is the password associated with the project file, kept next to the import settings.
    /// </summary>
    string ProjectFilePassword { get; set; }
  }
}

using System;

using telrara.Objects;
using bravobex.Adapters;
using telrara.Data;
using bravobex.Info;

namespace bravobex.Objects
{
  /// <summary>
  /// Интерфейс для регистратора
  /// </summary>
  public interface IRegistrator: IObject
  {
    /// <summary>
    /// IP адрес КР
    /// </summary>
    string IPAddress { get; set; }

    /// <summary>
    /// Имя пользователя для FTP
    /// </summary>
    string FTPUserName { get; set; }

    /// <summary>
    /// Пароль для FTP
    /// </summary>
    string FTPPass { get; set; }

    /// <summary>
    /// Дата последнего получения данных с регистратора
    /// </summary>
    DateTime LastDataImportTime { get; set; }

    /// <summary>
    /// Дата последнего измерения, имеющегося у регистратора
    /// </summary>
    DateTime LastMeasureTime { get; set; }

    /// <summary>
    /// Имя папки с файлами измерений на КР
    /// </summary>
    string DataFolderName { get; set; }

    /// <summary>
    /// Признак дублирования данных на КР другому устройству. Например, если вместе с ЗСБ стоит контроллер КР личный кабинет
    /// то ЗСБ будет опрашивать КР личный кабинет быстрее; очевидно, что КР личный кабинет будет старее ЗСБ.
    /// </summary>
    bool IsDublicateData { get; set; }

    /// <summary>
    /// Папка к которой имеет доступ Личный кабинет для дублирующих данных
    /// </summary>
    string DublicateDataFolder { get; set; }

    /// <summary>
    /// Версия прошивки контроллера
    /// </summary>
    string FirmwareVersion { get; set; }

    /// <summary>
    /// Серийный номер контроллера
    /// </summary>
    string SerialNumber { get; set; }
  }
}

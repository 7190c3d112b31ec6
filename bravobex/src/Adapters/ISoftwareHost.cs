using telrara.Objects;
using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Интерфейс ПО-хоста
    /// </summary>
    public interface ISoftwareHost : IObject, ICloneable
    {
        /// <summary>
        /// Whether devices are given time slots.
        /// </summary>
        bool UseDeviceTimeslots
        {
            get;set;
        }

        MELRILIOAutorizationType AuthorizationType
        {
            get;
            set;
        }
        /// <summary>
        /// State of the line, as text.
        /// </summary>
        string LineStateString
        {
            get;
            set;
        }

        /// <summary>
        /// Разрешать ли создавать РАН-сети
        /// </summary>
        bool IsAutoCreatePan
        {
            get;
            set;
        }

        /// <summary>
        /// Период импорта из каталога в минутах
        /// </summary>
        int ImportPeriod
        {
            // Period in minutes between imports from the folder.
            get;
            set;
        }

        /// <summary>
        /// Флаг автоматического импорта данных из каталога
        /// </summary>
        bool IsAutoImportFromFolderEnabled
        {
            get;
            set;
        }
    }
}

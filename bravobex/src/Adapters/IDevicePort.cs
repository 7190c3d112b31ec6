using telrara.Objects;
using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Интерфейс порта соединения с устройством
    /// </summary>
    public interface IDevicePort:IActiveDevice, IDataSourceDevice, IObject, ICloneable
    {
        /// <summary>
        /// Порядковый номер (индекс) канала
        /// </summary>
        int PortNumber
        {
            // Zero- or one-based numbering is not fixed here; keep it consistent with
            // IObjectControllerBase.getPort(portNumber).
            get;
            set;
        }
    }
}

using telrara.Objects;
using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// A device that supplies data and can be cloned; it refers to its communication driver object
    /// through DataObjectUid.
    /// </summary>
    public interface IDataSourceDevice : IObject, ICloneable
    {
        /// <summary>
        /// Идентификатор объекта коммуникационного драйвера устройства
        /// </summary>
        string DataObjectUid{ get; set; }
    }
}

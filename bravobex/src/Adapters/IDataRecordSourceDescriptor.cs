/*
 * Describes a record source by uid, storage, sync mode and reliability, and adds its properties to
 * a display list.
 */
using System.Collections.Generic;
using telrara.Objects;

namespace bravobex.Adapters
{
    public interface IDataRecordSourceDescriptor
    {
        void fillDisplayPropertiesList(List<INamedValue> properties); // заполняет список свойств для вывода в гриде
        string UID {get;set;}
        StorageType Storage { get; set; }
        DataListSynchronizeType Synchronize { get; set; }
        bool IsReliable { get; set; }
    }
}

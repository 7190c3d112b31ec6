/*
 * Declares a data source description (storage type, synchronization mode, progress consumer and
 * record descriptor) and an owner that also combines parameter descriptors, parameter values and
 * base data access, returning a list of such descriptions.
 */
using System.Collections.Generic;

namespace bravobex.Adapters
{
    public interface IDataSourceDescription
    {
        StorageType Storage
        {
            get;
            set;
        }
        DataListSynchronizeType Synchronize
        {
            get;
            set;
        }
        IProgressConsumer ProgressConsumer
        {
            get;
            set;
        }
        /// <summary>
        /// Дескриптор записей данных для последующей обобщённой обработки (например, синхронизация с БД)
        /// </summary>
        IDataRecordSourceDescriptor DataRecordSourceDescriptor
        {
            get;
            set;
        }
    }

    public interface IDataSourceDescriptionOwner:IParameterDescriptorList, IParameterValuesOwner, IBaseDataProvider
    {
        List<IDataSourceDescription> getDescriptions();
    }
}

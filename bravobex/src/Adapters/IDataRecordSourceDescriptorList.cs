/*
 * Holds source descriptors: initialize, check availability, add one or many, look up by uid,
 * clear; the storage type is read-only.
 */
using System.Collections.Generic;
using telrara.Objects;

namespace bravobex.Adapters
{
    public interface IDataRecordSourceDescriptorList
    {
        void initialize();
        bool isAvailable();
        void add(IDataRecordSourceDescriptor descriptor);
        void add(List<IDataRecordSourceDescriptor> descriptors);
        IDataRecordSourceDescriptor getDescriptor(string uid);
        void clear();
        StorageType StorageType { get; }
    }
}

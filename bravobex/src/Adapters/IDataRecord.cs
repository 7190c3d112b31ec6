/*
 * Defines a data record with uid, value, storage and sync settings, string serialization, flags
 * and hashing. It also has a cached part that holds only the measure time.
 */
using System;
using telrara.Objects;

namespace bravobex.Adapters
{
    /// <summary>
    /// The interface inherits IDataRecordCached and both IEquatable forms. Implementers must
    /// therefore supply equality against full records and against cached ones.
    /// </summary>
    public interface IDataRecord : IEquatable<IDataRecord>, IDataRecordCached, IEquatable<IDataRecordCached>
    {
        string Uid { get; set; }

        string controllerUID { get; set; }
        object Value { get; set; }

        StorageType Storage { get; set; }
        DataListSynchronizeType Synchronize { get; set; }
        int Tag { get; set; }
        object getDataSource();
        void setDataSource(object data_source);
        bool IsCheckUnique { get; set; }
        string serializeToString();
        void unserializeFromString( string str );

        void UpdateCalculatedParams();
        bool IsValueCorrect { get; }
        bool IsHidden { get; set; }
        bool IsVerified { get; set; }
       
        RecordSources RecordSource { get; set; }
        string SegmentGuid { get; set; }
        int CurrentPeriodInSecs { get; set; }//Текущий период измерений
        string SourceDescriptorUID { get; set; }

        uint Hash { get; set; }
        uint getRecordHash();
        int Flags { get; set; }
    }

    public interface IDataRecordCached: IEquatable<IDataRecordCached>
    {
        DateTime MeasureTime { get; set; }
    }
}

using System;
using System.Globalization;
using System.Text;

namespace bravobex.Adapters
{
    /// <summary>
    /// Запись данных устройства: UID источника, время измерения и значение (IDataRecordValue).
    /// A device data record: source UID, measure time and a value (an IDataRecordValue).
    /// Two records are equal when UID and measure time match; the cached view compares the time only.
    /// </summary>
    public class CDataRecord : IDataRecord
    {
        private object _data_source;

        public string Uid { get; set; }
        public string controllerUID { get; set; }
        public object Value { get; set; }
        public DateTime MeasureTime { get; set; }

        public StorageType Storage { get; set; }
        public DataListSynchronizeType Synchronize { get; set; }
        public int Tag { get; set; }
        public bool IsCheckUnique { get; set; }
        public bool IsHidden { get; set; }
        public bool IsVerified { get; set; }
        public RecordSources RecordSource { get; set; }
        public string SegmentGuid { get; set; }
        public int CurrentPeriodInSecs { get; set; }
        public string SourceDescriptorUID { get; set; }
        public uint Hash { get; set; }
        public int Flags { get; set; }

        public object getDataSource()
        {
            return _data_source;
        }

        public void setDataSource(object data_source)
        {
            _data_source = data_source;
        }

        /// <summary>
        /// "Uid;controllerUID;MeasureTime(ticks);Tag;Flags" - значение не сериализуется.
        /// The value is not part of the string.
        /// </summary>
        public string serializeToString()
        {
            return Uid + ";" + controllerUID + ";" + MeasureTime.Ticks.ToString(CultureInfo.InvariantCulture) + ";" + Tag.ToString(CultureInfo.InvariantCulture) + ";" + Flags.ToString(CultureInfo.InvariantCulture);
        }

        public void unserializeFromString(string str)
        {
            if (string.IsNullOrEmpty(str))
                return;
            string[] parts = str.Split(';');
            if (parts.Length < 5)
                return;
            Uid = parts[0];
            controllerUID = parts[1];
            MeasureTime = new DateTime(long.Parse(parts[2], CultureInfo.InvariantCulture));
            Tag = int.Parse(parts[3], CultureInfo.InvariantCulture);
            Flags = int.Parse(parts[4], CultureInfo.InvariantCulture);
        }

        public void UpdateCalculatedParams()
        {
            IDataRecordValue value = Value as IDataRecordValue;
            if (value != null)
                value.UpdateCalculatedParams();
        }

        public bool IsValueCorrect
        {
            get { return Value != null; }
        }

        /// <summary>
        /// CRC32 от UID и времени измерения.
        /// CRC32 of the UID and the measure time.
        /// </summary>
        public uint getRecordHash()
        {
            byte[] data = Encoding.UTF8.GetBytes(Uid + ";" + MeasureTime.Ticks.ToString(CultureInfo.InvariantCulture));
            return AdaptersCommonFunctions.getCRC32(ref data);
        }

        public bool Equals(IDataRecord other)
        {
            if (other == null)
                return false;
            return Uid == other.Uid && MeasureTime == other.MeasureTime;
        }

        public bool Equals(IDataRecordCached other)
        {
            if (other == null)
                return false;
            return MeasureTime == other.MeasureTime;
        }
    }
}

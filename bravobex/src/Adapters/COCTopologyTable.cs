using System.Collections.Generic;

namespace bravobex.Adapters
{
    /// <summary>
    /// Класс таблицы топологии: записи в порядке поступления, одна на UID устройства.
    /// Topology table: records in arrival order, one per device UID.
    /// </summary>
    public class COCTopologyTable : IOCTopologyTable
    {
        private List<IOCTopologyTableRecord> _records = new List<IOCTopologyTableRecord>();

        public void clear()
        {
            lock (_records)
            {
                _records.Clear();
            }
        }

        public int count()
        {
            lock (_records)
            {
                return _records.Count;
            }
        }

        public void add(string uid, string parent_uid)
        {
            COCTopologyTableRecord record = new COCTopologyTableRecord();
            record.UID = uid;
            record.parentUID = parent_uid;
            add(record);
        }

        /// <summary>
        /// Запись с тем же UID заменяется (ответ топологии может прийти повторно).
        /// A record with the same UID is replaced, since a topology reply may come again.
        /// </summary>
        public void add(IOCTopologyTableRecord record)
        {
            if (record == null)
                return;

            lock (_records)
            {
                int index = _records.FindIndex(r => r.UID == record.UID);
                if (index >= 0)
                    _records[index] = record;
                else
                    _records.Add(record);
            }
        }

        public IOCTopologyTableRecord getNeedInfoRecord()
        {
            lock (_records)
            {
                return _records.Find(r => r.IsNeedGetExtendedInfo);
            }
        }

        public IOCTopologyTableRecord getRecord(string uid)
        {
            lock (_records)
            {
                return _records.Find(r => r.UID == uid);
            }
        }

        public IOCTopologyTableRecord getRecordByIndex(int index)
        {
            lock (_records)
            {
                if (index < 0 || index >= _records.Count)
                    return null;
                return _records[index];
            }
        }
    }
}

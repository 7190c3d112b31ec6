/*
 * Pairs a list of records with the object and uid they came from, and widens a caller's time range
 * to cover those records.
 */
using System;
using System.Collections.Generic;
using telrara.Objects;

namespace telrara.Data
{
    /// <summary>
    /// Класс коллекции записей.
    /// </summary>
    public class CDataRecordSet : IDataRecordSet
    {
        //! Записи.
        private List<IDataRecord> _dataRecords = null;

        public void getMinMaxTime(ref DateTime minTime, ref DateTime maxTime)
        {
            if (_dataRecords == null)
            {
                return;
            }

            for (int i = 0; i < _dataRecords.Count; i++)
            {
                var time = _dataRecords[i];

                // MaxValue in maxTime (and MinValue in minTime) counts as "not yet set", so the
                // first record replaces it. Starting from MinValue and MaxValue with times 10:00,
                // 09:00, 11:00 yields 09:00 to 11:00; real bounds passed in can only widen. A null
                // list leaves both unchanged.
                if (maxTime == DateTime.MaxValue || time.MeasureTime > maxTime)
                {
                    maxTime = time.MeasureTime;
                }

                if (minTime == DateTime.MinValue || time.MeasureTime < minTime)
                {
                    minTime = time.MeasureTime;
                }
            }
        }

        public IObject DataSourceObject { get; set; }

        public string DataSourceUID { get; set; }

        public List<IDataRecord> DataRecords
        {
            get
            {
                return _dataRecords;
            }

            set
            {
                _dataRecords = value;
            }
        }
    }
}

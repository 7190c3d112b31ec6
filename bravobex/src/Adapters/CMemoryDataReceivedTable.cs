using System;
using System.Collections.Generic;

namespace bravobex.Adapters
{
    /// <summary>
    /// Таблица полученных данных
    /// </summary>
    public class CMemoryDataReceivedTable : IMemoryDataReceivedTable
    {
        /// <summary>
        /// Кол-во данных, необходимых для успешного завершения передачи
        /// </summary>
        private int _need_data_count;

        /// <summary>
        /// Макс. кол-во данных, которое может передача
        /// </summary>
        private int _avaible_data_count;

        /// <summary>
        /// Кол-во запрошенных данных
        /// </summary>
        private int _requested_data_count;

        /// <summary>
        /// Кол-во полученных данных
        /// </summary>
        private int _received_data_count;

        /// <summary>
        /// Данные
        /// </summary>
        private Dictionary<int, object> _records = new Dictionary<int, object>();

        /// <summary>
        /// GUID
        /// Необходим для контроля актуальности записей в таблице
        /// Таблица записывается на диск, а после загрузки с диска проверяется на актуальность таблицы
        /// Сравнивается GUID таблицы с GUID задачи
        /// </summary>
        private string _segment_guid = "";

        public CMemoryDataReceivedTable()
        {
            Enabled = false;
            IsOperationCancelled = false;
        }

        /// <summary>
        /// Очистить данные
        /// </summary>
        public void clear()
        {
            // The counters are reset before the records, and a new GUID marks the contents as a
            // new segment, so a table saved earlier no longer matches.
            _avaible_data_count = 0;
            _received_data_count = 0;
            _need_data_count = 0;
            _requested_data_count = 0;
            lock (_records)
            {
                _records.Clear();
            }
            updateSegmentGuid();
        }

        /// <summary>
        /// Добавить новую запись
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void addRecord(int key, object value)
        {
            lock (_records)
            {
                if (_records.ContainsKey(key))
                    _records[key] = value;
                else
                    _records.Add(key, value);
            }
        }

        /// <summary>
        /// Получить запись
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public object getRecord(int key)
        {
            object result = null;
            lock (_records)
            {
                if (_records.ContainsKey(key))
                    result = _records[key];
            }
            return result;
        }

        /// <summary>
        /// Получить кол-во записей
        /// </summary>
        /// <returns></returns>
        public int getRecordsCount()
        {
            int result;
            lock (_records)
            {
                result = _records.Count;
            }

            return result;
        }

        /// <summary>
        /// Получить прогресс передачи
        /// </summary>
        /// <param name="record_time">Время текущей записи</param>
        /// <returns></returns>
        public int getProgressPercent(DateTime record_time)
        {
            // Progress is measured from initial_start_time, not start_time. Seconds are truncated,
            // and the result is clamped to 0–100. Example: a 200 s segment at 50 s gives 25.
            long segment_duration = (long)(end_time - initial_start_time).TotalSeconds;
            long event_position = (long)(record_time - initial_start_time).TotalSeconds;
            // A segment shorter than one second reports 0 and avoids dividing by zero.
            if (segment_duration == 0)
                return 0;

            int result = (int)((float)event_position / (float)segment_duration * 100);

            if (result < 0) result = 0;
            if (result > 100) result = 100;

            return result;
        }

        /// <summary>
        /// Обновить GUID
        /// </summary>
        public void updateSegmentGuid()
        {
            _segment_guid = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Объект-владелец
        /// </summary>
        public IObjectControllerBase Owner
        {
            get;
            set;
        }

        public DateTime start_time
        {
            get;
            set;
        }

        public DateTime end_time
        {
            get;
            set;
        }


        public int NeedDataCount
        {
            get
            {
                return _need_data_count;
            }
            set
            {
                _need_data_count = value;
            }
        }

        public int AvaibleDataCount
        {
            get
            {
                return _avaible_data_count;
            }
            set
            {
                _avaible_data_count = value;
            }
        }

        public int RequestedDataCount
        {
            get
            {
                return _requested_data_count;
            }
            set
            {
                _requested_data_count = value;
            }
        }

        public int ReceivedDataCount
        {
            get
            {
                return _received_data_count;
            }
            set
            {
                _received_data_count = value;
            }
        }


        public bool Enabled
        {
            get;
            set;
        }


        public DateTime initial_start_time
        {
            get;
            set;
        }

        public bool IsOperationCancelled
        {
            get;
            set;
        }

        public string SegmentGuid
        {
            get
            {
                return _segment_guid;
            }
            set
            {
                _segment_guid = value;
            }
        }

        public IDataRecordSourceDescriptor RecordSourceDescriptor
        {
            get;
            set;
        }
    }
}

using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Таблица считанных данных из памяти Иглы
    /// </summary>
    public interface IMemoryDataReceivedTable
    {
        /// <summary>
        /// Records read from device memory, stored by integer key, with the requested range and the
        /// counters used for progress.
        /// </summary>
        IObjectControllerBase Owner
        {
            get; set;
        }
        /// <summary>
        /// Исходный диапазон считывания 
        /// </summary>
        DateTime initial_start_time
        {
            // Keeps the range as first requested, while start_time and end_time may move during
            // reading.
            get;
            set;
        }
        DateTime start_time
        {
            get; set;
        }
        DateTime end_time
        {
            get;set;
        }
        /// <summary>
        /// NeedDataCount, AvaibleDataCount, RequestedDataCount and ReceivedDataCount track reading
        /// progress.
        /// </summary>
        int NeedDataCount
        {
            get;
            set;
        }
        int AvaibleDataCount
        {
            get;
            set;
        }
        int RequestedDataCount
        {
            get;
            set;
        }
        int ReceivedDataCount
        {
            get;
            set;
        }
        void clear();
        /// <summary>
        /// Stores a record under an integer key.
        /// </summary>
        void addRecord(int key, object value);
        object getRecord(int key);
        int getRecordsCount();

        /// <summary>
        /// Признак активности таблицы
        /// </summary>
        bool Enabled
        {
            get;set;
        }
        /// <summary>
        /// Признак отмены операции
        /// </summary>
        bool IsOperationCancelled
        {
            // Set to stop a read that is in progress.
            get;
            set;
        }
        /// <summary>
        /// Получить индикацию как количество в процентах от потенциального максимума
        /// </summary>
        /// <param name="record_time">Время записи для которой нужна индикация</param>
        /// <returns></returns>
        int getProgressPercent(DateTime record_time);

        /// <summary>
        /// Сгенерировать и установить новый идентификатор сегмента
        /// </summary>
        void updateSegmentGuid();

        string SegmentGuid
        {
            get;
            set;
        }
        IDataRecordSourceDescriptor RecordSourceDescriptor
        {
            get;
            set;
        }
    }
}

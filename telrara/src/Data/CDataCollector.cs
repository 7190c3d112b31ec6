/*
 * Keeps measurement records in memory, grouped by section id into lists, and combines them with a
 * replaceable disk store (a CFileDataStorage unless another is set) for reads, deletions and peak
 * removal. Writers call addData, which creates sections on demand through getDataSection. Readers
 * call getData or getLastData, which fill one list from the disk store first and then from memory,
 * using an IFindFilter's section, source ids and time range. flushData hands every non-empty
 * section to the disk store and empties memory only when each write reports success. Most access
 * to the section dictionary is serialized by locking on it, while getAllData and setAllData expose
 * or replace the dictionary itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using telrara.Buses;
using telrara.Data.Filters;

namespace telrara.Data
{
    /// <summary>
    /// Класс коллектора данных.
    /// </summary>
    public class CDataCollector
    {
        //! Хранилище в памяти.
        private Dictionary<string, List<IDataRecord>> _records = new Dictionary<string, List<IDataRecord>>();

        //! Хранилище на диске.
        private IDataStorage _diskDataStorage = new CFileDataStorage();

        //! Тип класса дискового хранилища.
        public static Type DiskDataStorageType { get; set; }

        /// <summary>
        /// Метод добавления записи.
        /// </summary>
        /// <param name="sectionId">Идентификатор секции.</param>
        /// <param name="record">Добавляемая запись.</param>
        public void addData(string sectionId, IDataRecord record)
        {
            // A null record is dropped before its section is created, so an unknown section id
            // with a null record leaves the store unchanged.
            if (record == null)
            {
                return;
            }

            lock (_records)
            {
                // Passing true creates the section on first use; a null or empty sectionId lands
                // in the "default" section inside getDataSection.
                var section = getDataSection(sectionId, true);
                section.Add(record);
            }
        }

        /// <summary>
        /// Метод добавления записи.
        /// </summary>
        /// <param name="sectionId">Идентификатор секции.</param>
        /// <param name="records">Добавляемые записи.</param>
        /// <param name="isCheckUnique">Флаг проверки на уникальность.</param>
        public void addData(string sectionId, List<IDataRecord> records, bool isCheckUnique = true)
        {
            if (records == null)
            {
                return;
            }

            lock (_records)
            {
                var section = getDataSection(sectionId, true);
                // With checking off, or with an empty section, the batch is appended as is, so
                // duplicates inside the batch itself stay even when isCheckUnique is true.
                if (!isCheckUnique || section.Count == 0)
                {
                    section.AddRange(records);
                }
                else
                {
                    for (int i = 0; i < records.Count; i++)
                    {
                        var time = records[i];
                        // A record counts as the same when SourceID, MeasureTime and RelativeTime
                        // all match; Value is not compared. Each incoming record scans the whole
                        // section, and records added earlier in this loop are matched as well.
                        var sameRecord = section.FirstOrDefault(r => r.SourceID == time.SourceID &&
                                                                     r.MeasureTime == time.MeasureTime &&
                                                                     r.RelativeTime == time.RelativeTime);

                        if (sameRecord != null)
                        {
                            // The stored record keeps its place and its other fields and takes
                            // only the new Value; for example stored (S1, 10:00, 0, 5.0) plus
                            // incoming (S1, 10:00, 0, 7.5) leaves one record holding 7.5.
                            sameRecord.Value = time.Value;
                        }
                        else
                        {
                            section.Add(time);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Метод очистки списка записей.
        /// </summary>  
        public void clear()
        {
            lock (_records)
            {
                // Each list is emptied before the dictionary drops it, so a caller still holding a
                // list obtained through getAllData also sees it empty.
                foreach (var list in _records)
                {
                    List<IDataRecord> records = list.Value;
                    if (records != null)
                    {
                        records.Clear();
                    }
                }

                _records.Clear();
                GC.Collect();
            }
        }

        /// <summary>
        /// Memory only: without a tag the whole section is dropped; with a tag, records whose Tag
        /// equals it or is blank are removed. For example, tag "A" removes records tagged "A", ""
        /// or null and keeps those tagged "B".
        /// </summary>
        public void removeRecords(string sectionId, string tag)
        {
            if (string.IsNullOrWhiteSpace(sectionId))
            {
                return;
            }

            lock (_records)
            {
                if (!_records.ContainsKey(sectionId))
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(tag))
                {
                    _records.Remove(sectionId);
                    return;
                }

                var section = _records[sectionId];
                if (section == null)
                {
                    return;
                }

                section.RemoveAll(record => string.IsNullOrWhiteSpace(record.Tag) || record.Tag == tag);
            }
        }

        /// <summary>
        /// Clones every record getData finds (disk plus memory), gives each clone
        /// filter.DestinationID as its source and merges the clones with the uniqueness check, so
        /// clones at an existing destination point overwrite its value instead of adding a second
        /// record.
        /// </summary>
        public void copyRecords(IFindFilter filter)
        {
            if (filter == null)
            {
                return;
            }

            var data = getData(filter);
            if (data == null || data.Count == 0)
            {
                return;
            }
            List<IDataRecord> outList = new List<IDataRecord>();

            foreach (var record in data)
            {
                var copy = record.Clone() as IDataRecord;
                copy.SourceID = filter.DestinationID;
                outList.Add(copy);
            }

            // The target section is always "sensors", whatever filter.SectionID holds.
            addData("sensors", outList, true);
        }

        /// <summary>
        /// Метод удаления записей.
        /// </summary>
        /// <param name="filter">Фильтр данных.</param>
        public void removeRecords(IFindFilter filter)
        {
            // Memory records are removed under the lock; the disk store gets the same filter
            // afterwards, outside it.
            lock (_records)
            {
                if (_records.ContainsKey(filter.SectionID))
                {
                    var section = _records[filter.SectionID];
                    if (section != null)
                    {
                        // A NaN in either correct-value bound (the CFindFilter default) removes
                        // every record of the listed sources inside the inclusive time range.
                        // Otherwise only values outside the bounds go: with 0 and 100, the values
                        // 120 and -3 are removed, while 50 and 100 stay.
                        if (double.IsNaN(filter.MinCorrectValue) || double.IsNaN(filter.MaxCorrectValue))
                        {
                            section.RemoveAll(record => filter.SourceID.Contains(record.SourceID) && record.MeasureTime >= filter.StartDate && record.MeasureTime <= filter.EndDate);
                        }
                        else
                        {
                            section.RemoveAll(record => filter.SourceID.Contains(record.SourceID) && record.MeasureTime >= filter.StartDate && record.MeasureTime <= filter.EndDate && (record.Value < filter.MinCorrectValue || record.Value > filter.MaxCorrectValue));
                        }
                    }
                }
            }

            if (_diskDataStorage != null)
            {
                _diskDataStorage.removeData(filter);
            }
        }

        /// <summary>
        /// Метод удаления пиков.
        /// </summary>
        /// <param name="filter">Фильтр данных.</param>
        public void removePeaks(IFindFilter filter)
        {
            // Memory is cleaned first, then the disk store receives the same filter.
            removePeaksInMemoryStorage(filter);

            if (_diskDataStorage != null)
            {
                _diskDataStorage.removePeaks(filter);
            }
        }

        /// <summary>
        /// Метод удаления пиков в памяти.
        /// </summary>
        /// <param name="filter">Фильтр данных.</param>
        public void removePeaksInMemoryStorage(IFindFilter filter)
        {
            List<IDataRecord> peakRecords = new List<IDataRecord>();
            List<IDataRecord> list = new List<IDataRecord>();
            // Candidates come from memory only, selected by the filter's section, sources and time
            // range.
            getMemoryListData(list, filter);

            // Records are ordered by source, then time, so each point is compared only with
            // points of its own source.
            var ordered = list.OrderBy(x => x.SourceID).ThenBy(x => x.MeasureTime);

            // oldValue and oldTime hold the last accepted (non-peak) point; NaN means no point of
            // the current source has been seen yet.
            double oldValue = double.NaN;
            DateTime oldTime = DateTime.MinValue;
            string oldSourceId = null;

            foreach (IDataRecord record in ordered)
            {
                // Resetting at each source boundary makes the first record of every source an
                // accepted point, never a peak.
                if (record.SourceID != oldSourceId) oldValue = double.NaN;
                oldSourceId = record.SourceID;

                // A peak differs from the last accepted value by at least MaxPeakHeight and comes
                // at most MaxPeakWidth seconds after it. Comparisons with NaN are false, so the
                // NaN defaults mark nothing. With accepted 10.0 at 12:00:00, height 5 and width 3,
                // a value of 20.0 at 12:00:02 is a peak, but 20.0 at 12:00:05 is accepted.
                if (!double.IsNaN(oldValue) && Math.Abs(record.Value - oldValue) >= filter.MaxPeakHeight)
                {
                    if ((record.MeasureTime - oldTime).TotalSeconds <= filter.MaxPeakWidth)
                    {
                        peakRecords.Add(record);
                        // Skipping the update keeps the reference at the point before the spike:
                        // in 10, 20 (peak), 10.5 the value 10.5 is compared with 10.
                        continue;
                    }
                }

                oldValue = record.Value;
                oldTime = record.MeasureTime;
            }

            if (peakRecords.Count > 0)
            {
                lock (_records)
                {
                    if (_records.ContainsKey(filter.SectionID))
                    {
                        var section = _records[filter.SectionID];
                        if (section != null)
                        {
                            // Removes the peak records themselves, so another source's record at
                            // a peak time stays.
                            section.RemoveAll(record => peakRecords.Contains(record));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only memory of one source is read; a missing section yields a fresh empty list that is
        /// not stored, because getDataSection gets false.
        /// </summary>
        public List<IDataRecord> getData(string sectionId, string seriesId)
        {
            lock (_records)
            {
                var data = getDataSection(sectionId, false);

                List<IDataRecord> records = data.FindAll(record => record.SourceID == seriesId);
                return records;
            }
        }

        /// <summary>
        /// Метод возвращает список записей, удовлетворяющих фильтру.
        /// </summary>
        /// <param name="filter">Фильтр данных.</param>
        /// <returns>Возвращает список записей, удовлетворяющих фильтру.</returns>
        public List<IDataRecord> getData(IFindFilter filter)
        {
            // Disk records come first and memory records follow, so the list is grouped by
            // storage, not sorted by time, and a point held in both places appears twice.
            List<IDataRecord> records = new List<IDataRecord>();
            if (_diskDataStorage != null)
            {
                _diskDataStorage.getData(records, filter);
            }

            getMemoryListData(records, filter);

            return records;
        }

        /// <summary>
        /// The disk store fills the list first (the default CFileDataStorage adds nothing here),
        /// then getMemoryListLastData merges in the newest memory record of each source.
        /// </summary>
        public List<IDataRecord> getLastData(IFindFilter filter)
        {
            List<IDataRecord> records = new List<IDataRecord>();
            if (_diskDataStorage != null)
            {
                _diskDataStorage.getLastData(records, filter);
            }

            getMemoryListLastData(records, filter);

            return records;
        }

        /// <summary>
        /// Метод добавляет в список записей, удовлетворяющих фильтру.
        /// </summary>
        /// <param name="records">Список в который, нужно добавить записи.</param>
        /// <param name="filter">Фильтр данных.</param>
        public void getMemoryListData(List<IDataRecord> records, IFindFilter filter)
        {
            if (records == null)
            {
                return;
            }

            if (filter == null)
            {
                return;
            }

            string sectionId = filter.SectionID;
            lock (_records)
            {
                var data = getDataSection(sectionId, false);
                // Both time bounds are inclusive, and only records whose source id is in
                // filter.SourceID pass; the MinValue and MaxValue defaults accept any time.
                List<IDataRecord> subData = data.FindAll(record => filter.SourceID.Contains(record.SourceID) && record.MeasureTime >= filter.StartDate && record.MeasureTime <= filter.EndDate);
                records.AddRange(subData);
            }
        }

        public void getMemoryListLastData(List<IDataRecord> records, IFindFilter filter)
        {
            if (records == null)
            {
                return;
            }

            List<IDataRecord> inMemory = new List<IDataRecord>();
            getMemoryListData(inMemory, filter);

            // Each source's latest in-memory record takes the place of its record already in the
            // list (from the disk) when that one is older, so each source has one record.
            foreach (var source in inMemory.GroupBy(record => record.SourceID))
            {
                // Only a strictly later time replaces the current pick, so on a tie the first
                // record in section order wins.
                IDataRecord last = source.Aggregate((latest, record) => record.MeasureTime > latest.MeasureTime ? record : latest);
                // FindIndex takes the first record of that source in the list, so when the list
                // already holds several records of that source, only the first is compared and
                // replaced.
                int index = records.FindIndex(record => record.SourceID == source.Key);
                if (index < 0)
                {
                    records.Add(last);
                }
                else if (records[index].MeasureTime < last.MeasureTime)
                {
                    records[index] = last;
                }
            }
        }

        //! Метод возвращает список записей по идентификатору секции, если секция не найдена и createIfNoExists = true, то создается новая секция и возвращается ее список.
        private List<IDataRecord> getDataSection(string sectionId, bool createIfNoExists)
        {
            // A whitespace-only id is not null or empty, so it keeps its own section instead of
            // "default".
            if (string.IsNullOrEmpty(sectionId))
            {
                sectionId = @"default";
            }

            lock (_records)
            {
                List<IDataRecord> section;
                if (!_records.ContainsKey(sectionId))
                {
                    section = new List<IDataRecord>();
                    // A read of an unknown section gets a detached empty list, so lookups never
                    // add sections and adding to that list changes nothing stored.
                    if (!createIfNoExists)
                    {
                        return section;
                    }

                    _records.Add(sectionId, section);
                }
                else
                {
                    section = _records[sectionId];
                }

                return section;
            }
        }

        /// <summary>
        /// Метод возвращает коллекцию со всеми данными.
        /// </summary>
        /// <returns>Коллекция со всеми данными.</returns>
        public Dictionary<string, List<IDataRecord>> getAllData()
        {
            // Returns the live dictionary, not a copy, so its changes are the collector's changes.
            return _records;
        }

        /// <summary>
        /// Метод устанавливает данные.
        /// </summary>
        /// <param name="data">Коллекция с данными.</param>
        public void setAllData(Dictionary<string, List<IDataRecord>> data)
        {
            _records = data;
        }

        /// <summary>
        /// Метод дублирования данных.
        /// </summary>
        /// <param name="sourceSectionId">Идентификатор секции, из которой нужно скопировать данные.</param>
        /// <param name="destinationSectionId">Идентификатор секции, в которую нужно записать копию.</param>
        public void dublicateData(string sourceSectionId, string destinationSectionId)
        {
            // Each record is cloned, so later edits to source records do not reach the copies.
            lock (_records)
            {
                if (!_records.ContainsKey(sourceSectionId))
                {
                    return;
                }

                var sourceData = _records[sourceSectionId];
                var destinationData = new List<IDataRecord>();
                for (int i = 0; i < sourceData.Count; i++)
                {
                    var newRecord = sourceData[i].Clone() as IDataRecord;
                    destinationData.Add(newRecord);
                }

                // The destination is replaced whole, not merged: duplicating a 3-record section
                // into one holding 5 leaves exactly the 3 copies.
                if (_records.ContainsKey(destinationSectionId))
                {
                    _records[destinationSectionId] = destinationData;
                }
                else
                {
                    _records.Add(destinationSectionId, destinationData);
                }
            }
        }

        /// <summary>
        /// Проверка, что есть данные.
        /// </summary>
        /// <returns>Возвращает true, если данные есть.</returns>
        public bool isDataExists()
        {
            // True when at least one section holds a record; sections that are present but empty
            // do not count.
            if (_records.Count == 0)
            {
                return false;
            }

            bool isDataExists = false;

            foreach (var listRecords in _records)
            {
                if (listRecords.Value.Count > 0)
                {
                    isDataExists = true;
                    break;
                }
            }

            return isDataExists;
        }

        /// <summary>
        /// Метод, который выгружает данные из памяти на диск.
        /// </summary>
        public void flushData()
        {
            if (_diskDataStorage == null)
            {
                return;
            }

            if (!isDataExists())
            {
                return;
            }

            lock (_records)
            {
                bool isAllSuccess = true;
                foreach (var records in _records)
                {
                    var value = records.Value;
                    if (value.Count > 0)
                    {
                        // After the first failed write, the && short-circuits and later sections
                        // are not written at all. On any failure memory keeps every section,
                        // including those already written; only full success clears it.
                        isAllSuccess = isAllSuccess && _diskDataStorage.addData(records.Key, value, true);
                    }
                }
                if (isAllSuccess)
                {
                    _records.Clear();
                }
            }
        }

        /// <summary>
        /// Метод устанавливает дисковое хранилище.
        /// </summary>
        /// <param name="dataStorage">Дисковое хранилище.</param>
        public void setDiskDataStorage(IDataStorage dataStorage)
        {
            // With null, every disk step in this class is skipped, because each use checks for
            // null.
            _diskDataStorage = dataStorage;
        }
    }
}

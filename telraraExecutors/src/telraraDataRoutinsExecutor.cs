/*
 * Serves data-record queries by passing them to one CDataCollector and flushes that collector on a
 * repeating timer. initialize must run before execute, because it creates the collector, tries to
 * attach a disk storage created by reflection, registers the handled operation codes and starts
 * the timer. execute switches on the query's operation code and calls one private handler. Each
 * handler reads named parameters from the query, calls the collector and, for reads, writes the
 * result back into the same query under a new name. Both the timer and flush queries end in the
 * collector's flushData, so data is saved periodically and also on demand.
 */
using System;
using System.Collections.Generic;
using telrara.Data;
using telrara.Buses;
using System.Timers;
using telrara.Data.Filters;

namespace telrara.Executors
{
    public class telraraDataRoutinsExecutor : CExecutor
    {
        /// <summary>
        /// Holds all records for this executor; every handler goes through it, so it stays null
        /// until initialize has run.
        /// </summary>
        private CDataCollector _collector;
        /// <summary>
        /// Raises Elapsed every SaveDataToProjectInterval seconds to flush the collector; it is
        /// enabled at the end of initialize.
        /// </summary>
        private Timer _flushDataTimer;

        public override void initialize()
        { // override
            base.initialize();
            _collector = new CDataCollector();

            // The storage type is taken from CDataCollector.DiskDataStorageType; if creating or
            // casting it throws, the exception is swallowed and the collector keeps working
            // without disk storage set here.
            IDataStorage diskDataStorage = null;
            try
            {
                diskDataStorage = (IDataStorage)Activator.CreateInstance(CDataCollector.DiskDataStorageType);
                _collector.setDiskDataStorage(diskDataStorage);
            }
            catch (Exception e)
            {
                
            }

            // These codes match the cases in execute; a query whose code has no case there leaves
            // execute with no effect.
            addOperationCode(6);
            addOperationCode(7);
            addOperationCode(8);
            addOperationCode(9);
            addOperationCode(26);
            addOperationCode(27);
            addOperationCode(17);
            addOperationCode(18);
            addOperationCode(22);
            addOperationCode(23);
            addOperationCode(24);
            addOperationCode(31);
            addOperationCode(32);
            addOperationCode(33);

            // On first run the default is written into the configuration, so the setting exists
            // and can be changed later; the unit is seconds.
            if (!ConfigBus.isParameterExists("SaveDataToProjectInterval"))
                ConfigBus.setParameter("SaveDataToProjectInterval", 10); // секунды

            // Timer takes milliseconds, so the default of 10 seconds becomes 10000.
            int timerInterval = ConfigBus.getParameter<int>("SaveDataToProjectInterval", 10) * 1000; // миллисекунды

            _flushDataTimer = new Timer(timerInterval);
            _flushDataTimer.Elapsed += new ElapsedEventHandler(_flushDataTimer_Elapsed);
            _flushDataTimer.Enabled = true;
        }

        /// <summary>
        /// The timer is switched off for the duration of the flush so further ticks are not raised
        /// while saving; switching it back on also restarts the interval count from zero.
        /// </summary>
        void _flushDataTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _flushDataTimer.Enabled = false;
            // Passing null works because flushData never reads its query.
            flushData(null);
            _flushDataTimer.Enabled = true;
        }

        public override bool isCreatable()
        { // override
            return true;
        }

        //-------------------------------------------------------------------------
        public override void execute(telrara.Executors.IQuery query) { // override
            // Null queries are ignored, and codes without a case leave the query unchanged.
            if(query==null)
                return;
            int operationCode = query.OperationCode;
            switch(operationCode)
            {
                case 6:
                    addDataRecord(query);
                    break;
                case 7:
                    addDataRecords(query);
                    break;
                case 8:
                    getRecords(query);
                    break;
                case 32:
                    getLastRecords(query);
                    break;
                case 9:
                    removeAllRecords(query);
                    break;
                case 26:
                    removeRecords(query);
                    break;
                case 27:
                    removePeaks(query);
                    break;
                case 17:
                    getRelativeTimeValueGreater(query);
                    break;
                case 18:
                    getRelativeTimeValueLower(query);
                    break;
                case 22:
                    getAllData(query);
                    break;
                case 23:
                    setAllData(query);
                    break;
                case 24:
                    dublicateDataSection(query);
                    break;
                case 31:
                    flushData(query);
                    break;
                case 33:
                    copyRecords(query);
                    break;
            }
            return;
        }

        private void addDataRecord(telrara.Executors.IQuery query)
        {
            // Missing parameters arrive as null and the empty string and are passed to the
            // collector as they are.
            IDataRecord dataRecord = query.getParameter<IDataRecord>("DataRecord", null);
            string sectionId = query.getParameter<string>("SectionId", string.Empty);
            _collector.addData(sectionId, dataRecord);
        }

        private void addDataRecords(telrara.Executors.IQuery query)
        {
            List<IDataRecord> dataRecords = query.getParameter<List<IDataRecord>>("DataRecords", null);
            string sectionId = query.getParameter<string>("SectionId", string.Empty);
            // The same list object is then broadcast with NEW_DATA_ADDED, so listeners receive
            // exactly the records that were just added.
            _collector.addData(sectionId, dataRecords, true);
            MessageBus.sendMessage((int)telrara.Info.MessageCode.NEW_DATA_ADDED, dataRecords);
        }

        /// <summary>
        /// Runs the query's Filter through the collector and stores the matching list in the query
        /// as DataRecords, for the caller to read once execute returns.
        /// </summary>
        private void getRecords(telrara.Executors.IQuery query)
        {
            string sectionId = query.getParameter<string>("SectionId", string.Empty);
            string sourceId = query.getParameter<string>("SourceId", string.Empty);
            IFindFilter filter = query.getParameter<IFindFilter>("Filter");
            List<IDataRecord> records = _collector.getData(filter);
            query.setParameter("DataRecords", records);
        }

        /// <summary>
        /// Same pattern as getRecords, but the list comes from the collector's getLastData.
        /// </summary>
        private void getLastRecords(telrara.Executors.IQuery query)
        {
            string sectionId = query.getParameter<string>("SectionId", string.Empty);
            string sourceId = query.getParameter<string>("SourceId", string.Empty);
            IFindFilter filter = query.getParameter<IFindFilter>("Filter");
            List<IDataRecord> records = _collector.getLastData(filter);
            query.setParameter("DataRecords", records);
        }

        /// <summary>
        /// Removes every record through the collector; the query carries no parameters for this.
        /// </summary>
        private void removeAllRecords(telrara.Executors.IQuery query)
        {
            _collector.clear();
        }

        private void removeRecords(telrara.Executors.IQuery query)
        {
            // Filter defaults to null and is passed on unchanged, so the collector decides what a
            // null filter removes.
            IFindFilter filter = query.getParameter<IFindFilter>("Filter", null);
            _collector.removeRecords(filter);
        }

        private void copyRecords(telrara.Executors.IQuery query)
        {
            IFindFilter filter = query.getParameter<IFindFilter>("Filter", null);
            _collector.copyRecords(filter);
        }

        private void removePeaks(telrara.Executors.IQuery query)
        {
            IFindFilter filter = query.getParameter<IFindFilter>("Filter", null);
            _collector.removePeaks(filter);
        }

        /// <summary>
        /// Scans the records of one section and source, optionally narrowed by DataFilter, and
        /// reports two times. RelativeTime is the earliest time whose Value is strictly above
        /// Value. MaxCalculationTime is the latest time among all scanned records. NaN marks a
        /// result not yet found: if no record exceeds the threshold, RelativeTime stays NaN, and an
        /// empty list gives NaN for both. Example: records (t=1,v=2), (t=2,v=5), (t=3,v=7) with
        /// Value 4 give RelativeTime 2 and MaxCalculationTime 3.
        /// </summary>
        private void getRelativeTimeValueGreater(telrara.Executors.IQuery query)
        {
            double minRelativeTime = double.NaN;
            double maxRelativeTime = double.NaN;
            string sectionId = query.getParameter<string>("SectionId", string.Empty);
            string sourceId = query.getParameter<string>("SourceId", string.Empty);
            IDataFilter valueFilter = query.getParameter<IDataFilter>("DataFilter", null);
            double val = query.getParameter<double>("Value", 0);
            List<IDataRecord> allRecords = _collector.getData(sectionId, sourceId);
            if (valueFilter != null)
                allRecords = valueFilter.filter(allRecords);
            for (int i = 0; i < allRecords.Count; i++)
            {
                IDataRecord record = allRecords[i];
                // Only records above the threshold take part in the minimum, and the comparison is
                // strict, so a value equal to the threshold does not count.
                if (record.Value > val)
                {
                    if (double.IsNaN(minRelativeTime) || minRelativeTime > record.RelativeTime)
                        minRelativeTime = record.RelativeTime;
                }
                // The maximum is taken over every scanned record, whether or not it passed the
                // threshold.
                if (double.IsNaN(maxRelativeTime) || maxRelativeTime < record.RelativeTime)
                    maxRelativeTime = record.RelativeTime;
            }
            query.setParameter("RelativeTime", minRelativeTime);
            query.setParameter("MaxCalculationTime", maxRelativeTime);
        }

        /// <summary>
        /// Same scan as getRelativeTimeValueGreater with a strict less-than test. With the same
        /// records (t=1,v=2), (t=2,v=5), (t=3,v=7) and Value 4, it gives RelativeTime 1 and
        /// MaxCalculationTime 3.
        /// </summary>
        private void getRelativeTimeValueLower(telrara.Executors.IQuery query)
        {
            double minRelativeTime = double.NaN;
            double maxRelativeTime = double.NaN;
            string sectionId = query.getParameter<string>("SectionId", string.Empty);
            string sourceId = query.getParameter<string>("SourceId", string.Empty);
            IDataFilter valueFilter = query.getParameter<IDataFilter>("DataFilter", null);
            double val = query.getParameter<double>("Value", 0);

            List<IDataRecord> allRecords = _collector.getData(sectionId, sourceId);
            if (valueFilter != null)
                allRecords = valueFilter.filter(allRecords);
            for (int i = 0; i < allRecords.Count; i++)
            {
                IDataRecord record = allRecords[i];
                if (record.Value < val)
                {
                    if (double.IsNaN(minRelativeTime) || minRelativeTime > record.RelativeTime)
                        minRelativeTime = record.RelativeTime;
                }
                if (double.IsNaN(maxRelativeTime) || maxRelativeTime < record.RelativeTime)
                    maxRelativeTime = record.RelativeTime;
            }
            query.setParameter("RelativeTime", minRelativeTime);
            query.setParameter("MaxCalculationTime", maxRelativeTime);
        }

        private void getAllData(telrara.Executors.IQuery query)
        {
            // Exposes the collector's whole data set to the caller through the Data parameter.
            query.setParameter("Data", _collector.getAllData());
        }

        private void setAllData(telrara.Executors.IQuery query)
        {
            // Replaces the collector's contents with the given dictionary of record lists; with no
            // Data parameter, whatever getParameter returns by default is passed on.
            Dictionary<string, List<IDataRecord>> values = query.getParameter<Dictionary<string, List<IDataRecord>>>("Data");
            _collector.setAllData(values);
        }
        private void dublicateDataSection(telrara.Executors.IQuery query)
        {
            // Both section ids default to empty strings and are passed to the collector's
            // dublicateData unchecked.
            string sourceSection = query.getParameter<string>("SourceSectionId", string.Empty);
            string destSection = query.getParameter<string>("DestinationSectionId", string.Empty);
            _collector.dublicateData(sourceSection, destSection);
        }

        /// <summary>
        /// Called both by the timer with a null query and by flush queries; all saving work is left
        /// to the collector.
        /// </summary>
        private void flushData(IQuery query)
        {
            _collector.flushData();
        }
    }
}

/*
 * Imports logger measurement files (*.bravobex) from each registrator's local data folder. A
 * ten-second timer checks whether folder auto-import is on for the registrator manager or for the
 * software host. If either is on, it runs the scan on a thread-pool thread. The scan collects
 * files not older than the registrator's LastMeasureTime and posts them as operation 4097, and it
 * can also ask the host to import through IMPORT_SPRUT_DATA. Handling 4097 reads each file line by
 * line, parses semicolon-separated records and finds or creates a sensor per channel and quantity.
 * It then filters the records, forwards them as operation 7 to the sensors section and advances
 * LastMeasureTime. The _isImportInProgress flag is set by the scan and cleared by its completion
 * callback, so timer ticks are skipped while a scan is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using bravobex.Objects;

namespace bravobex.Executors
{
    public class bravobexImportDataExecutor : telrara.Executors.CExecutor
    {
        /// <summary>
        /// Polling timer. System.Timers.Timer raises Elapsed on a thread-pool thread, so each tick
        /// runs off the UI thread.
        /// </summary>
        System.Timers.Timer _importData;

        /// <summary>
        /// True from the point where importData() begins real work until its asynchronous
        /// completion callback runs. Ticks that see it true return at once.
        /// </summary>
        bool _isImportInProgress;

        /// <summary>
        /// Выполняет инициализацию.
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            // Registers 4097, the query code that importData(registrator) posts and that execute
            // routes back to importData(query).
            addOperationCode(4097);

            _importData = new System.Timers.Timer();
            // The interval is 10000 ms, so the timer fires every ten seconds. Each registrator's
            // own ImportPeriod (in seconds) decides whether it is actually rescanned on a given
            // tick.
            _importData.Interval = 10000;
            _importData.Elapsed += new System.Timers.ElapsedEventHandler(_importData_Elapsed);
            _importData.Enabled = true;
        }

        /// <summary>
        /// Вызывается при наступлении события, когда счётчик достигает установленного интервала.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _importData_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (_isImportInProgress)
                return;
            IRegistratorManager manager = _model.getFirstObject<IRegistratorManager>() as IRegistratorManager;
            if (manager == null)
                return;
            Adapters.ISoftwareHost other_software = _model.getFirstObject<Adapters.ISoftwareHost>() as Adapters.ISoftwareHost;
            if (other_software == null)
                return;
            // Nothing is done unless at least one of the two auto-import switches is on.
            // importData() then checks each switch again on its own.
            if (!manager.IsAutoImportFromFolderEnabled && !other_software.IsAutoImportFromFolderEnabled)
                return;
            // BeginInvoke runs importData on a thread-pool thread, and onFinishImportCallback is
            // called when it returns.
            new Action(importData).BeginInvoke(new AsyncCallback(onFinishImportCallback), null);
        }

        /// <summary>
        /// Вызывается по завершению импорта данных.
        /// </summary>
        /// <param name="result"></param>
        void onFinishImportCallback(IAsyncResult result)
        {
            // Clears the flag so that a later timer tick can start another scan.
            _isImportInProgress = false;
        }

        /// <summary>
        /// Выполняет импорт данных.
        /// </summary>
        void importData()
        {
            // Repeats the tick's lookups. If either object is now missing, the scan ends before
            // the in-progress flag is set.
            IRegistratorManager manager = _model.getFirstObject<IRegistratorManager>() as IRegistratorManager;
            if (manager == null)
                return;
            Adapters.ISoftwareHost other_software = _model.getFirstObject<Adapters.ISoftwareHost>() as Adapters.ISoftwareHost;
            if (other_software == null)
                return;
            _isImportInProgress = true;
            if (manager.IsAutoImportFromFolderEnabled)
            {
                List<IRegistrator> registrators = _model.getObjectsCast<IRegistrator>();
                for (int i = 0; i < registrators.Count; i++)
                {
                    IRegistrator registrator = registrators[i];
                    // ImportPeriod is in seconds. With LastDataImportTime at 12:00:00 and
                    // ImportPeriod 300, the registrator is scanned on ticks from 12:05:00 on.
                    if (DateTime.Now >= registrator.LastDataImportTime.AddSeconds(manager.ImportPeriod))
                    {
                        importData(registrator);
                    }
                }
            }

            if (other_software.IsAutoImportFromFolderEnabled)
            {
                // Import for the software host is handed to whatever handles IMPORT_SPRUT_DATA. It
                // is sent on every run of this method while the host switch is on.
                telrara.Buses.MessageBus.sendQuery((int)bravobex.Info.BRAVOBEXQueryCode.IMPORT_SPRUT_DATA);
            }

        }

        /// <summary>
        /// Выполняет импорт данных регистратора registrator.
        /// </summary>
        /// <param name="registrator"></param>
        void importData(IRegistrator registrator)
        {
            if (registrator == null)
                return;
            // Scanning needs an existing folder. An empty or missing DataFolderName ends this
            // registrator's import without updating LastDataImportTime.
            string folderName = registrator.DataFolderName;
            if (string.IsNullOrWhiteSpace(folderName))
                return;
            if (!Directory.Exists(folderName))
                return;
            string message;
            message = registrator.getName() + ". Получение списка файлов";
            telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);

            List<string> fileList = new List<string>();
            // First pass: .bravobex files lying directly in the data folder.
            string[] files = Directory.GetFiles(folderName + @"\", "*.bravobex");
            foreach (var file in files)
            {
                string fileName = Path.GetFileName(file);
                // The name starts HHddMMyy, so a file named 14250324... reads as 25 March 2024
                // 14:00. A name that does not parse gives DateTime.MinValue.
                DateTime fileTime = extractDateTimeFromFileName(fileName);
                // Compares year, month, day and hour in turn and keeps files whose hour is not
                // before LastMeasureTime's hour. Minutes are ignored: with LastMeasureTime
                // 2024-03-25 14:40, a file stamped 14:00 that day is still kept, and its older
                // records are removed later by the IsCheckMeasureTime filter. A MinValue name is
                // dropped unless LastMeasureTime is also in year 1.
                if (fileTime.Year < registrator.LastMeasureTime.Year)
                {
                    continue;
                }
                if (fileTime.Year == registrator.LastMeasureTime.Year)
                {
                    if (fileTime.Month < registrator.LastMeasureTime.Month)
                    {
                        continue;
                    }
                    if (fileTime.Month == registrator.LastMeasureTime.Month)
                    {
                        if (fileTime.Day < registrator.LastMeasureTime.Day)
                            continue;
                        if (fileTime.Day == registrator.LastMeasureTime.Day)
                        {
                            if (fileTime.Hour < registrator.LastMeasureTime.Hour)
                                continue;
                        }
                    }
                }
                fileList.Add(file);
            }

            // Second pass: the yyyy\MM subfolder layout. Non-numeric folder names are ignored.
            // Whole years before LastMeasureTime's year are skipped, and months are skipped only
            // within that same year.
            foreach (var year_folder in Directory.GetDirectories(folderName))
            {
                int year;
                if (int.TryParse(Path.GetFileName(year_folder), out year))
                {
                    if (year < registrator.LastMeasureTime.Year)
                    {
                        continue;
                    }
                    foreach (var month_folder in Directory.GetDirectories(year_folder))
                    {
                        int month;
                        if (int.TryParse(Path.GetFileName(month_folder), out month))
                        {
                            if (year == registrator.LastMeasureTime.Year)
                            {
                                if (month < registrator.LastMeasureTime.Month)
                                    continue;
                            }
                            files = Directory.GetFiles(month_folder + @"\", "*.bravobex");
                            foreach (var file in files)
                            {
                                string fileName = Path.GetFileName(file);
                                // Same hour-level filter as in the first pass.
                                DateTime fileTime = extractDateTimeFromFileName(fileName);
                                if (fileTime.Year < registrator.LastMeasureTime.Year)
                                {
                                    continue;
                                }
                                if (fileTime.Year == registrator.LastMeasureTime.Year)
                                {
                                    if (fileTime.Month < registrator.LastMeasureTime.Month)
                                    {
                                        continue;
                                    }
                                    if (fileTime.Month == registrator.LastMeasureTime.Month)
                                    {
                                        if (fileTime.Day < registrator.LastMeasureTime.Day)
                                            continue;
                                        if (fileTime.Day == registrator.LastMeasureTime.Day)
                                        {
                                            if (fileTime.Hour < registrator.LastMeasureTime.Hour)
                                                continue;
                                        }
                                    }
                                }
                                // Keeps any path from being listed twice.
                                if (!fileList.Contains(file))
                                {
                                    fileList.Add(file);
                                }
                            }
                        }
                    }
                }
            }
            // When there are no new files, LastDataImportTime stays unchanged, so the registrator
            // is scanned again on the next tick.
            if (fileList.Count == 0)
                return;
            // Posts the list as operation 4097 with IsCheckMeasureTime on, so importData(query)
            // discards records not later than LastMeasureTime.
            telrara.Executors.CQuery q = new telrara.Executors.CQuery(4097);
            q.setParameter("Registrator", registrator);
            q.setParameter("FileNames", fileList);
            q.setParameter("IsCheckMeasureTime", true);
            telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, q);

            // Set after the query is posted. Together with ImportPeriod, it spaces out rescans of
            // this registrator.
            registrator.LastDataImportTime = DateTime.Now;
        }

        /// <summary>
        /// Parses the first eight characters as HHddMMyy. A blank name, one shorter than eight
        /// characters, or one that does not match gives DateTime.MinValue, because TryParseExact
        /// leaves the out value at its default on failure.
        /// </summary>
        DateTime extractDateTimeFromFileName(string fileName)
        {
            DateTime dt = DateTime.MinValue;
            if (string.IsNullOrWhiteSpace(fileName))
                return dt;
            if (fileName.Length < 8)
                return dt;
            DateTime.TryParseExact(fileName.Substring(0, 8), @"HHddMMyy", null, System.Globalization.DateTimeStyles.None, out dt);
            return dt;
        }

        /// <summary>
        /// Сообщает, можно ли создавать такой экземпляр.
        /// </summary>
        /// <returns></returns>
        public override bool isCreatable()
        {
            return true;
        }


        /// <summary>
        /// Выполняет запрос.
        /// </summary>
        /// <param name="query"></param>
        public override void execute(telrara.Executors.IQuery query)
        {
            if (query == null)
                return;
            int operation_code = query.OperationCode;
            switch (operation_code)
            {
                case 4097:
                    // Runs synchronously on the caller's thread.
                    importData(query);
                    break;
            }
        }

        /// <summary>
        /// Выполняет импорт данных по запросу.
        /// </summary>
        /// <param name="query"></param>
        void importData(telrara.Executors.IQuery query)
        {
            // Records from all files are gathered before any filtering, so the filters and the
            // latest-time search cover the whole batch.
            List<telrara.Data.IDataRecord> records = new List<telrara.Data.IDataRecord>();
            bool isNewObjectsCreated = false;
            IRegistrator registrator = query.getParameter<IRegistrator>("Registrator");
            // Reads either a FileNames list or a single FileName parameter. The list is used when
            // it is present.
            List<string> fileNames = query.getParameter<List<string>>("FileNames", null);
            // Off by default. When on, records at or before LastMeasureTime are removed.
            bool checkMeasureTime = query.getParameter<bool>("IsCheckMeasureTime", false);
            // Optional list of allowed sensor ids. When present, records whose SourceID is not in
            // it are dropped.
            List<string> dataSourceID = query.getParameter<List<string>>("DataSourceID", null);
            if (fileNames != null)
            {
                foreach (var fileName in fileNames)
                {
                    importFile(registrator, fileName, records, ref isNewObjectsCreated, new Action<string, long, long>(importFileCallback));
                }
            }
            else
            {
                string fileName = query.getParameter<string>("FileName");
                importFile(registrator, fileName, records, ref isNewObjectsCreated, new Action<string, long, long>(importFileCallback));
            }

            if (records.Count > 0)
            {
                if (checkMeasureTime)
                {
                    // The test is <=, so a record stamped exactly at LastMeasureTime is removed as
                    // well.
                    records.RemoveAll(record => record.MeasureTime <= registrator.LastMeasureTime);
                }
                if (dataSourceID != null)
                {
                    records.RemoveAll(record => !dataSourceID.Contains(record.SourceID));
                }
                if (records.Count > 0)
                {
                    // Operation 7 carries the remaining records to the "sensors" section.
                    telrara.Executors.CQuery query2 = new telrara.Executors.CQuery(7);
                    query2.setParameter("DataRecords", records);
                    query2.setParameter("SectionId", "sensors");
                    telrara.Buses.MessageBus.sendQuery(query2);

                    // Finds the latest MeasureTime in the batch: records at 14:05 and 14:10 give
                    // 14:10.
                    DateTime lastTime = DateTime.MinValue;
                    for (int i = 0; i < records.Count; i++)
                    {
                        if (records[i].MeasureTime > lastTime)
                            lastTime = records[i].MeasureTime;
                    }

                    // LastMeasureTime only ever moves forward here. The assignment is made while
                    // IsChangeNotificationEnabled is off.
                    if (registrator != null && lastTime > registrator.LastMeasureTime)
                    {
                        registrator.IsChangeNotificationEnabled = false;
                        registrator.LastMeasureTime = lastTime;
                        registrator.IsChangeNotificationEnabled = true;
                    }
                }
            }

            // A sensor created anywhere in the batch triggers UPDATE_ALL_VIEWS, even if all of its
            // records were later filtered out.
            if (isNewObjectsCreated)
                telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_ALL_VIEWS, null);
        }

        /// <summary>
        /// Обратный вызов загрузки файла.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="readBytes"></param>
        /// <param name="totalBytes"></param>
        void importFileCallback(string url, long readBytes, long totalBytes)
        {
            int percentages = 0;
            if (totalBytes > 0)
            {
                percentages = (int)(((float)readBytes) / (float)totalBytes * 100.0);
            }
            if (percentages > 100)
                percentages = 100;
            string message;
            message = "Импорт данных из файла: " + url + "  " + percentages.ToString() + "% (" + readBytes.ToString() + "/" + totalBytes.ToString() + ")";
            telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, message);
        }

        /// <summary>
        /// Выполняет импорт данных в файле указанного регистратора.
        /// </summary>
        /// <param name="registrator"></param>
        /// <param name="fileName"></param>
        /// <param name="records"></param>
        void importFile(IRegistrator registrator, string fileName, List<telrara.Data.IDataRecord> records, ref bool isNewObjectsCreated, Action<string, long, long> progressCallback = null)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                return;
            if (!File.Exists(fileName))
                return;
            if (records == null)
                return;

            string shortFileName = System.IO.Path.GetFileName(fileName);

            List<string> lines = new List<string>();
            // FileShare.ReadWrite lets the file be opened while another process still has it open
            // for writing.
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    while (!sr.EndOfStream)
                    {
                        lines.Add(sr.ReadLine());
                    }
                }
            }

            if (lines.Count == 0)
                return;
            // Each line is parsed on its own. An exception from one line is swallowed, so the rest
            // of the file is still read, and progress is reported for that line too.
            for (int i = 0; i < lines.Count; i++)
            {
                try
                {
                    bool created;
                    telrara.Data.IDataRecord record = parseLine(registrator, lines[i], out created);
                    if (record != null)
                        records.Add(record);
                    // Once any line creates a sensor, the flag stays true for the rest of the
                    // batch.
                    isNewObjectsCreated = isNewObjectsCreated || created;
                }
                catch (Exception)
                {
                }
                if (progressCallback != null)
                {
                    progressCallback(shortFileName, (i + 1), lines.Count);
                }
            }
        }

        /// <summary>
        /// Разбирает строку на записи данных.
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        telrara.Data.IDataRecord parseLine(IRegistrator registrator, string line, out bool isCreated)
        {
            isCreated = false;
            if (string.IsNullOrWhiteSpace(line))
                return null;
            // Expected layout is date;time;serial;firmware;channel;parameter;value, for example
            // 25.03.2024;14:05:00;7;1.2;3;T;21.5. Fields after the seventh are ignored.
            string[] fields = line.Split(new char[] { ';' });
            if (fields == null || fields.Length < 7)
                return null;

            DateTime record_time;
            if (!DateTime.TryParseExact(fields[0] + " " + fields[1], @"dd.MM.yyyy HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out record_time))
                return null;

            int serial_number;
            if (!int.TryParse(fields[2], out serial_number))
                return null;
            // The serial number is stored padded to three digits (7 becomes "007"). The serial and
            // the firmware version are written to the registrator for every line that gets this
            // far, even if a later field then fails.
            registrator.SerialNumber = serial_number.ToString(@"000");

            string version = fields[3];
            registrator.FirmwareVersion = version;

            int channel;
            if (!int.TryParse(fields[4], out channel))
                return null;
            string parameter_name = fields[5];
            string sstring = fields[6];
            if (string.IsNullOrWhiteSpace(sstring))
                return null;
            double value;
            // A line whose value cannot be parsed is dropped.
            if (!telrara.Common.CCommonFunctions.TryStrToDouble(sstring, out value))
                return null;

            // isCreated is set here; it stays false for lines rejected earlier.
            ISensor sensor = findOrCreateSensor(registrator, channel, parameter_name, out isCreated);
            if (sensor == null)
                return null;

            string source_id = sensor.getId();
            telrara.Data.CDataRecord record = new telrara.Data.CDataRecord();
            record.SourceID = source_id;
            record.ParameterName = parameter_name;
            record.MeasureTime = record_time;
            record.Value = value;
            return record;
        }

        /// <summary>
        /// Ищет или создаёт датчик.
        /// </summary>
        /// <param name="registrator"></param>
        /// <returns></returns>
        ISensor findOrCreateSensor(IRegistrator registrator, int channel, string quantity, out bool isCreated)
        {
            isCreated = false;
            if (registrator == null)
                return null;
            if (string.IsNullOrWhiteSpace(quantity))
            {
                return null;
            }

            // A sensor is identified among the registrator's children by channel number plus
            // quantity name.
            ISensor sensor = registrator.getChildCast<ISensor>((s) => s.ChannelNumber == channel && s.QuantityName == quantity);
            if (sensor != null)
                return sensor;

            // Operation 1 asks the object factory to create a bravobexSensor. If it returns no object,
            // the line is dropped.
            telrara.Executors.CQuery query = new telrara.Executors.CQuery(1, "ClassName", "bravobexSensor");
            telrara.Buses.MessageBus.sendQuery(query);
            sensor = query.getParameter<ISensor>("Object", null);
            if (sensor == null)
                return null;
            sensor.IsChangeNotificationEnabled = false;
            sensor.setParent(registrator);
            sensor.ChannelNumber = channel;
            sensor.QuantityName = quantity;
            // The name is the channel padded to two digits plus the quantity, so channel 3 with T
            // gives 03_T.
            string name = channel.ToString("D02") + "_" + quantity;
            sensor.setName(name);
            sensor.IsChangeNotificationEnabled = true;
            isCreated = true;
            return sensor;
        }
    }
}

/*
 * Reads measurement records from semicolon-separated SPR text files and writes queued records back
 * out in the same layout. initialize registers three operation codes and starts a repeating timer.
 * execute sends 4110 to importSPRFile, which parses a given file list, creates any missing devices
 * and sends the records on. It sends 4111 to importData, which scans controller data folders and
 * sends an IMPORT_SPR_FILE query over the message bus, and 4112 to addDataToSprExporter, which
 * queues records per controller UID. On each tick the timer drains that queue under a lock, groups
 * each controller's records by day and creates or appends one file per day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using telrara.Executors;
using telrara.Data;
using telrara.Objects;
using telrara.Common;
using System.Timers;
using bravobex.Adapters;
using bravobex.Objects;
using telrara.Buses;
using IDataRecord = telrara.Data.IDataRecord;
using CDataRecord = telrara.Data.CDataRecord;
using ISensor = bravobex.Objects.ISensor;

namespace bravobex.Executors
{
    /// <summary>
    /// Выполнитель запросов на экспорт-импрорт данных в формате spr
    /// </summary>
    public class bravobexSPRFileExecutor : CExecutor
    {
        /// <summary>
        /// Срабатывает при интервального экспорта спр-данных в файлы
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _exportTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // This runs on a thread-pool thread, not on the caller of execute, so it can overlap
            // with addDataToSprExporter; both lock _recordsToExport for that reason.
            exportData();
        }

        private bool _isImportInProgress;

        /// <summary>
        /// Словарь с данными для экспорта
        /// </summary>
        private Dictionary<string, List<IDataRecord>> _recordsToExport = new Dictionary<string, List<IDataRecord>>();

        /// <summary>
        /// Таймер экспорта данных в файлы
        /// </summary>
        System.Timers.Timer _exportTimer;

        // --------------------------------------------------------------------
        // Стандартные методы CExecutor
        // --------------------------------------------------------------------
        #region Стандартные методы CExecutor
        /// <summary>
        /// Инициализация
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            // Привязываем выполнитель к типам запросов
            addOperationCode(4110);
            // Each code registered here has a matching case in execute; a code without a case
            // would be ignored there, because the switch has no default.
            addOperationCode(4111);
            addOperationCode(4112);


            // Если нет параметра интервала экспорта - добавляем по умолчанию
            if (!ConfigBus.isParameterExists("ExportIglaDataInterval"))
                ConfigBus.setParameter("ExportIglaDataInterval", 10);

            // The timer is built after the interval parameter is guaranteed to exist, so
            // getParameter below reads either the stored value or the default just written.
            _exportTimer = new Timer();
            // The parameter is in seconds and Interval is in milliseconds, so the default of 10
            // gives 10 * 1000 = 10000 ms between exports.
            _exportTimer.Interval = ConfigBus.getParameter("ExportIglaDataInterval", 10) * 1000;
            _exportTimer.Elapsed += _exportTimer_Elapsed;
            // The Elapsed handler is attached before Enabled is set, so the first tick already
            // reaches exportData; the timer keeps repeating until disabled.
            _exportTimer.Enabled = true;
        }

        /// <summary>
        /// Возможность создания экземпляра
        /// </summary>
        /// <returns></returns>
        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// Выполнение запроса
        /// </summary>
        /// <param name="query"></param>
        public override void execute(IQuery query)
        {
            // A null query is ignored rather than dispatched.
            if (query == null)
                return;

            // Operation codes not listed below fall through the switch and do nothing.
            switch (query.OperationCode)
            {
                case 4110:
                    importSPRFile(query);
                    break;

                case 4111:
                    this.importData();
                    break;

                case 4112:
                    addDataToSprExporter(query);
                    break;
            }
        }

        /// <summary>
        /// Запуск импорта данных с контроллеров во всех объектах модели 
        /// </summary>
        private void importData()
        {
            _isImportInProgress = true;

            // Every controller in the model is visited, but only those that also expose an
            // ISoftwareHost are imported.
            var objects = _model.getObjectsCast<IObjectControllerBase>();
            for (int t = 0; t < objects.Count; t++)
            {
                var controller = objects[t];
                ISoftwareHost dataloggerParams = controller.getObjectCast<ISoftwareHost>();
                if (dataloggerParams != null)
                {
                    // ImportPeriod is taken as seconds. With LastDataImportTime at 12:00:00 and
                    // ImportPeriod 60, a call at 12:00:30 is skipped because 12:00:30 < 12:01:00,
                    // and a call at 12:01:00 or later imports.
                    if (DateTime.Now < controller.LastDataImportTime.AddSeconds(dataloggerParams.ImportPeriod))
                        continue;

                    // This overload only collects file names and sends a query; it does not parse
                    // any file itself.
                    importData(controller);
                }
            }
        }

        /// <summary>
        /// Запуск импорта данных конкретного контроллера
        /// </summary>
        private void importData(IObjectControllerBase controller)
        {
            if (controller == null)
                return;

            // Получаем папку с контроллерами. 
            string controllerFolder = controller.DataFolderName;

            // Если нле задана папка - выходим. 
            if (String.IsNullOrWhiteSpace(controllerFolder))
                return;
            // Если папки не существует - выходим
            if (!Directory.Exists(controllerFolder))
                return;


            // Получаем список файлов.
            var msg = controller.getName() + ". Получение списка файлов";
            // The progress message is shown before the folder scan, which may take a while on
            // large folders.
            MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, msg);

            List<String> fileNames = new List<string>();
            //Определяем время разрешенного импорта
            var lastTimeImp = new DateTime(controller.LastImportedMeasureTime.Year, controller.LastImportedMeasureTime.Month, controller.LastImportedMeasureTime.Day);

            // The search pattern keeps only files with the .SPR extension; a backslash is appended
            // so the folder path ends in a separator.
            foreach (string fileName in Directory.GetFiles(controllerFolder + "\\", "*.SPR"))
            {
                var name = Path.GetFileName(fileName);

                // Names start with the day in ddMMyyyy form, the same form exportSPRFile uses when
                // it builds file names; a name that does not parse gives DateTime.MinValue.
                var fileDate = extractDateTimeFromFileName(name);
                // lastTimeImp is the last imported measurement cut to midnight, so the file for
                // that same day is kept and re-read, and only older days are skipped. Newly
                // appended lines in today's file are therefore picked up again; importSPRFile
                // later drops records that are already imported.
                if (fileDate < lastTimeImp)
                    continue;

                fileNames.Add(fileName);
            }

            // With no files to import, LastDataImportTime is left unchanged, so this controller is
            // checked again on the next 4111 regardless of its ImportPeriod.
            if (fileNames.Count == 0)
                return;

            // Запускаем импорт spr-файла
            var queryParse = new CQuery((int)bravobex.Info.BRAVOBEXQueryCode.IMPORT_SPR_FILE);
            // The controller travels with the query so the importer can fill its UID and name and
            // advance its last imported time.
            queryParse.setParameter("Controller", controller);
            queryParse.setParameter("FileNames", fileNames);
            // True here lets the importer move LastImportedMeasureTime forward and filter lines by
            // it.
            queryParse.setParameter("IsUpdateControllerProperties", true);
            MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, queryParse);

            // Stamping the time here starts the ImportPeriod wait that importData() checks before
            // the next import of this controller.
            controller.LastDataImportTime = DateTime.Now;
        }

        /// <summary>
        /// Импорт данных из Spr-файла
        /// </summary>
        /// <param name="query"></param>
        private void importSPRFile(IQuery query)
        {
            if (query == null)
                return;
            // The default empty list makes a query without FileNames end at the count check below.
            List<string> fileNames = query.getParameter("FileNames", new List<string>());
            // The controller may be null; every later use of it is guarded by a null check.
            IObjectControllerBase controller = query.getParameter<IObjectControllerBase>("Controller");
            if (fileNames.Count == 0)
                return;

            // False by default, so only queries that ask for it change the controller's
            // LastImportedMeasureTime or pass it as the parse cutoff.
            bool isUpdateControllerProperties = query.getParameter("IsUpdateControllerProperties", false);

            bool isNotificationNeeded = false;

            List<IDataRecord> records = new List<IDataRecord>();

            // maxDateTime is the cutoff handed to parseLine. Without a controller or without the
            // update flag it stays MinValue, and every line with a parsed time passes it.
            DateTime maxDateTime = DateTime.MinValue;
            if (controller != null && isUpdateControllerProperties)
                maxDateTime = controller.LastImportedMeasureTime;

            foreach (string fileName in fileNames)
            {
                if (!File.Exists(fileName))
                    return;

                // Each file gets its own progress message before it is read.
                string msgImport = "Импорт данных из файла: " + fileName;
                MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_PROGRESS_STATUS_BAR, msgImport);

                string[] fileLines = null;
                try { fileLines = File.ReadAllLines(fileName); }
                catch (Exception) { }

                if (fileLines == null || fileLines.Length == 0)
                    return;


                Dictionary<string, CDeviceDescriptor> devices = new Dictionary<string, CDeviceDescriptor>();

                // Разбираем заголовок
                string parentId = parseFirstLine(fileLines[0], devices);

                // Если надо - устанавливаем свойства контроллера (это делается один раз)
                if (controller != null && (String.IsNullOrWhiteSpace(controller.DataObjectUid)))
                {
                    // This branch runs only while DataObjectUid is blank, so the first file parsed
                    // sets the controller's UID and name and later files leave them alone. Change
                    // notification is switched off around these assignments and switched back on
                    // afterwards.
                    controller.IsChangeNotificationEnabled = false;
                    controller.DataObjectUid = parentId;

                    if (devices.ContainsKey(parentId))
                    {
                        // The serial number is padded to five digits, so serial 42 gives the
                        // suffix _00042 after the default name.
                        string newName = controller.getDefaultName() + "_" + devices[parentId].serialNumber.ToString("00000");
                        controller.setName(newName);
                    }

                    controller.IsChangeNotificationEnabled = true;
                }

                // Index 0 is the header already parsed above, so data lines start at 1.
                for (int t = 1; t < fileLines.Length; ++t)
                {
                    //Разбираем строки и добавляем записи в список
                    parseLine(fileLines[t], devices, records, maxDateTime);
                }


                // Проверяем очередную записку устройств
                isNotificationNeeded |= checkDevices(parentId, devices);

            }

            if (controller != null)
            {
                // This filter applies even when the update flag is false. Records at or before the
                // controller's last imported time are removed, so re-reading the file for the last
                // imported day adds only newer lines.
                records.RemoveAll(record => record.MeasureTime <= controller.LastImportedMeasureTime);
            }

            // Сохраняем данные
            if (records.Count > 0)
            {
                // All parsed records from all files go out in one ADD_DATA_RECORDS query to the
                // sensors section.
                CQuery dataQuery = new CQuery((int)telrara.Info.QueryCode.ADD_DATA_RECORDS);
                dataQuery.setParameter("DataRecords", records);
                dataQuery.setParameter("SectionId", "sensors");
                MessageBus.sendQuery(dataQuery);

                // The newest measurement time among the records sent becomes the candidate for the
                // controller's new last imported time.
                DateTime dateMaxRecordsToDatabase = DateTime.MinValue;
                for (int i = 0; i < records.Count; i++)
                {
                    if (records[i].MeasureTime > dateMaxRecordsToDatabase)
                    {
                        dateMaxRecordsToDatabase = records[i].MeasureTime;
                    }
                }

                // The stored time only moves forward, and only when the query asked for controller
                // properties to be updated.
                if (controller != null && dateMaxRecordsToDatabase > controller.LastImportedMeasureTime)
                {
                    if (isUpdateControllerProperties)
                    {
                        controller.IsChangeNotificationEnabled = false;
                        controller.LastImportedMeasureTime = dateMaxRecordsToDatabase;
                        controller.IsChangeNotificationEnabled = true;
                    }
                }
            }

            // Если надо - обновляем дерево
            if (isNotificationNeeded)
                MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_ALL_VIEWS, null);
        }

        /// <summary>
        /// Проверка устройств, инициализация устройств
        /// </summary>
        /// <param name="parent_uid"></param>
        /// <param name="devices"></param>
        private bool checkDevices(string parent_uid, Dictionary<string, CDeviceDescriptor> devices)
        {
            // The result is true when any UID was not found by CHardwareHelper, even if
            // createDevice then returned null; importSPRFile uses it to decide whether to refresh
            // all views.
            bool isDeviceCreated = false;

            // The first ISoftwareHost in the model becomes the parent of the header device.
            IObject _iglaObj = _model.getFirstObject<ISoftwareHost>();
            IObject parentPrbObj = null;

            // Проверяем устройства
            foreach (var pair in devices)
            {

                string uid = pair.Key;
                CDeviceDescriptor descriptor = pair.Value;

                // Existing devices are reused and not renamed; only devices created here get a
                // name and quantity.
                IObject deviceObj = CHardwareHelper.getDeviceByUID(uid);
                if (deviceObj == null)
                {
                    deviceObj = CHardwareHelper.createDevice(descriptor.DeviceGroup, descriptor.DeviceType, descriptor.DeviceCode, uid);
                    if (deviceObj != null)
                    {
                        // The name is the device's default name plus the serial number padded to
                        // five digits, for example _00042 for serial 42.
                        string name = deviceObj.getDefaultName() + "_" + descriptor.serialNumber.ToString("00000");
                        if (descriptor.DeviceGroup == 1)        // Считаем, что это ПРБ
                        {
                            //наименование формируется по дефолту
                            ISensor _sensor = deviceObj as ISensor;
                            // parseLine builds two UIDs per group-1 line by adding _F or _T, so
                            // the suffix decides the name suffix and the QuantityName: VW for _F
                            // and T for _T.
                            if (uid.EndsWith("_F"))
                            {
                                name += "_F";
                                if (_sensor != null)
                                {
                                    _sensor.QuantityName = "VW";
                                }
                            }
                            else if (uid.EndsWith("_T"))
                            {
                                name += "_T";
                                if (_sensor != null)
                                {
                                    _sensor.QuantityName = "T";
                                }
                            }
                        }
                        // The name is set for every created device, with or without a suffix.
                        deviceObj.setName(name);
                    }
                    // The flag is set whenever the UID was missing, whether or not creation
                    // succeeded.
                    isDeviceCreated = true;
                }

                // Привязать устройства к контроллерам
                if (deviceObj != null)
                {
                    // The header device is attached to the software host; every other device is
                    // attached to parentPrbObj. parentPrbObj is set only once the header entry is
                    // reached, so devices handled before it, or all devices when the header is
                    // absent, get null as their parent.
                    if (uid == parent_uid)
                    {
                        parentPrbObj = deviceObj;
                        deviceObj.setParent(_iglaObj);

                    }
                    else
                    {
                        deviceObj.setParent(parentPrbObj);
                    }
                }
            }

            return isDeviceCreated;
        }

        /// <summary>
        /// Обработка первой строчки в Spr-Файле - заголовка
        /// </summary>
        /// <param name="line">Строчка с заголовком</param>
        /// <param name="devices">Заголовки устройств в таблицу</param>
        private string parseFirstLine(string line, Dictionary<string, CDeviceDescriptor> devices)
        {
            // A blank header yields an empty UID and adds no descriptor.
            if (String.IsNullOrWhiteSpace(line))
                return "";

            // The trims run in this order so a line such as
            // <type=SPR;version=1.0;device=1.02.03;sn=42;id=X># is reduced to
            // type=SPR;version=1.0;device=1.02.03;sn=42;id=X before it is split.
            line = line.Trim();
            line = line.Trim('#');
            line = line.Trim('<', '>');

            // The parts are key=value pairs; keys other than id, device and sn, such as type and
            // version, are ignored.
            string[] strPairs = line.Split(';');

            CDeviceDescriptor d = new CDeviceDescriptor();

            string parentDeviceUid = "";
            foreach (string pair in strPairs)
            {
                // Pairs without '=' are skipped, and any text after a second '=' is dropped.
                string[] values = pair.Split('=');
                if (values.Length >= 2)
                {
                    string paramName = values[0];
                    string paramValue = values[1];

                    if (paramName == "id")
                        parentDeviceUid = AdaptersCommonFunctions.rotateBytes(paramValue.ToUpper());

                    else if (paramName == "device")
                        parseDeviceType(paramValue, d);

                    else if (paramName == "sn")
                    {
                        // A serial number that does not parse becomes 0.
                        int sn;
                        int.TryParse(paramValue, out sn);
                        d.serialNumber = sn;
                    }
                }
            }

            // The header device is registered only when an id was found, so an empty return also
            // means nothing was added.
            if (!String.IsNullOrWhiteSpace(parentDeviceUid))
                devices.Add(parentDeviceUid, d);

            return parentDeviceUid;
        }

        /// <summary>
        /// Обработка строчек в Spr-Файле. Добавление устройств, данных в список
        /// </summary>
        /// <param name="line"></param>
        /// <param name="devices"></param>
        /// <param name="dataRecords"></param>
        /// <param name="minRecordTime"></param>
        private void parseLine(string line, Dictionary<string, CDeviceDescriptor> devices, List<IDataRecord> dataRecords, DateTime minRecordTime)
        {
            // Blank lines are skipped without adding records.
            if (String.IsNullOrWhiteSpace(line))
                return;

            string[] strValues = line.Split(';');

            // Fields used: 0 date, 1 time, 2 device id, 6 device type, 7 serial, 8 and 9 frequency
            // and temperature for group 1, and 12 value for group 2.
            if (strValues.Length < 10)
                return;

            // Date and time are joined with a space to fit the dd.MM.yyyy HH:mm:ss pattern below.
            string strDateTime = strValues[0] + " " + strValues[1];
            string deviceId = AdaptersCommonFunctions.rotateBytes(strValues[2].ToUpper());
            string deviceDef = strValues[6];
            string serialNumber = strValues[7];

            DateTime dt;
            // If the text does not match the pattern exactly, dt stays DateTime.MinValue, and the
            // check below then drops the line, because MinValue <= any cutoff.
            DateTime.TryParseExact(strDateTime, "dd.MM.yyyy HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out dt);

            // The comparison is inclusive, so a line stamped exactly at the cutoff is skipped.
            if (dt <= minRecordTime)
                return;

            // A serial number that does not parse becomes 0.
            int sn;
            int.TryParse(serialNumber, out sn);

            CDeviceDescriptor d = new CDeviceDescriptor();
            parseDeviceType(deviceDef, d);
            d.serialNumber = sn;
            d.UID = deviceId;

            // A group-1 line yields two devices and two records: frequency at index 8 under id_F
            // and temperature at index 9 under id_T.
            if (d.DeviceGroup == 1)      // Это ПРБ
            {
                {
                    double freq;
                    CCommonFunctions.TryStrToDouble(strValues[8], out freq);
                    double temp;
                    CCommonFunctions.TryStrToDouble(strValues[9], out temp);


                    // The descriptor built above is reused as the frequency device, so its UID is
                    // replaced with the _F form.
                    string idFrequency = deviceId + "_F";
                    d.UID = idFrequency;

                    // Добавляем устройство Частота
                    if (!devices.ContainsKey(idFrequency))
                        devices.Add(idFrequency, d);

                    // Функательный канал Частота
                    IDataRecord dataFrequency = new CDataRecord();
                    dataFrequency.MeasureTime = dt;
                    dataFrequency.SourceID = idFrequency;
                    dataFrequency.Value = freq;
                    dataRecords.Add(dataFrequency);

                    // Функательный канал Температура
                    string idTemperature = deviceId + "_T";

                    // The temperature device needs its own descriptor with its own UID, so group,
                    // type, code and serial are copied from the frequency one.
                    var sensorT = new CDeviceDescriptor();
                    sensorT.DeviceGroup = d.DeviceGroup;
                    sensorT.DeviceType = d.DeviceType;
                    sensorT.DeviceCode = d.DeviceCode;
                    sensorT.serialNumber = sn;
                    sensorT.UID = idTemperature;

                    // Добавляем устройство Температура
                    if (!devices.ContainsKey(idTemperature))
                        devices.Add(idTemperature, sensorT);

                    //Функательный канал Температура
                    dataFrequency = new CDataRecord();
                    // The record variable is reused here for the temperature record; it is a new
                    // object, so the frequency record already added is unaffected.
                    dataFrequency.MeasureTime = dt;
                    dataFrequency.SourceID = idTemperature;
                    dataFrequency.Value = temp;
                    dataRecords.Add(dataFrequency);
                }
            }
            else if (d.DeviceGroup == 2)     // Возможно Иглу БИ-01
            {
                // Group 2 lines need at least 13 fields because the value sits at index 12, and
                // the record uses the device id without any suffix.
                if (strValues.Length < 13)
                    return;

                string deviceValue = strValues[12];
                double value;
                CCommonFunctions.TryStrToDouble(deviceValue, out value);

                IDataRecord data = new CDataRecord();
                data.MeasureTime = dt;
                data.SourceID = deviceId;
                data.Value = value;
                dataRecords.Add(data);
            }
        }

        /// <summary>
        /// Расшифовка описания типа устройства разбор строки
        /// </summary>
        /// <param name="str"></param>
        /// <param name="descriptor"></param>
        private void parseDeviceType(string str, CDeviceDescriptor descriptor)
        {
            // Blank text, a null descriptor or fewer than three parts leave the descriptor
            // unchanged.
            if (String.IsNullOrWhiteSpace(str))
                return;

            if (descriptor == null)
                return;

            // The text is group.type.code, so 1.02.03 gives group 1, type 2, code 3; leading zeros
            // do not matter.
            string[] arr = str.Split('.');
            if (arr.Length < 3)
                return;

            int group;
            // A part that does not parse becomes 0.
            int.TryParse(arr[0], out group);
            int type;
            int.TryParse(arr[1], out type);
            int deviceCode;
            int.TryParse(arr[2], out deviceCode);

            descriptor.DeviceGroup = group;
            descriptor.DeviceType = type;
            descriptor.DeviceCode = deviceCode;
        }

        /// <summary>
        /// Извлечение даты из имени файла
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private DateTime extractDateTimeFromFileName(string fileName)
        {
            DateTime dateTime = DateTime.MinValue;
            if (String.IsNullOrWhiteSpace(fileName))
                return dateTime;

            // Names shorter than eight characters cannot hold the ddMMyyyy prefix and give
            // DateTime.MinValue.
            if (fileName.Length < 8)
                return dateTime;

            string datePart = fileName.Substring(0, 8);

            // On a failed parse TryParseExact leaves dateTime at DateTime.MinValue, which is what
            // the caller compares against.
            DateTime.TryParseExact(datePart, "ddMMyyyy", null, System.Globalization.DateTimeStyles.None, out dateTime);

            return dateTime;
        }
        #endregion


        /// <summary>
        /// Экспортировать spr данные в файлы.
        /// </summary>
        private void exportData()
        {
            // The lock is held for the whole export, including file writes, so
            // addDataToSprExporter waits instead of changing the dictionary while it is enumerated
            // and cleared.
            lock (_recordsToExport)
            {
                foreach (var pair in _recordsToExport)
                {
                    // Получаем контроллер
                    string controllerUID = pair.Key;
                    // Keys are the ControllerUID values from 4112 queries; a UID that resolves to
                    // nothing or to a non-controller gives null, and exportSPRFile then writes
                    // nothing for it.
                    var controller = CHardwareHelper.getDeviceByUID(controllerUID) as IObjectControllerBase;

                    // The queue is cleared below whether or not a file was written, so records
                    // that were not written are not kept for the next tick.
                    exportSPRFile(controller, pair.Value);
                }

                // Очищаем список записей
                _recordsToExport.Clear();
            }
        }

        /// <summary>
        /// Записать старые файлы и дополнить новые
        /// </summary>
        private void exportSPRFile(IObjectControllerBase controller, List<IDataRecord> records)
        {
            if (controller == null)
                return;

            if (records == null)
                return;

            // Получаем папку с контроллерами. 
            string controllerFolder = controller.DublicateDataFolder;

            // Если нле задана папка - выходим. 
            if (String.IsNullOrWhiteSpace(controllerFolder))
                return;

            // Если папки не существует - выходим
            if (!Directory.Exists(controllerFolder))
                return;

            // Разделяем записи на группы, собранные по дням
            Dictionary<string, List<IDataRecord>> recordsDict = new Dictionary<string, List<IDataRecord>>();
            // Each record goes to the file for its day, named ddMMyyyy.SPR; this is the same
            // prefix extractDateTimeFromFileName reads when importing.
            foreach (var record in records)
            {
                string keyDate = record.MeasureTime.ToString("ddMMyyyy") + ".SPR";

                if (!recordsDict.ContainsKey(keyDate))
                    recordsDict.Add(keyDate, new List<IDataRecord>());

                recordsDict[keyDate].Add(record);
            }

            foreach (var kvp in recordsDict)
            {
                string fileName = Path.Combine(controllerFolder, kvp.Key);

                // Existing day files only get new data lines; a header is written only when the
                // file is created.
                if (File.Exists(fileName))
                {
                    appendDataToFile(fileName, kvp.Value);
                }
                else
                {
                    createSprFile(fileName, controller, kvp.Value);
                }
            }
        }

        /// <summary>
        /// Файл не существует - создать его и записать туда данные
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="controller"></param>
        /// <param name="records"></param>
        private void createSprFile(string fileName, IObjectControllerBase controller, List<IDataRecord> records)
        {

            List<string> strList = new List<string>();
            // The header comes first so that parseFirstLine finds it at index 0 when the file is
            // imported.
            strList.Add(getFirstString(controller));

            string[] stringArr = getSprStrings(records);

            strList.AddRange(stringArr);

            // Write failures are caught and ignored, and nothing is retried.
            try { File.WriteAllLines(fileName, strList); }
            catch (Exception) { }
        }

        /// <summary>
        /// Получить первую стоку spr-файла
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        private string getFirstString(IObjectControllerBase controller)
        {
            if (controller == null)
                return "";

            StringBuilder sb = new StringBuilder();

            // The result has the form <type=SPR;version=1.0;device=G.TT.CC;sn=N;id=X>#, which
            // parseFirstLine strips and splits back into pairs.
            sb.Append("<type=SPR;version=1.0;");
            // The group number is not padded, while type and code are padded to two digits: group
            // 1, type 2, code 3 gives device=1.02.03;.
            sb.Append("device=" +
                        controller.GroupNumber.ToString() + "." +
                        controller.TypeNumber.ToString("00") + "." +
                        controller.CodeNumber.ToString("00") + ";");
            sb.Append("sn=" + controller.SerialNumber + ";");
            sb.Append("id=" + AdaptersCommonFunctions.rotateBytes(controller.DataObjectUid));

            sb.Append(">#");

            return sb.ToString();
        }

        /// <summary>
        /// Дополнить существующий файл новыми записями
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="records"></param>
        private void appendDataToFile(string fileName, IList<IDataRecord> records)
        {
            string[] lines = getSprStrings(records);
            // No file access happens when no lines could be built from the records.
            if (lines.Length == 0)
                return;

            // Добавляем строки в файл
            try { File.AppendAllLines(fileName, lines); }
            catch (Exception) { }
        }

        /// <summary>
        /// Получить строки spr-файла для списка записей для экспорта
        /// </summary>
        /// <param name="records"></param>
        /// <returns></returns>
        private string[] getSprStrings(IList<IDataRecord> records)
        {
            // Кэшируем девайсы
            Dictionary<string, object> devicesCache = new Dictionary<string, object>();

            // One output line is built per controller record and per matched pair of sensor
            // records.
            List<string> strList = new List<string>();

            // freqRec holds the first sensor record of a pair until its partner arrives; it is
            // cleared once a line is written.
            IDataRecord freqRec = null;

            foreach (IDataRecord record in records)
            {
                string uid = record.SourceID;
                if (String.IsNullOrWhiteSpace(uid))
                    continue;


                // Добавляем данные в кэш
                if (!devicesCache.ContainsKey(uid))
                {
                    // Each device is looked up once per call and cached; records whose source is
                    // not found are skipped.
                    object obj = CHardwareHelper.getDeviceByUID(uid);
                    if (obj == null)
                        continue;

                    devicesCache.Add(uid, obj);
                }

                // The cached object is cast to IActiveDevice; a non-matching object gives null,
                // and the string builders then return an empty line.
                IActiveDevice device = devicesCache[uid] as IActiveDevice;

                string str = "";

                // Если записи относятся к контроллеру
                if (device is IObjectControllerBase)
                {
                    // Every controller record becomes its own line; there is no pairing.
                    str = getControllerString(record, device);
                }

                // Если записи от датчика
                else
                {
                    // The first 16 characters are the sensor UID shared by its _F and _T records;
                    // shorter ids are skipped.
                    if (uid.Length >= 16)
                    {
                        // Обрезаем окончания _F и _T
                        string sensorUid = uid.Substring(0, 16);
                        if (freqRec == null)
                        {
                            freqRec = record;
                        }
                        else
                        {
                            // Two records pair only when they are consecutive, share the
                            // 16-character prefix and have the same MeasureTime. A pending record
                            // that differs is dropped, and the current record does not become the
                            // new pending one.
                            if (freqRec.SourceID.Substring(0, 16) != sensorUid || freqRec.MeasureTime != record.MeasureTime)
                            {
                                freqRec = null;
                            }
                            if (freqRec != null)
                            {
                                IDataRecord frRec = null;
                                IDataRecord tempRec = null;

                                // Both records are checked for each suffix, so the pair works in
                                // either order: _T then _F gives the same line as _F then _T.
                                if (freqRec.SourceID.EndsWith("_F"))
                                {
                                    frRec = freqRec;
                                }

                                if (record.SourceID.EndsWith("_F"))
                                {
                                    frRec = record;
                                }

                                if (freqRec.SourceID.EndsWith("_T"))
                                {
                                    tempRec = freqRec;
                                }

                                if (record.SourceID.EndsWith("_T"))
                                {
                                    tempRec = record;
                                }
                                // A pair with no _F record gives an empty string, which is not
                                // added below.
                                str = getSensorString(frRec, tempRec, device);
                                freqRec = null;
                            }
                        }
                    }
                }


                // Empty strings from failed lookups or unmatched records are left out of the file.
                if (!String.IsNullOrWhiteSpace(str))
                    strList.Add(str);
            }

            return strList.ToArray();
        }

        /// <summary>
        /// Получить строку датчика
        /// </summary>
        private string getSensorString(IDataRecord frequencyRecord, IDataRecord temperatureRecord, IActiveDevice device)
        {
            if (frequencyRecord == null)
                return "";

            if (device == null)
                return "";

            // The UID must hold the 16-character sensor prefix, which is written back in place of
            // the suffixed id.
            if (frequencyRecord.SourceID.Length < 16)
                return "";

            string sensorUid = frequencyRecord.SourceID.Substring(0, 16);

            StringBuilder sb = new StringBuilder();

            // Fields come out in the order parseLine reads them: date 0, time 1, id 2, three 00
            // fields 3 to 5, device type 6, serial 7, frequency 8 and temperature 9.
            sb.Append(frequencyRecord.MeasureTime.ToString("dd.MM.yyyy") + ";");          // Data
            sb.Append(frequencyRecord.MeasureTime.ToString("HH:mm:ss") + ";");            // Time
            sb.Append(AdaptersCommonFunctions.rotateBytes(sensorUid) + ";");                              // Dev2[id]
            sb.Append("00;");                    // Dev3[id]
            sb.Append("00;00;");                 // Tip,Num_function[N]
            // Here all three parts are padded to two digits, for example 01.02.03, which
            // parseDeviceType reads as 1, 2 and 3.
            sb.Append(device.GroupNumber.ToString("00") + "." + device.TypeNumber.ToString("00") + "." + device.CodeNumber.ToString("00") + ";");
            sb.Append(device.SerialNumber + ";");
            // F2 gives two decimals without group separators, and a comma decimal separator is
            // turned into a dot, so 1234.5 becomes 1234.50 in any culture.
            sb.Append(frequencyRecord.Value.ToString("F2").Replace(',', '.') + ";");

            // Without a temperature record the temperature field is left out entirely, so the
            // fields after it move down by one.
            if (temperatureRecord != null)
                sb.Append(temperatureRecord.Value.ToString("F2").Replace(',', '.') + ";");

            // Each data line ends with a 00 field and the # terminator.
            sb.Append("00;#");

            return sb.ToString();
        }

        /// <summary>
        /// Получить строку для контроллера
        /// </summary>
        private string getControllerString(IDataRecord record, IActiveDevice device)
        {
            if (record == null)
                return "";

            if (device == null)
                return "";

            StringBuilder sb = new StringBuilder();

            // The layout puts the value at index 12: date, time, id, three 00 fields, device type
            // at 6, serial at 7, four 00 fields at 8 to 11, then the value. This is the index
            // parseLine reads for group 2.
            sb.Append(record.MeasureTime.ToString("dd.MM.yyyy") + ";");          // Data
            sb.Append(record.MeasureTime.ToString("HH:mm:ss") + ";");            // Time
            // The full SourceID is written here, since controller records carry no _F or _T
            // suffix.
            sb.Append(AdaptersCommonFunctions.rotateBytes(record.SourceID) + ";");                            // Dev2[id]
            sb.Append("00;00;00;");                 // Dev3[id] Tip,Num_function[N]
            sb.Append(device.GroupNumber.ToString("00") + "." + device.TypeNumber.ToString("00") + "." + device.CodeNumber.ToString("00") + ";");
            sb.Append(device.SerialNumber + ";");
            sb.Append("00;00;00;00;");  // Pattern,Stage,AKP,Parameter
            // As in getSensorString, the value has two decimals and a dot as separator.
            sb.Append(record.Value.ToString("F2").Replace(',', '.') + ";");     // Single_Value / F_VW или T
            sb.Append("00;00;");                        // Контроллер температуры. Указывается только для ПРБ.
            sb.Append("00;#");
            return sb.ToString();
        }

        /// <summary>
        /// Добавить данные для экспорта
        /// </summary>
        /// <param name="query"></param>
        private void addDataToSprExporter(IQuery query)
        {
            // Records are queued under the ControllerUID from the query, which exportData later
            // resolves back to a controller.
            var records = query.getParameter<List<IDataRecord>>("DataRecords");
            string deviceUid = query.getParameter("ControllerUID", "");
            // Queries without a controller UID are ignored, since records cannot be exported
            // without one.
            if (String.IsNullOrWhiteSpace(deviceUid))
                return;

            // The lock is shared with exportData; records added here wait in the queue until the
            // next timer tick writes them.
            lock (_recordsToExport)
            {
                if (!_recordsToExport.ContainsKey(deviceUid))
                    _recordsToExport.Add(deviceUid, new List<IDataRecord>());

                _recordsToExport[deviceUid].AddRange(records);
            }
        }
    }
}

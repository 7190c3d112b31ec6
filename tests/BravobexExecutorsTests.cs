using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using bravobex.Adapters;
using bravobex.Objects;
using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Model;
using telrara.Objects;
using Xunit;
using static tests.TelraraQueryHost;
using IDataRecord = telrara.Data.IDataRecord;
using CDataRecord = telrara.Data.CDataRecord;
using ISensor = bravobex.Objects.ISensor;

namespace tests
{
    /// <summary>
    /// Import, export, SPR and project jobs of 010, each sent on the bus as the program sends it.
    /// </summary>
    [Collection("Bus")]
    public class BravobexExecutorsTests : IDisposable
    {
        // Controller and sensor uids as the model keeps them; SPR files carry them byte-rotated.
        private const string ControllerUid = "00A1B2C3D4E5F601";
        private const string SensorUid = "0011223344556677";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "bravobex_executors_" + Path.GetRandomFileName());

        public BravobexExecutorsTests()
        {
            var unused = TelraraQueryHost.Model;
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            ParameterBus.setParameter("ProjectFileName", string.Empty);
            TelraraQueryHost.Model.clear();
            MessageBus.sendQuery(9);
            Directory.Delete(_folder, true);
        }

        private static List<double> values(IObject source)
        {
            return records(source).Select(r => r.Value).ToList();
        }

        private string file(string name, params string[] lines)
        {
            string fileName = Path.Combine(_folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllLines(fileName, lines);
            return fileName;
        }

        /// <summary>A .bravobex line: date;time;serial;firmware;channel;quantity;value.</summary>
        private static string line(string time, int channel, string quantity, string value)
        {
            return time.Replace(' ', ';') + ";7;1.2;" + channel + ";" + quantity + ";" + value;
        }

        private static ISensor sensor(IObject parent, string name)
        {
            return parent.getChildCast<ISensor>(s => s.getName() == name);
        }

        private void import(IRegistrator registrator, params string[] fileNames)
        {
            var query = new CQuery(4097, "Registrator", registrator);
            query.setParameter("FileNames", fileNames.ToList());
            MessageBus.sendQuery(query);
        }

        /// <summary>
        /// An SPR file of the controller (header, device 2.01.01, serial 42): a vibrating wire sensor
        /// line (frequency, temperature) and a controller line (one value) for each time.
        /// </summary>
        private string sprFile(string name, params string[] times)
        {
            var lines = new List<string> { "<type=SPR;version=1.0;device=2.01.01;sn=42;id=01F6E5D4C3B2A100>#" };
            foreach (string t in times)
            {
                lines.Add(t.Replace(' ', ';') + ";7766554433221100;00;00;00;01.01.01;7;1500.25;21.5;00;#");
                lines.Add(t.Replace(' ', ';') + ";01F6E5D4C3B2A100;00;00;00;02.01.01;42;00;00;00;00;12.5;00;00;00;#");
            }
            return file(name, lines.ToArray());
        }

        private void importSpr(IObjectControllerBase controller, bool isUpdateControllerProperties, params string[] fileNames)
        {
            var query = new CQuery(4110, "Controller", controller);
            query.setParameter("FileNames", fileNames.ToList());
            query.setParameter("IsUpdateControllerProperties", isUpdateControllerProperties);
            MessageBus.sendQuery(query);
        }

        private static IObjectControllerBase controllerUnderHost()
        {
            var host = create<ISoftwareHost>("bravobexZigBeeHost", null, "Host");
            return create<IObjectControllerBase>("bravobexIglaDatalogger", host as IObject, null);
        }

        private static IObject device(string uid)
        {
            return CHardwareHelper.getDeviceByUID(uid);
        }

        // --- .bravobex files (4097) and export (4099) ---

        [Fact]
        public void ImportFindsOrCreatesSensorsByChannelAndQuantityAndStoresRecords()
        {
            var logger = create<IRegistrator>("bravobexRegistrator", null, "Logger1");
            string first = file("14050321.bravobex",
                line("05.03.2021 14:00:00", 1, "T", "20.5"),
                line("05.03.2021 14:00:00", 2, "VW", "1500"),
                "05.03.2021;14:30:00;7;1.2;A;T;1",
                line("05.03.2021 14:30:00", 1, "T", "21"),
                line("05.03.2021 14:45:00", 1, "T", "n/a"));
            string second = file("15050321.bravobex",
                line("05.03.2021 15:00:00", 1, "T", "21,5"),
                line("05.03.2021 15:00:00", 2, "VW", "1510"));

            // Under a culture whose group separator is the dot, "21,5" is still 21.5.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try { import(logger, first, second); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }

            Assert.Equal(new[] { "01_T", "02_VW" }, logger.getChildsCast<ISensor>().Select(s => s.getName()).OrderBy(n => n));
            ISensor t = sensor(logger, "01_T");
            Assert.Equal(1, t.ChannelNumber);
            Assert.Equal("T", t.QuantityName);
            Assert.Equal(new[] { 20.5, 21, 21.5 }, values(t));
            Assert.Equal(new[] { 1500.0, 1510 }, values(sensor(logger, "02_VW")));
            Assert.Equal("007", logger.SerialNumber);
            Assert.Equal("1.2", logger.FirmwareVersion);
            Assert.Equal(time("05.03.2021 15:00:00"), logger.LastMeasureTime);
        }

        [Fact]
        public void ImportDropsRecordsNotAfterLastMeasureTimeAndKeepsOnlyGivenSensors()
        {
            var logger = create<IRegistrator>("bravobexRegistrator", null, "Logger2");
            logger.LastMeasureTime = time("05.03.2021 14:30:00");
            var query = new CQuery(4097, "Registrator", logger);
            query.setParameter("FileName", file("14050321.bravobex",
                line("05.03.2021 14:00:00", 1, "T", "1"),
                line("05.03.2021 14:30:00", 1, "T", "2"),
                line("05.03.2021 15:00:00", 1, "T", "3"),
                line("05.03.2021 15:00:00", 2, "VW", "4")));
            query.setParameter("IsCheckMeasureTime", true);
            MessageBus.sendQuery(query);

            ISensor t = sensor(logger, "01_T");
            Assert.Equal(new[] { 3.0 }, values(t));
            Assert.Equal(time("05.03.2021 15:00:00"), logger.LastMeasureTime);

            // Import for one sensor: the other channel's record of the same file is left out.
            query = new CQuery(4097, "Registrator", logger);
            query.setParameter("FileNames", new List<string> { file("16050321.bravobex",
                line("05.03.2021 16:00:00", 1, "T", "5"),
                line("05.03.2021 16:00:00", 2, "VW", "6")) });
            query.setParameter("DataSourceID", new List<string> { t.getDataSourceID() });
            MessageBus.sendQuery(query);

            Assert.Equal(new[] { 3.0, 5 }, values(t));
            Assert.Equal(new[] { 4.0 }, values(sensor(logger, "02_VW")));
        }

        [Fact]
        public void ExportWritesRegistratorOrSensorRecordsToBravobexFile()
        {
            var logger = create<IRegistrator>("bravobexRegistrator", null, "Logger3");
            import(logger, file("14050321.bravobex",
                line("05.03.2021 14:00:00", 1, "T", "20.5"),
                line("05.03.2021 14:00:00", 12, "VW", "1500"),
                line("05.03.2021 15:00:00", 1, "T", "21")));
            string all = Path.Combine(_folder, "all.bravobex");
            string one = Path.Combine(_folder, "one.bravobex");

            var query = new CQuery(4099, "CurrentObject", logger);
            query.setParameter("FileName", all);
            MessageBus.sendQuery(query);
            query = new CQuery(4099, "CurrentObject", sensor(logger, "12_VW"));
            query.setParameter("FileName", one);
            MessageBus.sendQuery(query);

            Encoding cp1251 = Encoding.GetEncoding(1251);
            string[] lines = File.ReadAllLines(all, cp1251);
            Assert.Equal("Дата;Время;ID регистратора;Версия ПО;Канал;Режим;Результат;", lines[0]);
            Assert.Equal(new[] {
                "05.03.2021;14:00:00;007;1.2;01;T;" + 20.5.ToString() + ";",
                "05.03.2021;14:00:00;007;1.2;12;VW;1500;",
                "05.03.2021;15:00:00;007;1.2;01;T;21;" }, lines.Skip(1).OrderBy(l => l));
            Assert.Equal(new[] { "05.03.2021;14:00:00;007;1.2;12;VW;1500;" }, File.ReadAllLines(one, cp1251).Skip(1));
        }

        // --- SPR files (4110, 4111, 4112) ---

        [Fact]
        public void SprImportCreatesDevicesUnderControllerAndStoresRecords()
        {
            IObjectControllerBase controller = controllerUnderHost();
            string fileName = sprFile("05032021.SPR", "05.03.2021 14:00:00", "05.03.2021 15:00:00");
            File.AppendAllLines(fileName, new[] { "05.03.2021;16:00:00;7766554433221100;00;00;00;01.01.01;7;1501" });

            importSpr(controller, true, fileName);

            Assert.Equal(ControllerUid, controller.DataObjectUid);
            Assert.EndsWith("_00042", controller.getName());
            IObject frequency = device(SensorUid + "_F");
            IObject temperature = device(SensorUid + "_T");
            Assert.Same(controller, frequency.getParent());
            Assert.Same(controller, temperature.getParent());
            Assert.EndsWith("_00007_F", frequency.getName());
            Assert.Equal("VW", (frequency as ISensor).QuantityName);
            Assert.Equal("T", (temperature as ISensor).QuantityName);
            Assert.Equal(new[] { 1500.25, 1500.25 }, values(frequency));
            Assert.Equal(new[] { 21.5, 21.5 }, values(temperature));
            Assert.Equal(new[] { 12.5, 12.5 }, values(controller as IObject));
            Assert.Equal(time("05.03.2021 15:00:00"), controller.LastImportedMeasureTime);
        }

        [Fact]
        public void SprScanImportsNewFilesOfControllerDataFolder()
        {
            IObjectControllerBase controller = controllerUnderHost();
            controller.DataFolderName = Path.Combine(_folder, "data");
            controller.LastImportedMeasureTime = time("05.03.2021 14:30:00");
            sprFile(Path.Combine("data", "04032021.SPR"), "04.03.2021 14:00:00");
            sprFile(Path.Combine("data", "05032021.SPR"), "05.03.2021 14:00:00", "05.03.2021 15:00:00");

            MessageBus.sendQuery(4111);

            Assert.Equal(new[] { 1500.25 }, values(device(SensorUid + "_F")));
            Assert.Equal(new[] { time("05.03.2021 15:00:00") }, records(controller as IObject).Select(r => r.MeasureTime));
            Assert.Equal(time("05.03.2021 15:00:00"), controller.LastImportedMeasureTime);
            Assert.True(DateTime.Now - controller.LastDataImportTime < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void SprExporterWritesQueuedRecordsToDailyFileOfController()
        {
            IObjectControllerBase controller = controllerUnderHost();
            importSpr(controller, true, sprFile("05032021.SPR", "05.03.2021 14:00:00"));
            controller.DublicateDataFolder = Path.Combine(_folder, "export");
            Directory.CreateDirectory(controller.DublicateDataFolder);
            var sensor = device(SensorUid + "_F") as IActiveDevice;
            DateTime t = time("06.03.2021 10:00:00");

            var query = new CQuery(4112, "ControllerUID", ControllerUid);
            query.setParameter("DataRecords", new List<IDataRecord> {
                new CDataRecord { SourceID = SensorUid + "_F", MeasureTime = t, Value = 1600.5 },
                new CDataRecord { SourceID = SensorUid + "_T", MeasureTime = t, Value = 22.25 },
                new CDataRecord { SourceID = ControllerUid, MeasureTime = t, Value = 12.75 } });
            MessageBus.sendQuery(query);

            string exported = Path.Combine(controller.DublicateDataFolder, "06032021.SPR");
            Assert.True(waitFor(() => File.Exists(exported), 15));
            Thread.Sleep(200);
            Assert.Equal(new[] {
                "<type=SPR;version=1.0;device=" + controller.GroupNumber + "." + controller.TypeNumber.ToString("00") + "."
                    + controller.CodeNumber.ToString("00") + ";sn=" + controller.SerialNumber + ";id=01F6E5D4C3B2A100>#",
                "06.03.2021;10:00:00;7766554433221100;00;00;00;01.01.01;" + sensor.SerialNumber + ";1600.50;22.25;00;#",
                "06.03.2021;10:00:00;01F6E5D4C3B2A100;00;00;00;" + controller.GroupNumber.ToString("00") + "."
                    + controller.TypeNumber.ToString("00") + "." + controller.CodeNumber.ToString("00") + ";"
                    + controller.SerialNumber + ";00;00;00;00;12.75;00;00;00;#" }, File.ReadAllLines(exported));
        }

        // --- Project save / save as / open (4100-4102) ---

        /// <summary>
        /// The project executor's save, save-as and open name MessageBox and the file dialogs in
        /// every method, so under Mono they cannot run; this takes the same steps as its
        /// saveProjectAction and openProjectAction, through the same storage and queries.
        /// </summary>
        [Fact]
        public void SavedProjectOpensWithObjectsAndDataAsTheProjectExecutorDoes()
        {
            var logger = create<IRegistrator>("bravobexRegistrator", null, "Logger4");
            import(logger, file("14050321.bravobex",
                line("05.03.2021 14:00:00", 1, "T", "20.5"),
                line("05.03.2021 14:00:00", 2, "VW", "1500")));
            logger.DataFolderName = "/data/logger4";
            string first = Path.Combine(_folder, "first.prj");
            string second = Path.Combine(_folder, "second.prj");

            save(first);
            // A file that cannot be created is reported, and the storage's earlier file keeps its tables.
            var storage = new CSQLiteDataStorage { DBFileName = first };
            Assert.ThrowsAny<Exception>(() => storage.createProjectDB(Path.Combine(_folder, "missing", "third.prj")));
            // Under a culture with a decimal comma, the data moved to the new file stay numbers.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try { save(second); open(second); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }

            IRegistrator opened = TelraraQueryHost.Model.getObjectsCast<IRegistrator>().Single();
            Assert.NotSame(logger, opened);
            Assert.Equal("Logger4", opened.getName());
            Assert.Equal("007", opened.SerialNumber);
            Assert.Equal("/data/logger4", opened.DataFolderName);
            Assert.Equal(time("05.03.2021 14:00:00"), opened.LastMeasureTime);
            Assert.Equal(2, sensor(opened, "02_VW").ChannelNumber);
            Assert.Equal(new[] { 20.5 }, values(sensor(opened, "01_T")));
            Assert.Equal(new[] { 1500.0 }, values(sensor(opened, "02_VW")));
        }

        private void save(string fileName)
        {
            var storage = new CSQLiteDataStorage();
            storage.createProjectDB(fileName);
            storage.DBFileName = fileName;
            storage.saveObjects(TelraraQueryHost.Model.getAllObjects());
            string currentDBFileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);
            if (!string.IsNullOrWhiteSpace(currentDBFileName) && currentDBFileName != fileName)
                storage.moveData(currentDBFileName);
            ParameterBus.setParameter("ProjectFileName", fileName);
            MessageBus.sendQuery(new CQuery(31));
        }

        private void open(string fileName)
        {
            MessageBus.sendQuery(3);
            MessageBus.sendQuery(9);
            var storage = new CSQLiteDataStorage();
            storage.DBFileName = fileName;
            storage.loadObjects();
            MessageBus.sendQuery(16);
            ParameterBus.setParameter("ProjectFileName", fileName);
            MessageBus.sendQuery(20);
        }
    }
}

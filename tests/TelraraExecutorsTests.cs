using System;
using System.Threading;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Model;
using telrara.Objects;
using Xunit;

namespace tests
{
    /// <summary>
    /// Object class found by CObjectFactory in the tests' folder; new projects hold a chain of two.
    /// </summary>
    public class TelraraExecutorsTestObject : CObject
    {
        public override string getDefaultName() { return "Part"; }
        public override bool isCreatable() { return true; }
        public override IObject castToParent(IObject obj) { return obj; }
        public override bool isDefaultSelectedObject() { return getParent() != null; }
    }

    /// <summary>
    /// One query controller for the test assembly, started as the program starts it: executors and
    /// object classes are taken from the folder holding the tests and the DLLs they reference, and
    /// the collector's disk store is the SQLite project file. When a controller already answers the
    /// model queries, its model is used.
    /// </summary>
    public static class TelraraQueryHost
    {
        public static readonly string ProjectFile = Path.Combine(Path.GetTempPath(), "telrara-project-" + Guid.NewGuid().ToString() + ".db3");

        private static readonly Lazy<IModel> _model = new Lazy<IModel>(() =>
        {
            new CSQLiteDataStorage().createProjectDB(ProjectFile);
            var probe = new CQuery(11);
            MessageBus.sendQuery(probe);
            if (probe.Model != null)
                return probe.Model;

            // The output folder, not the test assembly's shadow copy, which holds no other DLL.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            CQueryController.addModuleFolder(folder);
            CObjectFactory.addModuleFolder(folder);
            CDataCollector.DiskDataStorageType = typeof(CSQLiteDataStorage);
            // Flushes come from query 31 only, not from the 10 s timer.
            ConfigBus.setParameter("SaveDataToProjectInterval", 3600);
            // SPR exports are written every second.
            ConfigBus.setParameter("ExportIglaDataInterval", 1);
            IModel model = new CModel();
            ParameterBus.setParameter("Model", model);
            new CQueryController().initialize();
            return model;
        });

        public static IModel Model { get { return _model.Value; } }

        public static void start()
        {
            _model.Value.clear();
            ParameterBus.setParameter("ProjectFileName", ProjectFile);
        }

        /// <summary>An object made by class name (query 1) under a parent, with a name.</summary>
        public static T create<T>(string className, IObject parent, string name) where T : class
        {
            var query = new CQuery(1, "ClassName", className);
            MessageBus.sendQuery(query);
            IObject obj = query.getParameter<IObject>("Object", null);
            obj.setParent(parent);
            if (name != null)
                obj.setName(name);
            return obj as T;
        }

        /// <summary>A source's records in the "sensors" section (query 8), oldest first.</summary>
        public static List<IDataRecord> records(IObject source)
        {
            var query = new CQuery(8, "Filter", new CFindFilter("sensors", source.getDataSourceID()));
            MessageBus.sendQuery(query);
            return query.getParameter<List<IDataRecord>>("DataRecords", null).OrderBy(r => r.MeasureTime).ToList();
        }

        public static DateTime time(string text)
        {
            return DateTime.ParseExact(text, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static bool waitFor(Func<bool> condition, int seconds)
        {
            for (int i = 0; i < seconds * 10 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }
    }

    [Collection("Bus")]
    public class TelraraExecutorsTests : IDisposable
    {
        private static readonly DateTime _start = new DateTime(2021, 3, 4, 5, 6, 0);

        public TelraraExecutorsTests()
        {
            TelraraQueryHost.start();
        }

        public void Dispose()
        {
            TelraraQueryHost.Model.clear();
            ParameterBus.setParameter("ProjectFileName", string.Empty);
        }

        private static IQuery send(IQuery query)
        {
            MessageBus.sendQuery(query);
            return query;
        }

        private static IObject create(string className)
        {
            return send(new CQuery(1, "ClassName", className)).getParameter<IObject>("Object");
        }

        private static IDataRecord record(string sourceId, int second, double value)
        {
            return new CDataRecord { SourceID = sourceId, ParameterName = "p", Value = value,
                RelativeTime = second, MeasureTime = _start.AddSeconds(second) };
        }

        private static List<double> values(IFindFilter filter)
        {
            return send(new CQuery(8, "Filter", filter)).getParameter<List<IDataRecord>>("DataRecords")
                .OrderBy(r => r.MeasureTime).Select(r => r.Value).ToList();
        }

        private static void add(string sectionId, params IDataRecord[] records)
        {
            var query = new CQuery(7, "DataRecords", records.ToList());
            query.setParameter("SectionId", sectionId);
            send(query);
        }

        // --- Objects ---

        [Fact]
        public void CreateObjectQueryMakesObjectByClassNameFromModuleFolder()
        {
            IObject obj = create("TelraraExecutorsTestObject");

            Assert.IsType<TelraraExecutorsTestObject>(obj);
            Assert.Equal("Part", obj.getName());
            Assert.Equal(new[] { obj }, TelraraQueryHost.Model.getAllObjects());
        }

        [Fact]
        public void CreateObjectQueryWithUnknownClassNameAnswersNoObject()
        {
            var query = send(new CQuery(1, "ClassName", "NoSuchClass"));

            Assert.True(query.isParameterExists("Object"));
            Assert.Null(query.getParameter<IObject>("Object"));
            Assert.Empty(TelraraQueryHost.Model.getAllObjects());
        }

        [Fact]
        public void NewProjectClearsModelCreatesDefaultObjectsAndGoesOnToSetCursor()
        {
            IObject old = create("TelraraExecutorsTestObject");
            if (!CModel.getDefaultObjectClassNames().Contains("TelraraExecutorsTestObject"))
            {
                CModel.addDefaultObjectClassName("TelraraExecutorsTestObject");
                CModel.addDefaultObjectClassName("TelraraExecutorsTestObject");
            }

            var told = new List<object>();
            object handle = MessageBus.subscribeToMessage((int)telrara.Info.MessageCode.NEW_PROJECT, told.Add);

            // The last step sets the cursor through the main window's dispatcher (as query 25 does):
            // WPF, which does not load under Mono.
            var wpf = Assert.Throws<FileNotFoundException>(() => MessageBus.sendQuery(2));
            MessageBus.unsubscribeFromMessage((int)telrara.Info.MessageCode.NEW_PROJECT, handle);
            Assert.Contains("PresentationFramework", wpf.Message);
            Assert.Equal(new object[] { TelraraQueryHost.Model }, told);

            List<IObject> objects = TelraraQueryHost.Model.getAllObjects();
            Assert.DoesNotContain(old, objects);
            Assert.Equal(2, objects.Count);
            Assert.Same(objects[0], objects[1].getParent());
        }

        [Fact]
        public void OpenProjectCodeWithoutOwnExecutorReachesRedirectedExecutor()
        {
            // 15 has no executor of its own: bravobexProjectRoutinsExecutor redirects it to 4102, whose
            // method names the file dialog and message box (WPF, which does not load under Mono).
            var query = new CQuery(15, "FileName", TelraraQueryHost.ProjectFile);

            Assert.Throws<FileNotFoundException>(() => MessageBus.sendQuery(query));
            Assert.Equal(4102, query.OperationCode);
        }

        // --- Data ---

        [Fact]
        public void RecordsAreAddedReadFlushedIntoSqliteProjectFileAndRemoved()
        {
            var filter = new CFindFilter("sensors", "flush");
            add("sensors", record("flush", 0, 1.5), record("flush", 1, 2.5));
            var single = new CQuery(6, "DataRecord", record("flush", 2, 3.5));
            single.setParameter("SectionId", "sensors");
            send(single);
            Assert.Equal(new[] { 1.5, 2.5, 3.5 }, values(filter));

            // A flush into a file without the data table stores nothing and keeps the records.
            string noTables = Path.Combine(Path.GetTempPath(), "telrara-empty-" + Guid.NewGuid().ToString() + ".db3");
            System.Data.SQLite.SQLiteConnection.CreateFile(noTables);
            ParameterBus.setParameter("ProjectFileName", noTables);
            send(new CQuery(31));
            ParameterBus.setParameter("ProjectFileName", TelraraQueryHost.ProjectFile);
            File.Delete(noTables);
            Assert.Equal(new[] { 1.5, 2.5, 3.5 }, values(filter));

            send(new CQuery(31));

            var inFile = new List<IDataRecord>();
            new CSQLiteDataStorage().getData(inFile, filter);
            Assert.Equal(new[] { 1.5, 2.5, 3.5 }, inFile.Select(r => r.Value));
            Assert.Equal(_start.AddSeconds(1), inFile[1].MeasureTime);
            Assert.Equal(new[] { 1.5, 2.5, 3.5 }, values(filter));

            var outOfRange = new CFindFilter("sensors", "flush") { MinCorrectValue = 0, MaxCorrectValue = 2 };
            send(new CQuery(26, "Filter", outOfRange));
            Assert.Equal(new[] { 1.5 }, values(filter));
        }

        [Fact]
        public void LastRecordsQueryGivesEachSourceItsLatestRecordFromFileOrMemory()
        {
            add("sensors", record("last a", 0, 1), record("last a", 1, 2), record("last b", 0, 3));
            send(new CQuery(31));
            add("sensors", record("last a", 2, 4), record("last a", 3, 5), record("last a", 9, 6), record("last c", 1, 7));

            var filter = new CFindFilter("sensors", "last a") { EndDate = _start.AddSeconds(3) };
            filter.SourceID.AddRange(new[] { "last b", "last c", "last none" });
            var last = send(new CQuery(32, "Filter", filter)).getParameter<List<IDataRecord>>("DataRecords");

            Assert.Equal(new[] { "last a 5", "last b 3", "last c 7" }, last.Select(r => r.SourceID + " " + r.Value).OrderBy(s => s));
        }

        [Fact]
        public void RecordsAreCopiedToAnotherSourceAndPeaksRemovedInMemoryAndFile()
        {
            add("sensors", record("peaks", 0, 10), record("peaks", 1, 50), record("peaks", 2, 11), record("peaks b", 0, 100), record("peaks b", 2, 101));
            send(new CQuery(31));
            add("sensors", record("peaks", 3, 12), record("peaks", 4, 90), record("peaks", 5, 13), record("peaks b", 4, 102));

            // Each source is compared with itself: the other source's level is no peak.
            var peaks = new CFindFilter("sensors", "peaks") { MaxPeakHeight = 20, MaxPeakWidth = 5 };
            peaks.SourceID.Add("peaks b");
            send(new CQuery(27, "Filter", peaks));
            Assert.Equal(new[] { 10.0, 11, 12, 13 }, values(new CFindFilter("sensors", "peaks")));
            Assert.Equal(new[] { 100.0, 101, 102 }, values(new CFindFilter("sensors", "peaks b")));

            var copy = new CFindFilter("sensors", "peaks") { DestinationID = "peaks copy", StartDate = _start.AddSeconds(2) };
            send(new CQuery(33, "Filter", copy));
            Assert.Equal(new[] { 11.0, 12, 13 }, values(new CFindFilter("sensors", "peaks copy")));
        }

        [Fact]
        public void RelativeTimeOfValueAboveAndBelowThreshold()
        {
            add("levels", record("level", 0, 1), record("level", 10, 6), record("level", 20, 2), record("level", 30, 7));
            var greater = new CQuery(17, "SectionId", "levels");
            greater.setParameter("SourceId", "level");
            greater.setParameter("Value", 5.0);
            var lower = new CQuery(18, "SectionId", "levels");
            lower.setParameter("SourceId", "level");
            lower.setParameter("Value", 1.5);

            send(greater);
            send(lower);

            Assert.Equal(10.0, greater.getParameter<double>("RelativeTime"));
            Assert.Equal(30.0, greater.getParameter<double>("MaxCalculationTime"));
            Assert.Equal(0.0, lower.getParameter<double>("RelativeTime"));
        }

        // --- Updates ---

        [Fact]
        public void UpdateCheckReadsVersionFileServedAtUrl()
        {
            ParameterBus.setParameter("ProgramShortName", "TestViewer");
            ParameterBus.setParameter("ProgramVersion", 2);
            ParameterBus.setParameter("ProgramSubversion", 5);
            ParameterBus.setParameter("ProgramBuild", 10);
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            var server = new HttpListener();
            server.Prefixes.Add(prefix);
            server.Start();
            var requested = new List<string>();
            server.BeginGetContext(result =>
            {
                HttpListenerContext context = server.EndGetContext(result);
                requested.Add(context.Request.Url.AbsolutePath);
                byte[] body = Encoding.UTF8.GetBytes("Other;9;9;9\r\nTestViewer;2;5;10\r\n");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }, null);
            try
            {
                var query = new CQuery(30, "url", prefix + "versions.txt");
                query.setParameter("UpdatesUrl", prefix + "setup.exe");

                send(query);

                Assert.Equal(new[] { "/versions.txt" }, requested);
            }
            finally
            {
                server.Close();
            }
        }
    }
}

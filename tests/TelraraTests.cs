using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Model;
using telrara.Objects;
using telrara.Project;
using Xunit;

// The framework's buses are static and unlocked, so tests must not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// Executor found by CQueryController in the test assembly's folder: claims 9001 and 9002,
    /// redirects 9001 to 9002 and writes the code and model it ran with into the query.
    /// </summary>
    public class TelraraTestRedirectExecutor : CExecutor
    {
        public override bool isCreatable() { return true; }

        public override void initialize()
        {
            base.initialize();
            addOperationCode(9001);
            addOperationCode(9002);
        }

        public override void updateRedirectionQueryTable(Dictionary<int, int> redirectionQueryTable)
        {
            redirectionQueryTable[9001] = 9002;
        }

        public override void execute(IQuery query)
        {
            query.setParameter("ExecutedCode", query.OperationCode);
            query.setParameter("ExecutedModel", query.Model);
        }
    }

    /// <summary>
    /// Model object with a number, a date and a link bound to fields.
    /// </summary>
    public class TelraraTestObject : CObject
    {
        private double _level = 0;
        private DateTime _checkTime;
        private IObject _target;

        public override string getDefaultName() { return "TestObject"; }
        public override bool isCreatable() { return true; }

        public override void initialize()
        {
            base.initialize();
            _isNameIndexEnabled = true;
            _isUseNumericID = true;
            addProperty(new CDoubleProperty("Level", this, "_level"));
            addProperty(new CDateTimeProperty("CheckTime", this, "_checkTime"));
            addProperty(new CLinkProperty("Target", this, "_target"));
        }

        public double Level { get { return _level; } }
        public IObject Target { get { return _target; } }
    }

    public class TelraraTests
    {
        private static TelraraTestObject createObject(CModel model)
        {
            var obj = new TelraraTestObject();
            obj.initialize();
            model.addObject(obj, true);
            return obj;
        }

        private static IDataRecord record(string sourceId, int second, double value)
        {
            return new CDataRecord { SourceID = sourceId, Tag = "t", ParameterName = "p", Value = value,
                RelativeTime = second, MeasureTime = new DateTime(2020, 1, 2, 3, 4, 0).AddSeconds(second) };
        }

        private static CFindFilter filter(string sectionId, params string[] sourceIds)
        {
            return new CFindFilter { SectionID = sectionId, SourceID = sourceIds.ToList() };
        }

        // --- Query routing (CQueryController + MessageBus) ---

        [Fact]
        public void QuerySentOnBusIsRedirectedToTargetCodeAndGetsModel()
        {
            var model = TelraraQueryHost.Model;
            var query = new CQuery(9001, "Value", 1);

            MessageBus.sendQuery(query);

            Assert.Equal(9002, query.getParameter<int>("ExecutedCode", 0));
            Assert.Equal(9002, query.OperationCode);
            Assert.Same(model, query.getParameter<IModel>("ExecutedModel", null));
        }

        [Fact]
        public void QueryWithoutExecutorIsNotExecuted()
        {
            var model = TelraraQueryHost.Model;
            var query = new CQuery(9100);

            MessageBus.sendQuery(query);

            Assert.False(query.isParameterExists("ExecutedCode"));
            Assert.Equal(9100, query.OperationCode);
        }

        // --- Message bus ---

        [Fact]
        public void MessageBusDeliversUntilUnsubscribed()
        {
            var received = new List<object>();
            object handle = MessageBus.subscribeToMessage(9200, args => received.Add(args));

            MessageBus.sendMessage(9200, "first");
            MessageBus.unsubscribeFromMessage(9200, handle);
            MessageBus.sendMessage(9200, "second");
            MessageBus.sendMessage(9201, "nobody listens");

            Assert.Equal(new object[] { "first" }, received);
        }

        // --- Model ---

        [Fact]
        public void ModelNamesObjectsUniquelyAndNumbersThemPerType()
        {
            var model = new CModel();
            var first = createObject(model);
            var second = createObject(model);

            Assert.Equal("TestObject_01", first.getName());
            Assert.Equal("TestObject_02", second.getName());
            Assert.Equal(1, first.NumericID);
            Assert.Equal(2, second.NumericID);
            Assert.Same(second, model.getObjectById(second.getId()));
            Assert.Same(first, model.getObjectByName("TestObject_01"));
            Assert.Same(model, first.Model);
        }

        [Fact]
        public void RemovingObjectRemovesChildrenAndClearsLinksToThem()
        {
            var model = new CModel();
            var early = createObject(model);
            var owner = createObject(model);
            var parent = createObject(model);
            var child = createObject(model);
            var watcher = createObject(model);
            child.setParent(parent);
            watcher.setPropertyValue("Target", child);
            // The owner goes with the child it links to; the earlier object's link to it is cleared.
            ((CLinkProperty)owner.getProperty("Target")).isRemoveOwnerWithLinkedObject = true;
            owner.setPropertyValue("Target", child);
            early.setPropertyValue("Target", owner);

            model.removeObject(parent);

            Assert.Equal(new IObject[] { early, watcher }, model.getAllObjects());
            Assert.Null(child.getParent());
            Assert.Null(watcher.Target);
            Assert.Null(early.Target);
        }

        [Fact]
        public void RestorePointersRelinksParentAndLinkFromIds()
        {
            var model = new CModel();
            var parent = createObject(model);
            var child = new TelraraTestObject();
            child.initialize();
            child.setParentId(parent.getId());
            // Parsed while the child has no model: only the id is kept.
            child.getProperty("Target").parse(parent.getId());
            Assert.Null(child.Target);
            model.addObject(child, true);

            model.restorePointers();

            Assert.Same(parent, child.getParent());
            Assert.Same(parent, child.Target);
        }

        // --- Object properties ---

        [Fact]
        public void PropertyChangeWritesFieldAndSendsPropertyChangedMessage()
        {
            var obj = createObject(new CModel());
            var changed = new List<object>();
            object handle = MessageBus.subscribeToMessage((int)telrara.Info.MessageCode.OBJECT_PROPERTY_CHANGED, args => changed.Add(args));

            obj.getProperty("Level").parse("12.5 mm");
            obj.getProperty("Level").parse("12,5");
            MessageBus.unsubscribeFromMessage((int)telrara.Info.MessageCode.OBJECT_PROPERTY_CHANGED, handle);

            Assert.Equal(12.5, obj.Level);
            Assert.Equal(new object[] { obj.getProperty("Level") }, changed);
        }

        [Fact]
        public void DoublePropertyFormatsWithFormatUnitAndNaN()
        {
            var property = new CDoubleProperty { Format = "{0:0.0}", MeasureUnit = "Hz" };
            property.setValue(2.0);
            Assert.Equal(string.Format("{0:0.0} Hz", 2.0), property.ToFormattedString());

            property.setValue(double.NaN);
            Assert.Equal("---", property.ToFormattedString());
        }

        [Fact]
        public void DateTimeAndEnumPropertiesKeepValueOnUnmatchedText()
        {
            var obj = createObject(new CModel());
            IProperty property = obj.getProperty("CheckTime");

            property.parse("05/06/2021 07:08:09");
            property.parse("2021-06-05");

            Assert.Equal(new DateTime(2021, 6, 5, 7, 8, 9), obj.getPropertyValue<DateTime>("CheckTime"));
            Assert.Equal("05/06/2021 07:08:09", property.ToString());

            var day = new CEnumProperty<DayOfWeek>();
            day.parse("Friday");
            day.parse("friday");
            Assert.Equal(DayOfWeek.Friday, day.getValue());
        }

        [Fact]
        public void KeyValuePropertiesRoundTripThroughText()
        {
            var comboBox = new CComboBoxProperty();
            comboBox.parse("&quot;Key=Steel&quot;&quot;Value=2,5&quot;");
            Assert.Equal(new KeyValuePair<string, object>("Steel", 2.5), comboBox.getValue());
            comboBox.parse("&quot;Key=Wood&quot;&quot;Value=soft&quot;");
            Assert.Equal("&quot;Key=Wood&quot;", comboBox.ToString());

            var multi = new CComboBoxMultiProperty();
            multi.parse("&quot;A&quot;&quot;B&quot;");
            Assert.Equal(new[] { "A", "B" }, multi.getValue().Keys);
            Assert.Equal("&quot;A&quot;&quot;B&quot;", multi.ToString());

            var resources = new CResourceListProperty();
            resources.parse("&quot;Key=k1&quot;&quot;Value=a.png&quot;&quot;Key=k2&quot;&quot;Value=b.png&quot;");
            Assert.Equal(new[] { "k1", "k2" }, resources.getResourceKeys());
        }

        // --- Data serializers ---

        [Fact]
        public void XmlDataSerializerRoundTripsSections()
        {
            var data = new Dictionary<string, List<IDataRecord>>
            {
                { "sensors", new List<IDataRecord> { record("A", 0, 1.5), record("B", 1, -2) } },
                { "other", new List<IDataRecord> { record("C", 2, 3) } },
            };
            var stream = new MemoryStream();
            new XMLDataSerializer().serialize(data, stream);
            stream.Position = 0;

            var read = new Dictionary<string, List<IDataRecord>>();
            new XMLDataSerializer().deserialize(read, stream);

            Assert.Equal(new[] { "sensors", "other" }, read.Keys);
            IDataRecord b = read["sensors"][1];
            Assert.Equal(new object[] { "B", "t", "p", -2.0, 1.0, record("B", 1, 0).MeasureTime },
                new object[] { b.SourceID, b.Tag, b.ParameterName, b.Value, b.RelativeTime, b.MeasureTime });
        }

        [Fact]
        public void XmlDataSerializerAppendSkipsDuplicatesAndFindFilters()
        {
            var data = new Dictionary<string, List<IDataRecord>> { { "sensors", new List<IDataRecord> { record("A", 0, 1) } } };
            var input = new MemoryStream();
            var serializer = new XMLDataSerializer();
            serializer.serialize(data, input);
            input.Position = 0;

            var output = new MemoryStream();
            serializer.appendData(input, output, new List<IDataRecord> { record("A", 0, 9), record("A", 5, 2), record("B", 5, 3) },
                filter("sensors"), true);
            output.Position = 0;
            var found = new List<IDataRecord>();
            var sourceA = filter("sensors", "A");
            sourceA.StartDate = record("A", 1, 0).MeasureTime;
            serializer.find(output, found, sourceA);

            Assert.Equal(new[] { 2.0 }, found.Select(r => r.Value));
        }

        [Fact]
        public void BravobexDataSerializerRoundTripsWithoutMeasureTime()
        {
            var data = new Dictionary<string, List<IDataRecord>> { { "sensors", new List<IDataRecord> { record("A", 3, 1.25) } } };
            var stream = new MemoryStream();
            var progress = new List<int>();
            new BRAVOBEXDataSerializer().serialize(data, stream, progress.Add);

            string text = Encoding.UTF8.GetString(stream.ToArray());
            Assert.StartsWith("Section: sensors", text.TrimStart('\uFEFF'));
            Assert.Equal(new[] { 100 }, progress);

            stream.Position = 0;
            var read = new Dictionary<string, List<IDataRecord>>();
            new BRAVOBEXDataSerializer().deserialize(read, stream);
            IDataRecord a = read["sensors"].Single();
            Assert.Equal(new object[] { "A", "t", "p", 1.25, 3.0, default(DateTime) },
                new object[] { a.SourceID, a.Tag, a.ParameterName, a.Value, a.RelativeTime, a.MeasureTime });
        }

        [Fact]
        public void BravobexDataSerializerSkipsBadLinesAndLinesBeforeSection()
        {
            string text = "A;t;1;p;2;\nSection: s\nB;t;x;p;2;\nC;t;1;p\nD;t;1,5;p;4.5;\n";
            var read = new Dictionary<string, List<IDataRecord>>();
            new BRAVOBEXDataSerializer().deserialize(read, new MemoryStream(Encoding.UTF8.GetBytes(text)));

            Assert.Equal(new[] { "D" }, read["s"].Select(r => r.SourceID));
            Assert.Equal(4.5, read["s"][0].Value);
            Assert.Equal(1.5, read["s"][0].RelativeTime);
        }

        // --- Data collector ---

        [Fact]
        public void DataCollectorAddsUniqueRecordsAndGetsByFilter()
        {
            var collector = new CDataCollector();
            collector.addData("sensors", new List<IDataRecord> { record("A", 0, 1) });
            collector.addData("sensors", new List<IDataRecord> { record("A", 0, 5), record("A", 10, 2), record("B", 10, 3) });
            collector.addData(null, record("A", 0, 7));

            var range = filter("sensors", "A");
            range.EndDate = record("A", 5, 0).MeasureTime;

            Assert.Equal(new[] { 5.0 }, collector.getData(range).Select(r => r.Value));
            Assert.Equal(new[] { 5.0, 2.0 }, collector.getData("sensors", "A").Select(r => r.Value));
            Assert.Equal(new[] { 7.0 }, collector.getData("default", "A").Select(r => r.Value));
        }

        [Fact]
        public void DataCollectorRemovesOutOfRangeValuesAndPeaks()
        {
            var collector = new CDataCollector();
            collector.addData("s", new List<IDataRecord> { record("A", 0, 10), record("A", 1, 50), record("A", 2, 11), record("A", 3, 900), record("B", 3, 900) }, false);

            var bounds = filter("s", "A");
            bounds.MinCorrectValue = 0;
            bounds.MaxCorrectValue = 100;
            collector.removeRecords(bounds);
            var peaks = filter("s", "A");
            peaks.MaxPeakHeight = 20;
            peaks.MaxPeakWidth = 5;
            collector.removePeaks(peaks);

            Assert.Equal(new[] { 10.0, 11.0 }, collector.getData("s", "A").Select(r => r.Value));
            Assert.Single(collector.getData("s", "B"));
        }

        [Fact]
        public void DataCollectorFlushesToProjectPackageAndReadsBack()
        {
            string file = Path.Combine(Path.GetTempPath(), "telrara-" + Guid.NewGuid().ToString() + ".zip");
            new ProjectPackageManager().saveToNewPackage(file, "/model.xml", new MemoryStream(Encoding.UTF8.GetBytes("<Model/>")));
            ParameterBus.setParameter("ProjectFileName", file);
            try
            {
                var collector = new CDataCollector();
                collector.addData("sensors", new List<IDataRecord> { record("A", 0, 1), record("B", 1, 2) });
                collector.flushData();
                Assert.False(collector.isDataExists());

                collector.addData("sensors", new List<IDataRecord> { record("A", 0, 1), record("A", 2, 3) });
                collector.flushData();

                Assert.Equal(new[] { 1.0, 3.0 }, collector.getData(filter("sensors", "A")).Select(r => r.Value));
            }
            finally
            {
                ParameterBus.setParameter("ProjectFileName", string.Empty);
                File.Delete(file);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using bravobex.Objects;
using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Objects;
using Xunit;

namespace tests
{
    /// <summary>
    /// 012 objects as the program joins them: created by class name (query 1), records stored
    /// (query 7) and read back (query 8) by the executors CQueryController loads from the test folder.
    /// </summary>
    [Collection("Bus")]
    public class BravobexObjectsTests : IDisposable
    {
        static readonly DateTime _t0 = new DateTime(2020, 1, 1, 10, 0, 0);

        public BravobexObjectsTests()
        {
            TelraraQueryHost.start();
        }

        public void Dispose()
        {
            TelraraQueryHost.Model.clear();
        }

        static IObject create(string className, IObject parent = null)
        {
            CQuery query = new CQuery(1, "ClassName", className);
            MessageBus.sendQuery(query);
            IObject obj = query.getParameter<IObject>("Object", null);
            Assert.NotNull(obj);
            if (parent != null)
                obj.setParent(parent);
            return obj;
        }

        static void store(string sourceId, params double[] minuteValuePairs)
        {
            List<IDataRecord> records = new List<IDataRecord>();
            for (int i = 0; i < minuteValuePairs.Length; i += 2)
                records.Add(new CDataRecord { SourceID = sourceId, MeasureTime = _t0.AddMinutes(minuteValuePairs[i]), Value = minuteValuePairs[i + 1] });
            CQuery query = new CQuery(7, "DataRecords", records);
            query.setParameter("SectionId", "sensors");
            MessageBus.sendQuery(query);
        }

        static List<IDataRecord> read(string sourceId)
        {
            CQuery query = new CQuery(8, "Filter", new CFindFilter("sensors", sourceId));
            MessageBus.sendQuery(query);
            return query.getParameter<List<IDataRecord>>("DataRecords", null);
        }

        static List<IDataRecord> convert(IDataConvertor convertor)
        {
            List<IDataRecord> result = new List<IDataRecord>();
            convertor.getData(result, new CFindFilter());
            return result;
        }

        [Theory]
        [InlineData("bravobexPolynomDataConvertor", "A=1;B=2;C=3", 2.0, 11.0)]
        [InlineData("bravobexTensionDataConvertor", "ZeroValue=800;MU=0.027", 1000.0, 39.48264)]
        [InlineData("bravobexDeformationDataConvertor", "ZeroValue=800", 1000.0, 1462.32)]
        [InlineData("bravobexDistanceDataConvertor", "A=2;B=3;ZeroValue=1", 2.0, 0.00903)]
        public void ConvertorTurnsSensorRecordsIntoValuesByItsFormula(string className, string coefficients, double input, double expected)
        {
            IObject sensor = create("bravobexSensor");
            IDataConvertor convertor = (IDataConvertor)create(className);
            foreach (string pair in coefficients.Split(';'))
                convertor.setPropertyValue(pair.Split('=')[0], double.Parse(pair.Split('=')[1], CultureInfo.InvariantCulture));
            convertor.addDataSource(sensor);
            store(sensor.getDataSourceID(), 5, input);

            List<IDataRecord> values = convert(convertor);

            IDataRecord value = Assert.Single(values);
            Assert.Equal(expected, value.Value, 6);
            Assert.Equal(_t0.AddMinutes(5), value.MeasureTime);
            Assert.Equal(convertor.getDataSourceID(), value.SourceID);
        }

        [Theory]
        [InlineData("I1*2+I2")]
        [InlineData("math.max(I1, 0,5)*2+I2")]
        public void FormulaConvertorRunsItsLuaScriptOnInterpolatedSourceValues(string script)
        {
            IObject first = create("bravobexSensor");
            IObject second = create("bravobexSensor");
            IDataConvertor formula = (IDataConvertor)create("bravobexDataConvertor");
            formula.addDataSource(first);
            formula.addDataSource(second);
            formula.setPropertyValue("CalculationScript", script);
            store(first.getDataSourceID(), 0, 1, 10, 3);
            store(second.getDataSourceID(), 5, 10);

            List<IDataRecord> values = convert(formula);

            // 10:05 takes I1 halfway between 1 and 3; at 10:00 and 10:10 I2 is its only value, 10.
            Assert.Equal(new[] { 12.0, 14.0, 16.0 }, values.Select(r => r.Value));
            Assert.Equal(new[] { 0.0, 5.0, 10.0 }, values.Select(r => (r.MeasureTime - _t0).TotalMinutes));
        }

        [Fact]
        public void FormulaConvertorWithScriptErrorGivesRecordsWithoutValue()
        {
            IObject sensor = create("bravobexSensor");
            IDataConvertor formula = (IDataConvertor)create("bravobexDataConvertor");
            formula.addDataSource(sensor);
            formula.setPropertyValue("CalculationScript", "I1*");
            store(sensor.getDataSourceID(), 0, 4, 1, 5);

            List<IDataRecord> values = convert(formula);

            Assert.Equal(new[] { 0.0, 0.0 }, values.Select(r => r.Value));
        }

        [Theory]
        [InlineData("bravobexSensor")]
        [InlineData("bravobexAlviriaSensor")]
        [InlineData("bravobexDataConvertor")]
        public void UserEditOfWarningZoneRefreshesViewsButCodeSetDoesNot(string className)
        {
            IObject obj = create(className);
            IWarningZoneOwner zones = (IWarningZoneOwner)obj;
            int refreshes = 0;
            object handle = MessageBus.subscribeToMessage(2, args => refreshes++);
            try
            {
                IProperty high = obj.getProperty("WarningHighValue");
                high.setValue(80.0);
                high.onValueChangedByUser();
                zones.IsWarningHighZoneEnabled = true;
            }
            finally
            {
                MessageBus.unsubscribeFromMessage(2, handle);
            }

            Assert.Equal(1, refreshes);
            Assert.Equal(80.0, zones.WarningHighValue);
            Assert.True(zones.IsWarningHighZoneEnabled);
        }

        [Fact]
        public void RemovingAlviriaSensorDeletesRecordsStoredUnderItsDeviceUid()
        {
            IObject sensor = create("bravobexAlviriaSensor");
            string uid = "alviria-" + Guid.NewGuid().ToString("N");
            sensor.setPropertyValue("DataObjectUid", uid);
            store(uid, 0, 1, 1, 2);
            Assert.Equal(uid, sensor.getDataSourceID());
            Assert.Equal(2, read(uid).Count);

            TelraraQueryHost.Model.removeObject(sensor);

            Assert.Empty(read(uid));
        }

        [Fact]
        public void RegistratorAndManagerSettingsSurviveProjectSaveAndOpen()
        {
            // The storage steps of the project executor (010), whose methods name WPF types:
            // saveObjects; open = clear (3), loadObjects (query 1 per object), pointers (16), after load (20).
            IRegistratorManager manager = (IRegistratorManager)create("bravobexRegistratorManager");
            manager.IsAutoImportEnabled = true;
            manager.ImportPeriod = 300;
            manager.ProjectFilePassword = "secret";
            IRegistrator registrator = (IRegistrator)create("bravobexRegistrator", manager);
            registrator.IPAddress = "127.0.0.1";
            ISensor sensor = (ISensor)create("bravobexSensor", registrator);
            sensor.IsCriticalLowZoneEnabled = true;
            sensor.CriticalLowValue = -2.5;
            string fileName = Path.Combine(Path.GetTempPath(), "bravobex-objects-" + Guid.NewGuid().ToString("N") + ".db3");
            ParameterBus.setParameter("IsFileLocked", false);

            CSQLiteDataStorage storage = new CSQLiteDataStorage();
            storage.createProjectDB(fileName);
            storage.DBFileName = fileName;
            storage.saveObjects(TelraraQueryHost.Model.getAllObjects());
            MessageBus.sendQuery(3);
            Assert.Empty(TelraraQueryHost.Model.getAllObjects());
            storage.loadObjects();
            MessageBus.sendQuery(16);
            MessageBus.sendQuery(20);
            File.Delete(fileName);

            ISensor loadedSensor = (ISensor)TelraraQueryHost.Model.getObjectById(sensor.getId());
            IRegistrator loaded = (IRegistrator)loadedSensor.getParent();
            IRegistratorManager loadedManager = (IRegistratorManager)loaded.getParent();
            Assert.NotSame(sensor, loadedSensor);
            Assert.Equal(new object[] { true, 300, "secret" }, new object[] { loadedManager.IsAutoImportEnabled, loadedManager.ImportPeriod, loadedManager.ProjectFilePassword });
            Assert.Equal("127.0.0.1", loaded.IPAddress);
            Assert.Equal(new object[] { true, -2.5 }, new object[] { loadedSensor.IsCriticalLowZoneEnabled, loadedSensor.CriticalLowValue });
            // A stored password locks the opened file.
            Assert.True(ParameterBus.getParameter<bool>("IsFileLocked", false));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using bravobex.Adapters;
using telrara.Buses;
using telrara.Executors;
using telrara.Model;
using telrara.Objects;
using Xunit;

namespace tests
{
    /// <summary>
    /// The ZigBee modem stand-in (stubs/zigbee-modem/start.sh) on /dev/ttyUSB7, started for the
    /// class and stopped after it. The process must run with the pty shim in LD_PRELOAD (.ci/run).
    /// </summary>
    public class ZigBeeModemFixture : IDisposable
    {
        public const string Eui = "000D6F0000A1B2C3";
        private readonly string _stubFolder;

        public string Port { get; private set; }
        public string RunFolder { get { return "/tmp/zigbee-modem.7"; } }

        public ZigBeeModemFixture()
        {
            if (!File.ReadAllText("/proc/self/maps").Contains("ptyshim.so"))
                throw new InvalidOperationException("Run the tests with LD_PRELOAD=$(stubs/zigbee-modem/start.sh --shim), as .ci/run does");
            zigbee_modem.CMonoSerialPort.enable();

            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (folder != null && !File.Exists(Path.Combine(folder, "stubs", "zigbee-modem", "start.sh")))
                folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            _stubFolder = Path.Combine(folder, "stubs", "zigbee-modem");
            Port = run("start.sh");
            if (!Port.StartsWith("/dev/ttyUSB"))
                throw new InvalidOperationException("stubs/zigbee-modem/start.sh did not start the modem stand-in");
        }

        public void Dispose()
        {
            run("stop.sh");
        }

        public void control(string line)
        {
            using (var fifo = new FileStream(Path.Combine(RunFolder, "control"), FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes(line + "\n");
                fifo.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>Commands the modem received, in order.</summary>
        public List<string> received()
        {
            return File.ReadAllLines(Path.Combine(RunFolder, "modem.log"))
                .Select(l => l.Substring(l.IndexOf(' ') + 1)).Where(l => l.StartsWith("<- ")).Select(l => l.Substring(3)).ToList();
        }

        private string run(string script)
        {
            var info = new ProcessStartInfo("bash", "\"" + Path.Combine(_stubFolder, script) + "\" 7")
            { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd().Trim();
                process.WaitForExit();
                return output;
            }
        }
    }

    [Collection("Bus")]
    public class ZigBeeHostTests : IClassFixture<ZigBeeModemFixture>, IDisposable
    {
        // The program's query controller and model, shared with the other test classes.
        private static IModel Model { get { return TelraraQueryHost.Model; } }

        private const string DeviceEui = "000D6F0000112233";
        private const string DeviceUid = "0123456789ABCDEF";

        private readonly ZigBeeModemFixture _modem;
        private readonly List<IHardwareEvent> _events = new List<IHardwareEvent>();
        private readonly object _subscription;
        private readonly ISoftwareHost _host;

        public ZigBeeHostTests(ZigBeeModemFixture modem)
        {
            _modem = modem;
            Model.clear();
            _subscription = MessageBus.subscribeToMessage((int)MELRILIOMessageCode.NEW_HARDWARE_EVENT,
                e => { lock (_events) _events.Add((IHardwareEvent)e); });
            ConfigBus.setParameter("ComPortName", _modem.Port);
            ParameterBus.setParameter("pan_descriptor", null);
            MessageBus.sendQuery(new CQuery(1, "ClassName", "bravobexZigBeeHost"));
            _host = (ISoftwareHost)Model.getFirstObject<ISoftwareHost>();
            _host.AuthorizationType = MELRILIOAutorizationType.AUTORIZATION_ALL;
        }

        public void Dispose()
        {
            MessageBus.sendQuery(new CQuery((int)MELRILIOQueryCode.STOP_HOST, "channel_type", "ZIGBee"));
            MessageBus.unsubscribeFromMessage((int)MELRILIOMessageCode.NEW_HARDWARE_EVENT, _subscription);
            _modem.control("power on");
            Model.clear();
        }

        private static bool waitFor(Func<bool> condition, int milliseconds = 15000)
        {
            for (var watch = Stopwatch.StartNew(); watch.ElapsedMilliseconds < milliseconds; Thread.Sleep(100))
                if (condition()) return true;
            return condition();
        }

        private bool hasEvent(MELRILIOHardwareEventCode code)
        {
            lock (_events) return _events.Any(e => e.Code == (int)code);
        }

        private CPANDescriptor pan()
        {
            return ParameterBus.getParameter<CPANDescriptor>("pan_descriptor", null);
        }

        private IActiveDevice device(string uid)
        {
            return Model.getObjectsCast<IActiveDevice>().FirstOrDefault(d => d.DeviceUID == uid);
        }

        private void startHost()
        {
            MessageBus.sendQuery(new CQuery((int)MELRILIOQueryCode.START_HOST, "channel_type", "ZIGBee"));
            Assert.True(waitFor(() => pan() != null), "PAN not created");
        }

        private static CQuery query(int code, params object[] parameters)
        {
            var q = new CQuery(code);
            for (int i = 0; i < parameters.Length; i += 2)
                q.setParameter((string)parameters[i], parameters[i + 1]);
            MessageBus.sendQuery(q);
            return q;
        }

        // --- The chain on the modem stand-in ---

        [Fact]
        public void FinderFindsModemOnConfiguredPort()
        {
            var q = query((int)MELRILIOQueryCode.FIND_ZIGBEE_ADAPTER);

            Assert.Equal(_modem.Port, q.getParameter<string>("port_name", null));
            Assert.Equal(ZigBeeModemFixture.Eui, q.getParameter<string>("adapter_id", null));
            Assert.Equal("ATI", _modem.received().Last());
        }

        [Fact]
        public void FinderScansPortsWhenConfiguredPortIsWrongAndStoresTheFoundOne()
        {
            ConfigBus.setParameter("ComPortName", "/dev/ttyUSB79");

            var q = query((int)MELRILIOQueryCode.FIND_ZIGBEE_ADAPTER);

            Assert.Equal(_modem.Port, q.getParameter<string>("port_name", null));
            Assert.Equal(_modem.Port, ConfigBus.getParameter<string>("ComPortName"));
        }

        [Fact]
        public void HostCreatesPanAuthorizesAndCreatesDeviceThenStops()
        {
            startHost();

            Assert.Equal("11", pan().Channel);
            Assert.Equal(ZigBeeModemFixture.Eui.Substring(12), pan().PID);
            Assert.Equal(_modem.Port, ConfigBus.getParameter<string>("ZigBeeModemComPortName"));
            Assert.Same(_host, ParameterBus.getParameter<IObject>("SoftwareHost", null));
            Assert.True(hasEvent(MELRILIOHardwareEventCode.FINDING_ADAPTER_SUCCESS));
            Assert.True(hasEvent(MELRILIOHardwareEventCode.PAN_CREATED_SUCCESS));
            Assert.Contains("AT+EN", _modem.received());

            // A datalogger (group 2, type 1, code 1, serial 4660) joins and asks for authorization.
            _modem.control("join " + DeviceEui + " " + DeviceUid + " 4660 2 1 1");

            Assert.True(waitFor(() => device(DeviceUid) != null), "device not created");
            IActiveDevice created = device(DeviceUid);
            var description = query((int)MELRILIOQueryCode.GET_HANDBOOK_DEVICE_DESCRIPTION, "device_group", 2, "device_type", 1)
                .getParameter<IDeviceHandbookDescription>("description");
            Assert.Equal(description.ClassName, created.GetType().Name);
            Assert.Equal("04660", created.SerialNumber);
            Assert.Equal(MELRILIOConnectionState.ZIG_BEE_CONNECTED, created.ConnectionState);
            Assert.NotEqual(DateTime.MinValue, (DateTime)created.StateParameters.getParameterValue("LastActivityTime"));
            Assert.Same(_host, ((IObject)created).getParent());
            Assert.True(hasEvent(MELRILIOHardwareEventCode.AUTORIZATION));
            // Authorization reply: opcode 01, flags 00, status 00.
            Assert.True(waitFor(() => _modem.received().Any(l => l.StartsWith("AT+UCAST:" + DeviceEui + ",010000"))));

            query((int)MELRILIOQueryCode.STOP_HOST, "channel_type", "ZIGBee");

            Assert.Null(pan());
            Assert.True(hasEvent(MELRILIOHardwareEventCode.HOST_STOPPED));
        }

        [Fact]
        public void DeviceIsRefusedAndNotCreatedWhenAuthorizationIsDisabled()
        {
            _host.AuthorizationType = MELRILIOAutorizationType.AUTORIZATION_DISABLED;
            startHost();

            _modem.control("join " + DeviceEui + " " + DeviceUid + " 4660 2 1 1");

            // Refusal: opcode 01, flags 01, status 01.
            Assert.True(waitFor(() => _modem.received().Any(l => l.StartsWith("AT+UCAST:" + DeviceEui + ",010101"))));
            Assert.Null(device(DeviceUid));
        }

        [Fact]
        public void SilentModemIsReportedAsAdapterNotFound()
        {
            _modem.control("power off");

            query((int)MELRILIOQueryCode.START_HOST, "channel_type", "ZIGBee");

            Assert.True(hasEvent(MELRILIOHardwareEventCode.FINDING_ADAPTER_FALTURE));
            Assert.False(hasEvent(MELRILIOHardwareEventCode.FINDING_ADAPTER_SUCCESS));
            Assert.Equal(LocalizerBus.getL("AdapterFoundingError"), ParameterBus.getParameter<string>("status_message", null));
            Assert.Null(pan());
        }

        [Fact]
        public void WatchdogPeriodQueryIsAnswered()
        {
            var q = query(QueryKind.WCF_GET_LAST_MESSAGE_TIME_PERIOD);

            Assert.Equal(TimeSpan.FromMinutes(1), q.getParameter<TimeSpan>("period", TimeSpan.Zero));
        }

        // --- Hardware handbook and sensor types through CQueryController ---

        [Fact]
        public void HandbookAnswersNamesDescriptionsAndErrors()
        {
            var names = query(2139).getParameter<Dictionary<string, string>>("DeviceNames", null);
            var piezometer = query(2154, "device_group", 1, "device_type", 2).getParameter<IDeviceHandbookDescription>("description");
            IActiveDevice sensor = (IActiveDevice)query(1, "ClassName", piezometer.ClassName).getParameter<IObject>("Object");
            sensor.GroupNumber = 1; sensor.TypeNumber = 2; sensor.CodeNumber = 2;
            var error = query(2178, "Device", sensor, "ParameterName", "Pressure", "Value", 10.0);

            Assert.Equal(LocalizerBus.getL("VWDataloggerIgla"), names["02.01"]);
            Assert.Equal("Piezometer", piezometer.DescriptorListName);
            Assert.Equal(5.0, error.getParameter<double>("ErrorValue"), 3);
        }

        [Fact]
        public void SensorTypesAreListedAndFillDescriptorLists()
        {
            var types = new List<IParameterDescriptorList>();
            query(2055, "type_list", types);
            IParameterDescriptorList list = new CParameterDescriptorList();
            query(2304, "type_name", "Humidity", "descriptor_list", list, "create_parameter_objects", false);
            IParameterDescriptorList byUnknownDevice = new CParameterDescriptorList();
            query(2304, "type_name", "Temperature", "device_uid", "FFFFFFFFFFFFFFFF", "descriptor_list", byUnknownDevice, "create_parameter_objects", false);

            Assert.Contains(types, t => t.DescriptorListName == "Vibrating Wire");
            Assert.Equal(new[] { "Temperature", "Humidity" }, list.getParameterDescriptors().Select(p => p.Name));
            Assert.Equal("T", byUnknownDevice.getParameterDescriptor("Temperature").Symbol);
        }
    }
}

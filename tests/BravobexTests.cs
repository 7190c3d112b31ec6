using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using bravobex.Adapters;
using bravobex.FTP;
using telrara.Buses;
using telrara.Executors;
using Xunit;

namespace tests
{
    /// <summary>
    /// ZigBee adapter without a COM port: modem text goes in through parseIncomingString, and the
    /// device replies it is asked to send are kept instead of being queued as AT+UCAST.
    /// </summary>
    public class BravobexTestZigBeeAdapter : CZigBeeAdapter
    {
        public List<IHardwareMessage> Sent = new List<IHardwareMessage>();

        public override void Initialize() { base.Initialize(); _serial_port = null; }
        public void receive(string modem_text) { _enable_message_parsing = true; parseIncomingString(modem_text); }
        public override void sendMessageToDevice(IHardwareMessage message) { Sent.Add(message); }

        /// <summary>One watchdog tick right after port activity, the last device message the given time before.</summary>
        public void watchdogTick(TimeSpan? since_last_message_to_decoder = null)
        {
            _last_activity_time = DateTime.Now;
            if (since_last_message_to_decoder.HasValue) _last_message_to_decoder = DateTime.Now - since_last_message_to_decoder.Value;
            typeof(CZigBeeAdapter).GetMethod("_check_state_timer_Elapsed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(this, new object[] { null, null });
        }
    }

    /// <summary>AT-command modem without a COM port (sendDataString writes nothing).</summary>
    public class BravobexTestModemAdapter : CModemAdapter
    {
        public override void Initialize() { base.Initialize(); _serial_port = null; }
        public void receive(string modem_text) { _enable_message_parsing = true; parseIncomingString(modem_text); }
    }

    public class BravobexTestController : CObjectController
    {
        public override string getDefaultName() { return "Controller"; }
        public override bool isCreatable() { return true; }
    }

    /// <summary>The adapters owner as 010 BRAVOBEXHardwareRoutinsExecutor is to the decoder: it hands out the adapter.</summary>
    public class BravobexTestAdaptersOwner : IHardwareAdaptersOwner
    {
        public IHardwareAdapter Adapter;
        public IHardwareAdapter getAdapter(string channel_type) { return Adapter; }
        public void sendMessageToDevice(IHardwareMessage message) { }
        public void sendMessageToDevice(string device_address, IHardwareMessage message) { }
        public void sendMessageToDeviceControlTimeout(IHardwareMessage message) { }
        public void removeTimeoutTableRecord(string uid, int operation_code) { }
        public void sendMessageToDeviceByHardwareAddress(string device_address, IHardwareMessage message) { }
        public void onMessagePackAnswer(IHardwareMessage message) { }
        public bool checkDeviceTimeslot(string uid) { return true; }
        public void removeDeviceTimeslotRecord(string uid) { }
        public void updateDeviceTimeslotTable(string uid) { }
        public void addDeviceTimeslotRecord(string uid, Action<object> action) { }
        public bool checkDeviceMark(object obj) { return true; }
    }

    public class BravobexTests : IDisposable
    {
        private const string EUI = "000D6F0000D59D25";
        // 01 authorization, flags 00, UID 0807060504030201 and serial 0x1234 low byte first,
        // group 01, type 01, code 02, CRC16/MODBUS 0xB799 low byte first (computed with python).
        private const string AUTH = "01000102030405060708341201010299B7";

        private readonly List<IQuery> _queries = new List<IQuery>();
        private readonly List<IHardwareEvent> _events = new List<IHardwareEvent>();
        private readonly object _query_handle, _event_handle;
        private bool _allow = true;

        /// <summary>
        /// Stands in for the host's executors on the bus: answers the authorization (2014), finds no
        /// device for 2015 and gives the default period of one minute, as an empty project would;
        /// collects hardware events (2004).
        /// </summary>
        public BravobexTests()
        {
            _query_handle = MessageBus.subscribeToMessage(1, args =>
            {
                var q = args as IQuery;
                if (q == null) return;
                lock (_queries) _queries.Add(q);
                if (q.OperationCode == (int)MELRILIOQueryCode.AUTORIZE_DEVICE) q.setParameter("autorization_result", _allow);
                if (q.OperationCode == 2015) q.setParameter("object", null);
                if (q.OperationCode == QueryKind.WCF_GET_LAST_MESSAGE_TIME_PERIOD) q.setParameter("period", TimeSpan.FromMinutes(1));
            });
            _event_handle = MessageBus.subscribeToMessage(2004, args => { lock (_events) _events.Add((IHardwareEvent)args); });
        }

        public void Dispose()
        {
            MessageBus.unsubscribeFromMessage(1, _query_handle);
            MessageBus.unsubscribeFromMessage(2004, _event_handle);
        }

        private BravobexTestZigBeeAdapter startZigBee(MELRILIOHardwareMessageDecoder decoder)
        {
            var adapter = new BravobexTestZigBeeAdapter();
            adapter.Initialize();
            var owner = new BravobexTestAdaptersOwner { Adapter = adapter };
            decoder.AdaptersOwner = owner;
            CDecoderHelper.AdaptersOwner = owner;
            adapter.OnMessageArrived += decoder.Decode;
            return adapter;
        }

        private static bool waitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(50);
            return condition();
        }

        // --- Decoding a device message (modem UCAST -> adapter -> decoder -> authorization) ---

        [Theory]
        [InlineData(true, "010000")]
        [InlineData(false, "010101")]
        public void AuthorizationRequestAsksHostAndRepliesToDevice(bool allow, string reply)
        {
            _allow = allow;
            var adapter = startZigBee(new MELRILIOHardwareMessageDecoder());

            adapter.receive("\r\nUCAST:" + EUI + ",22=" + AUTH + "\r\n");

            IQuery q = _queries.Find(x => x.OperationCode == (int)MELRILIOQueryCode.AUTORIZE_DEVICE);
            Assert.NotNull(q);
            Assert.Equal("0807060504030201", q.getParameter<string>("uid"));
            Assert.Equal("04660", q.getParameter<string>("serial_number"));
            Assert.Equal(new[] { "01", "01", "02" }, new[] { q.getParameter<string>("device_group"), q.getParameter<string>("device_type"), q.getParameter<string>("device_code") });
            Assert.Single(adapter.Sent);
            Assert.Equal(reply, adapter.Sent[0].MessageString);
            Assert.Equal(EUI, adapter.Sent[0].DestinationAddress);
            // Only an allowed device is bound to its address.
            Assert.Equal(allow ? "0807060504030201" : "", adapter.getDeviceUID(EUI));
        }

        [Fact]
        public void UcastMarkerTakesDeclaredDataWithItsLineEnd()
        {
            var marker = new CUcastCommandMarker(null);
            string reply = "\r\nUCAST:" + EUI + ",08=C90057E0\r\n";

            marker.updateVariableDataLength(reply);

            Assert.True(marker.isMessageRelevant(reply));
            Assert.Equal(reply.Length, marker.StringLength + marker.DataLength);
        }

        [Fact]
        public void WatchdogResetsModemOnceWhenNoDeviceMessageCameForTwoMinutes()
        {
            var adapter = startZigBee(new MELRILIOHardwareMessageDecoder());

            try
            {
                adapter.watchdogTick(TimeSpan.FromMinutes(3));
                // resetHost: ATI, then ATZ.
                Assert.Equal(CModemAdapter.ModemAdapterState.ANSWER_WAIT, adapter.State);
                adapter.receive("\r\nOK\r\n");
                adapter.receive("\r\nOK\r\n");
                adapter.watchdogTick();

                Assert.Equal(CModemAdapter.ModemAdapterState.READY, adapter.State);
            }
            finally { adapter.disableHost(); }
        }

        [Fact]
        public void MessageWithBadCrcIsRejected()
        {
            var decoder = new MELRILIOHardwareMessageDecoder();
            var adapter = startZigBee(decoder);
            ConfigBus.setParameter("CRCControlEnable", true);
            string bad = AUTH.Substring(0, 30) + "98B7";

            Assert.False(decoder.Decode(new CHardwareMessage { SenderAddress = EUI, ChannelType = "ZIGBee", MessageString = bad }));
            adapter.receive("\r\nUCAST:" + EUI + ",22=" + bad + "\r\n");

            Assert.DoesNotContain(_queries, x => x.OperationCode == (int)MELRILIOQueryCode.AUTORIZE_DEVICE);
            Assert.Empty(adapter.Sent);
        }

        // --- ZigBee start script: the AT+EN answer in the JPAN or in the FFD form ---

        [Theory]
        [InlineData("\r\nJPAN:11,1A2B,0123456789ABCDEF\r\n", "11", "1A2B")]
        [InlineData("\r\nFFD:" + EUI + ",000B\r\n", "000B", null)]
        public void EnableHostRunsStartScriptAndPublishesPanDescriptor(string en_answer, string channel, string pid)
        {
            var adapter = startZigBee(new MELRILIOHardwareMessageDecoder());
            adapter.enableHost();
            // ATI, ATZ, ATS30, AT+DASSL (ERROR: not in a network), four register writes, AT+EN.
            foreach (string answer in new[] { "OK", "OK", "OK", "ERROR:05", "OK", "OK", "OK", "OK" })
                adapter.receive("\r\n" + answer + "\r\n");
            Assert.Equal(CModemAdapter.ModemAdapterState.ANSWER_WAIT, adapter.State);
            adapter.receive(en_answer + "\r\nOK\r\n");

            var pan = ParameterBus.getParameter<CPANDescriptor>("pan_descriptor", null);
            adapter.disableHost();
            Assert.NotNull(pan);
            Assert.Equal(channel, pan.Channel);
            Assert.Equal(pid, pan.PID);
            Assert.Equal(CModemAdapter.ModemAdapterState.READY, adapter.State);
        }

        // --- AT-command queue of the modem adapter ---

        [Fact]
        public void CommandsGoOneAtATimeAndOkAnswersTheOneInFlight()
        {
            var modem = new BravobexTestModemAdapter();
            modem.Initialize();
            var first = new CATCommand { CommandText = "ATI\r" };
            var second = new CATCommand { CommandText = "ATZ\r" };

            modem.addATCommand(first);
            modem.addATCommand(second);
            Assert.Equal(ATCommandState.ANSWER_WAIT, first.CommandState);
            Assert.Equal(ATCommandState.NOT_SENDED, second.CommandState);

            modem.receive("\r\nTelegesis ETRX357\r\n");
            Assert.Equal(ATCommandState.ANSWER_WAIT, first.CommandState);
            modem.receive("\r\nOK\r\n");

            Assert.Equal(ATCommandState.SUCCESS, first.CommandState);
            Assert.Equal("\r\nOK\r\n", first.AnswerText);
            Assert.Equal(ATCommandState.ANSWER_WAIT, second.CommandState);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UnansweredCommandIsRepeatedThenDropped(bool critical)
        {
            var modem = new BravobexTestModemAdapter();
            modem.Initialize();
            int timeouts = 0;
            var silent = new CATCommand { CommandText = "ATI\r", RepeatCount = 2, IsCritical = critical, TimeOut = TimeSpan.FromMilliseconds(100), OnTimeOut = o => Interlocked.Increment(ref timeouts) };
            var next = new CATCommand { CommandText = "ATZ\r" };

            modem.addATCommand(silent);
            modem.addATCommand(next);

            Assert.True(waitFor(() => timeouts == 3));
            Assert.True(waitFor(() => modem.State == (critical ? CModemAdapter.ModemAdapterState.READY : CModemAdapter.ModemAdapterState.ANSWER_WAIT)));
            Assert.Equal(2, silent.RepeatCounterState);
            // A critical command that fails clears the queue; otherwise the next one goes out.
            Assert.Equal(critical ? ATCommandState.NOT_SENDED : ATCommandState.ANSWER_WAIT, next.CommandState);
            if (!critical)
            {
                // The next reply answers the next command, not the dropped one.
                modem.receive("\r\nOK\r\n");
                Assert.Equal(ATCommandState.SUCCESS, next.CommandState);
            }
        }

        [Fact]
        public void CommandThatItsAnswerMarksFailedIsRepeatedThenNextIsSent()
        {
            var modem = new BravobexTestModemAdapter();
            modem.Initialize();
            var refused = new CATCommand { CommandText = "AT+EN\r", RepeatCount = 1, OnAnswer = o => ((IATCommand)o).CommandState = ATCommandState.FAILTURE };
            var next = new CATCommand { CommandText = "ATZ\r" };

            modem.addATCommand(refused);
            modem.addATCommand(next);
            modem.receive("\r\nERROR:28\r\n");
            Assert.Equal(1, refused.RepeatCounterState);
            Assert.Equal(ATCommandState.ANSWER_WAIT, refused.CommandState);
            modem.receive("\r\nERROR:28\r\n");

            Assert.Equal(ATCommandState.ANSWER_WAIT, next.CommandState);
        }

        // --- Timeout table: resend, then give up ---

        [Fact]
        public void TimeoutTableResendsUntilAttemptsAreOver()
        {
            var table = new CHardwareMessageTimeoutTable();
            var message = new CHardwareMessage { DestinationDeviceUID = "0807060504030201", CommandCode = 0x5A, AnswerTimeout = TimeSpan.FromMilliseconds(100), MaxTimeoutEventCount = 2 };
            int resent = 0;
            message.setOnTimeout(m => Interlocked.Increment(ref resent));
            // Only this message's events: other tests' tables may still be sending theirs.
            Predicate<IHardwareEvent> ofMessage = e => e.Description != null && e.Description.Contains("5A.");

            table.add(message);

            Assert.True(waitFor(() => { lock (_events) return _events.Exists(e => ofMessage(e) && e.Code == (int)MELRILIOHardwareEventCode.MESSAGE_SENDING_ATTEMPT_OVER); }));
            Assert.Equal(2, resent);
            lock (_events)
                Assert.Equal(2, _events.FindAll(e => ofMessage(e) && e.Code == (int)MELRILIOHardwareEventCode.REPEAT_MESSAGE_SENDING).Count);
        }

        [Fact]
        public void AnsweredMessageIsNotResent()
        {
            var table = new CHardwareMessageTimeoutTable();
            var message = new CHardwareMessage { DestinationDeviceUID = "0807060504030201", CommandCode = 0x40, AnswerTimeout = TimeSpan.FromMilliseconds(100) };
            int resent = 0;
            message.setOnTimeout(m => Interlocked.Increment(ref resent));

            table.add(message);
            table.removeRecord("0807060504030201", 0x40);
            Thread.Sleep(1500);

            Assert.Equal(0, resent);
        }

        // --- Topology table, filled from topology replies ---

        [Fact]
        public void TopologyRepliesFillControllerTableOncePerDevice()
        {
            var controller = new BravobexTestController();
            // parent UID and child UID low byte first, channel 03 between them
            var reply = new CHardwareMessage { SenderDevice = controller, MessageString = "0102030405060708" + "03" + "1112131415161718" };

            CIglaDecoderHelper.getTopologyCommandResponce(reply);
            CIglaDecoderHelper.getTopologyCommandResponce(reply);
            controller.TopologyTable.add("2827262524232221", "0807060504030201");

            IOCTopologyTable table = controller.TopologyTable;
            Assert.Equal(2, table.count());
            IOCTopologyTableRecord record = table.getRecord("1817161514131211");
            Assert.Equal("0807060504030201", record.parentUID);
            Assert.Equal(3, record.ChannelNumber);
            // an unknown device still needs its extended info read
            Assert.Same(record, table.getNeedInfoRecord());
            Assert.Equal("2827262524232221", table.getRecordByIndex(1).UID);
            Assert.Null(table.getRecordByIndex(2));
        }

        // --- Hex, time and checksum helpers (expected values computed by hand / with python) ---

        [Fact]
        public void HexTimeAndChecksumHelpers()
        {
            Assert.Equal("0000003C", AdaptersCommonFunctions.rotateBytes("3C000000"));
            Assert.Equal(10.0f, AdaptersCommonFunctions.hexToFloat(AdaptersCommonFunctions.rotateBytes("00002041")));
            // 2020-01-02 03:04:05 = 1577934245 s = 0x005E0D5DA5 since 1970, sent low byte first
            var set_time = new CActualTimeHardwareMessage { MessageTemplate = "0500{time}" };
            set_time.actualize(new DateTime(2020, 1, 2, 3, 4, 5));
            Assert.Equal("0500A55D0D5E00", set_time.MessageString);
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), AdaptersCommonFunctions.parseTimeString("A55D0D5E00"));
            Assert.Equal(DateTime.MinValue, AdaptersCommonFunctions.parseTimeString("A55D0D5EZZ"));
            // CRC16/MODBUS check value of "123456789" is 0x4B37
            Assert.Equal("4B37", AdaptersCommonFunctions.getCRCString("313233343536373839"));
            // UID: bytes 28 FF 64 1E 0F 5C 03 + Dallas CRC8 0xEC, shown high byte first
            Assert.True(CHardwareHelper.checkUid("EC035C0F1E64FF28"));
            Assert.False(CHardwareHelper.checkUid("EC035C0F1E64FF29"));
            // CRC32 check value of "123456789" is 0xCBF43926 (firmware file)
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "123456789");
            Assert.Equal(0xCBF43926u, new CHardwareFileDescriptor(file).updateCRC());
            File.Delete(file);
        }

        // --- FTP LIST lines ---

        [Theory]
        [InlineData("-rw-r--r--   1 ftp      ftp         12345 Mar  5  2021 Log 01.BRAVOBEX", "Log 01.BRAVOBEX", false, 12345L, 2021, 3, 5, 0, 0)]
        [InlineData("drwxr-xr-x   2 user     group        4096 Jan 10  2022 data", "data", true, 4096L, 2022, 1, 10, 0, 0)]
        [InlineData("03-05-21  02:07PM                12345 Log 01.BRAVOBEX", "Log 01.BRAVOBEX", false, 12345L, 2021, 3, 5, 14, 7)]
        [InlineData("01-10-2022  09:30       <DIR>          data", "data", true, 0L, 2022, 1, 10, 9, 30)]
        public void FtpListLinesOfUnixAndDosServers(string line, string name, bool dir, long size, int y, int mo, int d, int h, int mi)
        {
            FTPLineResult r = FTPLineParser.Parse(line);

            Assert.Equal(name, r.Name);
            Assert.Equal(dir, r.IsDirectory);
            Assert.Equal(size, r.Size);
            Assert.Equal(new DateTime(y, mo, d, h, mi, 0), r.DateTime);
        }

        [Fact]
        public void FtpListRecentUnixDateGetsThisOrLastYearAndTotalLineIsSkipped()
        {
            DateTime yesterday = DateTime.Now.AddDays(-1);
            FTPLineResult r = FTPLineParser.Parse("-rw-r--r-- 1 ftp ftp 1 " + yesterday.ToString("MMM d HH:mm", System.Globalization.CultureInfo.InvariantCulture) + " a.txt");

            Assert.Equal(new DateTime(yesterday.Year, yesterday.Month, yesterday.Day, yesterday.Hour, yesterday.Minute, 0), r.DateTime);
            Assert.Equal(".txt", r.Extension);
            Assert.Null(FTPLineParser.Parse("total 12"));
        }
    }
}

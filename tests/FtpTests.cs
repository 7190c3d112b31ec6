using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using bravobex.Objects;
using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Objects;
using Xunit;
using static tests.TelraraQueryHost;

namespace tests
{
    /// <summary>
    /// A real FTP server on loopback: Debian's python3-pyftpdlib under the system python, one user
    /// per home folder (user "uN", password "pN"), on a port the server picks and prints.
    /// </summary>
    public class FtpServerFixture : IDisposable
    {
        private const string Script =
            "import sys\n" +
            "from pyftpdlib.authorizers import DummyAuthorizer\n" +
            "from pyftpdlib.handlers import FTPHandler\n" +
            "from pyftpdlib.servers import FTPServer\n" +
            "authorizer = DummyAuthorizer()\n" +
            "for i in range(1, len(sys.argv), 3):\n" +
            "    authorizer.add_user(sys.argv[i], sys.argv[i + 1], sys.argv[i + 2], perm='elradfmw')\n" +
            "FTPHandler.authorizer = authorizer\n" +
            "FTPHandler.auth_failed_timeout = 0\n" +
            "server = FTPServer(('127.0.0.1', 0), FTPHandler)\n" +
            "print(server.address[1], flush=True)\n" +
            "server.serve_forever()\n";

        private const int UserCount = 4;
        private readonly Process _server;
        public readonly string Root = Path.Combine(Path.GetTempPath(), "ftptests_" + Path.GetRandomFileName());
        public readonly string Address;

        public FtpServerFixture()
        {
            Directory.CreateDirectory(Root);
            File.WriteAllText(Path.Combine(Root, "server.py"), Script);
            string args = "server.py";
            for (int i = 1; i <= UserCount; i++)
            {
                Directory.CreateDirectory(home(i));
                args += " u" + i + " p" + i + " " + home(i);
            }
            var info = new ProcessStartInfo("/usr/bin/python3", args)
            {
                WorkingDirectory = Root, UseShellExecute = false,
                RedirectStandardOutput = true, RedirectStandardError = true
            };
            _server = Process.Start(info);
            _server.ErrorDataReceived += (s, e) => { };
            _server.BeginErrorReadLine();
            Address = "127.0.0.1:" + int.Parse(_server.StandardOutput.ReadLine());
        }

        public string home(int user) { return Path.Combine(Root, "home" + user); }

        public void Dispose()
        {
            _server.Kill();
            _server.WaitForExit();
            Directory.Delete(Root, true);
        }
    }

    [Collection("Bus")]
    public class FtpTests : IClassFixture<FtpServerFixture>, IDisposable
    {
        private readonly FtpServerFixture _ftp;
        private readonly List<string> _messages = new List<string>();
        private readonly object _subscription;
        private readonly string _tempFolder = Path.Combine(Path.GetTempPath(), "ftptests_dup_" + Path.GetRandomFileName());

        public FtpTests(FtpServerFixture ftp)
        {
            _ftp = ftp;
            TelraraQueryHost.start();
            _subscription = MessageBus.subscribeToMessage(12, m => { lock (_messages) _messages.Add(m as string); });
        }

        public void Dispose()
        {
            MessageBus.unsubscribeFromMessage(12, _subscription);
            TelraraQueryHost.Model.clear();
            MessageBus.sendQuery(9);
            if (Directory.Exists(_tempFolder))
                Directory.Delete(_tempFolder, true);
        }

        /// <summary>A registrator under a new manager, pointed at the loopback server as user N.</summary>
        private IRegistrator registrator(int user, string name, string password = null)
        {
            var manager = create<IRegistratorManager>("bravobexRegistratorManager", null, "Registrators");
            var registrator = create<IRegistrator>("bravobexRegistrator", manager, name);
            registrator.IPAddress = _ftp.Address;
            registrator.FTPUserName = "u" + user;
            registrator.FTPPass = password ?? "p" + user;
            return registrator;
        }

        private void putFile(int user, string path, params string[] lines)
        {
            string fileName = Path.Combine(_ftp.home(user), path);
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllLines(fileName, lines);
        }

        private static string line(string time, int channel, string quantity, string value)
        {
            return time.Replace(' ', ';') + ";7;1.2;" + channel + ";" + quantity + ";" + value;
        }

        private bool hasMessage(Func<string, bool> predicate)
        {
            lock (_messages)
                return _messages.Any(m => m != null && predicate(m));
        }

        private static ISensor sensor(IRegistrator registrator, string name)
        {
            return registrator.getChildCast<ISensor>(s => s.getName() == name);
        }

        [Fact]
        public void ImportFromFtpTakesOnlyNewFilesAndRecordsIntoSensorsAndDuplicateFolder()
        {
            IRegistrator logger = registrator(1, "Logger1");
            logger.LastMeasureTime = time("05.03.2021 14:35:00");
            Directory.CreateDirectory(_tempFolder);
            logger.IsDublicateData = true;
            logger.DublicateDataFolder = _tempFolder;
            putFile(1, "DAT/2020/12/14051220.bravobex", line("05.12.2020 14:00:00", 3, "T", "1"));
            putFile(1, "DAT/2021/02/14050221.bravobex", line("05.02.2021 14:00:00", 3, "T", "2"));
            putFile(1, "DAT/2021/03/13050321.bravobex", line("05.03.2021 13:00:00", 3, "T", "3"));
            putFile(1, "DAT/2021/03/14050321.bravobex",
                line("05.03.2021 14:10:00", 3, "T", "4"), line("05.03.2021 14:40:00", 3, "T", "21.5"));
            putFile(1, "DAT/2021/03/15050321.bravobex",
                line("05.03.2021 15:00:00", 3, "T", "22"), line("05.03.2021 15:00:00", 4, "P", "101"));

            MessageBus.sendQuery(new CQuery(4098, "Registrator", logger));

            ISensor t = sensor(logger, "03_T");
            Assert.Equal(new[] { 21.5, 22 }, records(t).Select(r => r.Value));
            Assert.Equal(new[] { 101.0 }, records(sensor(logger, "04_P")).Select(r => r.Value));
            Assert.Equal(time("05.03.2021 15:00:00"), logger.LastMeasureTime);
            Assert.Equal("007", logger.SerialNumber);
            Assert.True(DateTime.Now - logger.LastDataImportTime < TimeSpan.FromMinutes(1));
            Assert.Contains("Logger1. Загрузка файла завершена ftp://" + _ftp.Address + "/DAT/2021/03/14050321.bravobex", _messages);
            Assert.Equal(new[] { "14050321.bravobex", "15050321.bravobex" },
                Directory.GetFiles(Path.Combine(_tempFolder, "DAT", "2021", "03")).Select(Path.GetFileName).OrderBy(n => n));

            // A second run reads the last hour's file again but stores only what is newer.
            putFile(1, "DAT/2021/03/16050321.bravobex", line("05.03.2021 16:00:00", 3, "T", "23"));
            MessageBus.sendQuery(new CQuery(4098, "Registrator", logger));

            Assert.Equal(new[] { 21.5, 22, 23 }, records(t).Select(r => r.Value));
            Assert.Single(records(sensor(logger, "04_P")));
        }

        [Fact]
        public void AutoImportTimerImportsRegistratorsOnceEnabledInManager()
        {
            IRegistrator logger = registrator(2, "Logger2");
            putFile(2, "DAT/2022/01/09100122.bravobex", line("10.01.2022 09:15:00", 1, "D", "0.25"));
            var manager = logger.getObjectCast<IRegistratorManager>();
            manager.ImportPeriod = 0;
            manager.IsAutoImportEnabled = true;
            try
            {
                Assert.True(waitFor(() => logger.LastMeasureTime == time("10.01.2022 09:15:00"), 30));
            }
            finally
            {
                manager.IsAutoImportEnabled = false;
            }
            Assert.Equal(new[] { 0.25 }, records(sensor(logger, "01_D")).Select(r => r.Value));
        }

        [Fact]
        public void SetTimeUploadsTimeDatWithLocalTime()
        {
            IRegistrator logger = registrator(3, "Logger3");

            MessageBus.sendQuery(new CQuery(4104, "Registrator", logger));

            Assert.True(waitFor(() => hasMessage(m => m == "Logger3. Установка времени для ftp://" + _ftp.Address + " Файл time.dat сохранен."), 10));
            string text = File.ReadAllText(Path.Combine(_ftp.home(3), "time.dat"));
            string sent = text.Substring(0, 19);
            Assert.Equal(sent + Environment.NewLine + Environment.NewLine, text);
            Assert.True((DateTime.Now - time(sent)).Duration() < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void ExportStructureWithoutRegistratorUploadsTopologyOfEachRegistrator()
        {
            IRegistrator first = registrator(3, "Logger3");
            var tension = create<ISensor>("bravobexSensor", first, "Tension");
            tension.ChannelNumber = 3;
            tension.IsWarningHighZoneEnabled = true;
            tension.WarningHighValue = 80;
            tension.IsCriticalLowZoneEnabled = true;
            tension.CriticalLowValue = -5;
            var convertor = create<IDataConvertor>("bravobexDataConvertor", null, "Double");
            var source = create<IDataSource>("bravobexDataSource", convertor, "Source");
            source.LinkedObject = tension;
            IRegistrator second = registrator(4, "Logger4");
            create<ISensor>("bravobexSensor", second, "Pressure").ChannelNumber = 1;

            MessageBus.sendQuery(new CQuery(4113));

            string nl = Environment.NewLine;
            byte[] bom = Encoding.UTF8.GetPreamble();
            byte[] bytes = File.ReadAllBytes(Path.Combine(_ftp.home(3), "topology.bravobex"));
            Assert.Equal(bom, bytes.Take(3));
            Assert.Equal("Tension;S;3;;-5;;80;;" + nl + "Double;C;;#3#*2;;;;;" + nl, Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3));
            bytes = File.ReadAllBytes(Path.Combine(_ftp.home(4), "topology.bravobex"));
            Assert.Equal("Pressure;S;1;;;;;;" + nl, Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3));
        }

        [Fact]
        public void RefusedLoginIsReportedAndLeavesImportTimeUnchanged()
        {
            IRegistrator logger = registrator(1, "Logger5", "wrong");

            MessageBus.sendQuery(new CQuery(4098, "Registrator", logger));

            string error = _messages.Single(m => m.StartsWith("Logger5. Ошибка FTP: "));
            Assert.Contains("(530)", error);
            Assert.Equal(DateTime.MinValue, logger.LastDataImportTime);
        }
    }
}

using telrara;
using telrara.Executors;
using bravobex.Adapters;
using telrara.Buses;
using System;
using System.IO.Ports;
using System.Threading;
using System.Text;

namespace bravobex.Executors
{
    /// <summary>
    /// Класс предназначен для выполнения рутинных задач (в виде запросов)
    /// по работе с COM портом для нахождения устройства ZigBee.
    /// </summary>
    public class bravobexComPortRoutinsExecutor : CExecutor
    {
        /// <summary>
        /// The outcome of one probe. Only SUCCESS is set by the receive handler. TIME_OUT and
        /// ERROR_IN_MESSAGE are never assigned here.
        /// </summary>
        private enum AnswerResult { ANSWER_WAIT, SUCCESS, TIME_OUT, ERROR_IN_MESSAGE }

        protected string _com_port_name_config_setting = "ComPortName";
        protected string _com_port_baud_rate_config_setting = "ComPortBaudRate";
        /// <summary>
        /// This field and the ones below are shared between the probe thread and the serial receive
        /// handler. They hold the state of one probe at a time, so two searches must not run at
        /// once.
        /// </summary>
        private string _adapter_id = "";
        private AnswerResult _answer_result;
        private EventWaitHandle wh;
        private StringBuilder sb;

        /// <summary>
        /// Класс для хранения параметров при проверке COM портов
        /// </summary>
        internal class CheckPortInfo
        {
            /// <summary>
            /// Result starts as false, so a probe that is aborted or throws counts as not found.
            /// </summary>
            public CheckPortInfo(string portName, int baudRate)
            {
                PortName = portName;
                BaudRate = baudRate;
                Result = false;
            }

            public string PortName { get; set; }
            public int BaudRate { get; set; }
            public bool Result { get; set; }
        }

        public override void initialize()
        {
            base.initialize();
            addOperationCode(2105);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void execute(IQuery query)
        {
            if (query == null) return;
            if (query.OperationCode == 2105)
            {
                //Найти адаптер по умолчанию в общесистемных настройках

                findZigBeeAdapter(query);
                return;
            }
        }
        /// <summary>
        /// Функция поиска COM порта к которому подключен ZigBee адаптер
        /// производится также запись найденного порта в общесистемные настройки
        /// </summary>
        /// <param name="query">Запрос request. Результирующими данными запроса являются параметры "port_name" и "adapter_id"</param>
        private void findZigBeeAdapter(IQuery query)
        {
            // The configured port and baud rate are seeded on first use, then read back. From then
            // on the stored values always win over the defaults.
            string port_name = CComPortHelper.getDefaultPortName();
            if (!ConfigBus.isParameterExists(_com_port_name_config_setting))
            {
                ConfigBus.setParameter(_com_port_name_config_setting, port_name);
            }
            port_name = ConfigBus.getParameter<String>(_com_port_name_config_setting);

            int baud_rate = 115200;
            if (!ConfigBus.isParameterExists(_com_port_baud_rate_config_setting))
            {
                ConfigBus.setParameter(_com_port_baud_rate_config_setting, baud_rate);
            }
            baud_rate = ConfigBus.getParameter<int>(_com_port_baud_rate_config_setting);

            // The configured port is tried first. Each probe runs on its own thread so a port that
            // hangs can be abandoned after 5 s.
            CheckPortInfo chk = new CheckPortInfo(port_name, baud_rate);
            Thread th = new Thread(checkComPort);
            th.Start(chk);//начать выполнение потока с соотвествующей функцией checkComPort, функция checkComPort выполняется отдельно от класса на отдельном потоке th.
            // Both conditions are needed: Join only shows that the thread finished, and Result
            // shows that the adapter answered.
            if (th.Join(5000) && chk.Result)
            {
                query.setParameter("port_name", port_name);
                query.setParameter("adapter_id", _adapter_id);
                // The 1 s pause comes after the port is closed, before the caller is likely to
                // reopen it.
                Thread.Sleep(1000);
                return;
            }
            //если за отведенное время COM порт не ответил, то завершить принудительно поток
            try { th.Abort(); }
            catch(Exception) { }
            // If the configured port fails, every port the system lists is tried, last to first.
            // Only a port found in this loop is written back to the configuration.
            string[] port_names = SerialPort.GetPortNames();
            if (port_names == null) return;
            // If no port answers, the method returns without setting "port_name" or "adapter_id",
            // so callers must test whether they are present.
            for (int i = port_names.Length - 1; i >= 0; i--)
            {
                port_name = port_names[i];
                CheckPortInfo chk2 = new CheckPortInfo(port_name, baud_rate);
                Thread th2 = new Thread(checkComPort);
                th2.Start(chk2);
                if (th2.Join(5000) && chk2.Result)
                {
                    Thread.Sleep(1000);
                    ConfigBus.setParameter(_com_port_name_config_setting, port_name);
                    query.setParameter("port_name", port_name);
                    query.setParameter("adapter_id", _adapter_id);
                    return;
                }
                //если за отведенное время COM порт не ответил, то завершить принудительно поток
                try { th2.Abort(); }
                catch (Exception) { }
            }

        }

        /// <summary>
        /// Метод для проверки какой COM порт используется для подключения ZigBee адаптера.
        /// Метод работает в отдельном потоке.
        /// </summary>
        /// <param name="arg">Параметры проверяемого порта; в него заносится результат проверки.</param>
        private void checkComPort(object arg)
        {
            CheckPortInfo chk = arg as CheckPortInfo;
            if (chk == null) return;
            chk.Result = checkComPort(chk.PortName, chk.BaudRate);
        }

        /// <summary>
        /// Sends "ATI" and waits up to 1 s for the handler to signal. Each call resets the buffer,
        /// the id and the result, so the answer from an earlier port cannot count.
        /// </summary>
        private bool checkComPort(string port_name, int baud_rate)
        {
            bool wait_answer = false;
            if (String.IsNullOrEmpty(port_name)) return false;
            string cmd = "ATI\r\n";
            sb = new StringBuilder();
            _adapter_id = "";
            using (SerialPort serial_port = new SerialPort(port_name, baud_rate))
            {
                // The handler is attached here and again after opening, and the finally block
                // removes only one of them. The event then fires twice per chunk, which the shared
                // buffer and lock absorb.
                serial_port.DataReceived += new SerialDataReceivedEventHandler(_serial_port_DataReceived);
                try
                {
                    _answer_result = AnswerResult.ANSWER_WAIT;
                    wh = new AutoResetEvent(false);
                    serial_port.Open();
                    // This waits for the port to settle. The read that follows throws away any
                    // bytes sent before the command, so they are not mistaken for its answer.
                    Thread.Sleep(1000);
                    try { serial_port.ReadExisting(); }
                    catch (Exception) { }
                    serial_port.DataReceived += new SerialDataReceivedEventHandler(_serial_port_DataReceived);
                    serial_port.Write(cmd);
                    wait_answer = wh.WaitOne(1000);//ждем 1-но секунду, чтобы получить ответ от adapter'a.
                }
                catch (Exception)
                {
                }
                finally
                {
                    serial_port.DataReceived -= new SerialDataReceivedEventHandler(_serial_port_DataReceived);
                    if (serial_port.IsOpen == true) serial_port.Close();
                }
            }
            // The two checks agree, because the handle is signalled only after SUCCESS is set.
            if (_answer_result == AnswerResult.SUCCESS) return true;
            return wait_answer;
        }

        private void _serial_port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            string answer_ok = "\r\nOK\r\n";
            SerialPort sp = (SerialPort)sender;
            string data = "";
            try { data = sp.ReadExisting(); }
            catch (Exception) { }

            if (sb != null)
            {
                lock (sb)
                {
                    sb.Append(data);
                    string answer = sb.ToString();
                    // Data arrives in pieces. Parsing waits until the buffer holds a complete line
                    // reading "OK".
                    if (!answer.Contains(answer_ok)) return;//ждем пока получим ВСЮ строку - "Catch the complete message."

                    string[] answer_strings = answer.Split(new String[] { "\r\n" },
                        StringSplitOptions.RemoveEmptyEntries);

                    if (answer_strings == null) return;
                    int telegesis_index = -1;
                    //search for the device marks in the answer.
                    //поиск строки со словом телегесис
                    for (int i = 0; i < answer_strings.Length; i++)
                    {
                        string str = answer_strings[i];
                        if (String.IsNullOrWhiteSpace(str)) continue;
                        // Only these three spellings of the name are matched.
                        if (str.Contains("Telegesis") || str.Contains("telegesis") || str.Contains("TELEGESIS"))
                        {
                            telegesis_index = i;
                            break;
                        }
                    }
                    if (telegesis_index < 0) return;
                    // The identifier is read from the second non-empty line after the name line.
                    // If the answer is shorter, no result is set and the probe times out.
                    int id_index = telegesis_index + 2;
                    if (id_index >= answer_strings.Length) return;
                    _adapter_id = answer_strings[id_index];
                    _answer_result = AnswerResult.SUCCESS;
                    //wh уведомляет, что сообщение с ответом получено.
                    if (wh != null) wh.Set();
                }
            }
        }
    }
}

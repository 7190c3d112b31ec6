/*
 * Wraps a SerialPort as an abstract hardware adapter whose subclasses parse the text it receives.
 * Initialize creates the port, subscribes to the port-settings-changed message and applies the
 * configured port name and baud rate. open then attaches the receive handler, which reads the
 * available text, optionally forwards it to the message bus for logging, stamps the activity time
 * and hands it to parseIncomingString. Port failures are reported as COM_PORT_ERROR hardware
 * events instead of being thrown. Until Initialize has run the port is null, and the methods that
 * use it return early or a default.
 */
using System;
using System.IO.Ports;
using System.Linq;

namespace bravobex.Adapters {
    public abstract class CComPortAdapter : CHardwareAdapter {
        protected SerialPort _serial_port;

        protected DateTime _last_activity_time;

        /// <summary>
        /// Config keys for port name, baud rate and logging; a derived adapter can replace them to
        /// use other keys.
        /// </summary>
        protected string _com_port_name_config_setting = "ComPortName";
        protected string _com_port_baud_rate_config_setting = "ComPortBaudRate";
        protected string _com_port_logging_config_setting = "ComPortLogging";

        /// <summary>
        /// Message code under which raw received text is published when logging is enabled.
        /// </summary>
        protected int _port_new_data_message_code = 2006;

        protected bool _useBinaryBuffer = false;

        public override void Initialize() {
            base.Initialize();

            _serial_port = new SerialPort();

            // Later settings changes reapply name and baud rate through the same handler that is
            // called directly below.
            telrara.Buses.MessageBus.subscribeToMessage((int)MELRILIOMessageCode.COM_PORT_SETTINGS_CHANGED, onPortSettingChange);

            onPortSettingChange(this);
        }

        public void getPortNames(System.Collections.Generic.ICollection<string> port_names) {
            if (port_names == null) return;

            port_names.Clear();
            foreach (string name in SerialPort.GetPortNames())
                port_names.Add(name);
        }

        public void open() {
            if (_serial_port == null) return;

            try {
                _serial_port.Open();
                // After opening, waits 300 ms, discards whatever arrived and lets subclasses clear
                // their own buffer before attaching the handler, so stale bytes never reach
                // parseIncomingString. If Open throws, the handler stays detached and an error
                // event is sent instead.
                System.Threading.Thread.Sleep(300);
                _serial_port.ReadExisting();
                clearInputBuffer();
                _serial_port.DataReceived += onDataRecevied;
            }
            catch (Exception) {
                string message = "Ошибка при открытии порта " + _serial_port.PortName;
                CHardwareEventSender.sendNewHardwareEvent(
                    (int)MELRILIOHardwareEventCode.COM_PORT_ERROR,
                    "SoftwareHost",
                    message
                );
            }

            // Set whether or not the open succeeded.
            _last_activity_time = DateTime.Now;
        }

        public virtual void clearInputBuffer() {

        }

        public void close() {
            if (_serial_port == null) return;

            try {
                // Detaching first stops further receive callbacks during and after Close.
                _serial_port.DataReceived -= onDataRecevied;
                _serial_port.Close();
            }
            catch (Exception) {
                string message = "Ошибка при закрытии порта " + _serial_port.PortName;
                CHardwareEventSender.sendNewHardwareEvent(
                    (int)MELRILIOHardwareEventCode.COM_PORT_ERROR,
                    "SoftwareHost",
                    message
                );
            }
        }

        public bool isOpen() {
            if (_serial_port == null) return false;

            bool port_open = false;

            // A failing IsOpen read is reported and counted as closed.
            try {
                port_open = _serial_port.IsOpen;
            }
            catch (Exception) {
                string message = "Ошибка порта " + _serial_port.PortName;
                CHardwareEventSender.sendNewHardwareEvent(
                    (int)MELRILIOHardwareEventCode.COM_PORT_ERROR,
                    "SoftwareHost",
                    message
                );
            }

            return port_open;
        }

        public bool isValidPortName(string port_name) {
            string[] available_names = SerialPort.GetPortNames();
            // Exact, case-sensitive match against the names the system currently lists.
            return available_names.Contains(port_name);
        }

        public void setEncoding(System.Text.Encoding encoding) {
            if (_serial_port != null) {
                _serial_port.Encoding = encoding;
            }
        }

        public void setPortName(string port_name) {
            if (_serial_port == null) return;
            // Names not currently present are ignored and not saved.
            if (!isValidPortName(port_name)) return;

            try {
                _serial_port.PortName = port_name;
            }
            catch (Exception) {
                ;
            }

            telrara.Buses.ConfigBus.setParameter(_com_port_name_config_setting, port_name);
        }

        public string getPortName() {
            if (_serial_port == null) return "";

            return _serial_port.PortName;
        }

        public void setPortBaudRate(int baud_rate) {
            if (_serial_port == null) return;

            try {
                _serial_port.BaudRate = baud_rate;
            }
            catch (Exception) {
                ;
            }
        }

        public int getPortBaudRate() {
            if (_serial_port == null) return 0;

            return _serial_port.BaudRate;
        }

        /// <summary>
        /// Unlike name and baud rate, this setter and the three after it let SerialPort exceptions
        /// reach the caller.
        /// </summary>
        public void setPortParity(Parity port_parity) {
            if (_serial_port == null) return;

            _serial_port.Parity = port_parity;
        }

        public void setPortDataBits(int port_data_bits) {
            if (_serial_port == null) return;

            _serial_port.DataBits = port_data_bits;
        }

        public void SetPortStopBits(StopBits port_stop_bits) {
            if (_serial_port == null) return;

            _serial_port.StopBits = port_stop_bits;
        }

        public void setPortHandshake(Handshake port_handshake) {
            if (_serial_port == null) return;

            _serial_port.Handshake = port_handshake;
        }

        public void sendDataString(string data) {
            if (_serial_port == null) return;

            try {
                _serial_port.Write(data);
            }
            catch (Exception) {
                string message = "Com port error";
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.COM_PORT_ERROR, "SoftwareHost", message);
            }
        }

        public void sendDataArray(byte[] data) {
            if (_serial_port == null) return;

            try {
                // A null array fails inside the try and is reported as a port error like any write
                // failure.
                _serial_port.Write(data, 0, data.Length);
            }
            catch (Exception) {
                string message = "Com port error";
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.COM_PORT_ERROR, "SoftwareHost", message);
            }
        }

        /// <summary>
        /// Receives each chunk exactly as ReadExisting returned it, on the SerialPort event thread,
        /// so one call may hold part of a message or several messages.
        /// </summary>
        protected virtual void parseIncomingString(string incoming_string) {

        }

        protected virtual void parseIncomingData(byte[] incomingData) {

        }

        private void onDataRecevied(object sender, SerialDataReceivedEventArgs e) {
            SerialPort port = (SerialPort)sender;

            string income_message = "";
            // A failed read leaves the text empty, which ends the handler below.
            try {
                income_message = port.ReadExisting();
            }
            catch (Exception) {
            }

            if (string.IsNullOrEmpty(income_message)) return;

            // The logging setting is read on every chunk, so it can be switched without reopening
            // the port.
            if (telrara.Buses.ConfigBus.getParameter<bool>(_com_port_logging_config_setting, false)) {
                telrara.Buses.MessageBus.sendMessage(_port_new_data_message_code, income_message);
            }

            _last_activity_time = DateTime.Now;

            parseIncomingString(income_message);
        }

        private void onPortSettingChange(object args) {
            // Closes an open port while its settings change and reopens it at the end; a closed
            // port stays closed.
            bool port_was_open = isOpen();

            if (port_was_open) close();

            string available_port_name = CComPortHelper.getDefaultPortName();

            // Defaults are written only when a key is missing. The name default is the last listed
            // port, or an empty name when none exist, which setPortName then rejects; the baud
            // rate default is 115200.
            if (!telrara.Buses.ConfigBus.isParameterExists(_com_port_name_config_setting)) {
                telrara.Buses.ConfigBus.setParameter(_com_port_name_config_setting, available_port_name);
            }

            string port_name = telrara.Buses.ConfigBus.getParameter<string>(_com_port_name_config_setting);
            setPortName(port_name);

            int baud_rate = 115200;
            if (!telrara.Buses.ConfigBus.isParameterExists(_com_port_baud_rate_config_setting)) {
                telrara.Buses.ConfigBus.setParameter(_com_port_baud_rate_config_setting, baud_rate);
            }

            baud_rate = telrara.Buses.ConfigBus.getParameter<int>(_com_port_baud_rate_config_setting);
            setPortBaudRate(baud_rate);

            if (port_was_open) open();
        }
    }

    public static class CComPortHelper {
        public static string getDefaultPortName() {
            string[] available_port_names = SerialPort.GetPortNames();

            // Returns an empty string when no ports exist, otherwise the last name in the list,
            // e.g. COM3 from COM1, COM3.
            if (available_port_names == null || available_port_names.Length == 0) return "";

            return available_port_names[available_port_names.Length - 1];
        }
    }
}

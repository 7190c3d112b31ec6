/*
 * Starts and stops the ZigBee host in response to START_HOST and STOP_HOST queries and to
 * project-open and new-project messages. Starting sends a FIND_ZIGBEE_ADAPTER query and reads the
 * port name and adapter id back from that same query object. When a port is found, the port name
 * is saved in config, progress is announced on the buses and ENABLE_HOST is sent. When none is
 * found, failure is reported and a timer is armed that repeats the whole start every 10 seconds.
 * Stopping disarms that timer and sends DISABLE_HOST, and PAN state changes are copied into the
 * software host's line-state text.
 */
using telrara.Buses;
using telrara.Executors;
using telrara.Model;
using telrara.Objects;
using bravobex.Adapters;
using bravobex.Objects;
using System;

namespace bravobex.Executors
{
    /// <summary>
    /// Запускает хост
    /// </summary>
    public class bravobexHostExecutor : CExecutor
    {
        /// <summary>
        /// Channel type shared by start, stop and timer retries; any START_HOST or STOP_HOST query
        /// carrying "channel_type" overwrites it. startHost compares it exactly, so only "ZIGBee"
        /// and "CAN" select a path.
        /// </summary>
        private string _channel_type = "ZIGBee";
        /// <summary>
        /// Created by startRepeatTimer on the first failed adapter search and reused afterwards;
        /// null means no search has failed yet.
        /// </summary>
        private System.Timers.Timer _repeat_find_adapter_timer = null;

        public bravobexHostExecutor()
        {
        }

        public override void initialize()
        {
            base.initialize();
            addOperationCode((int)MELRILIOQueryCode.START_HOST);
            addOperationCode((int)MELRILIOQueryCode.STOP_HOST);

            MessageBus.subscribeToMessage((int)MELRILIOMessageCode.PAN_STATE_CHANGED, OnChangePanState);
            MessageBus.subscribeToMessage((int)telrara.Info.MessageCode.PROJECT_OPEN_FINISHED, OnProjectOpenFinished);
            MessageBus.subscribeToMessage((int)telrara.Info.MessageCode.NEW_PROJECT, OnNewProject);
        }

        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// A null query, or any code other than the two registered in initialize, is ignored.
        /// </summary>
        public override void execute(IQuery query)
        {
            if (query == null)
                return;

            int op_code = query.OperationCode;

            switch (op_code)
            {
                case (int)MELRILIOQueryCode.START_HOST:
                    startHost(query);
                    break;

                case (int)MELRILIOQueryCode.STOP_HOST:
                    stopHost(query);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// The host is stopped unconditionally first and started again only when the model's first
        /// software host has IsAutoCreatePan set. With no software host in the model it stays
        /// stopped, and both queries force the channel type back to "ZIGBee".
        /// </summary>
        private void OnProjectOpenFinished(object args)
        {
            // сначала отключим пан
            IQuery q = new CQuery((int)MELRILIOQueryCode.STOP_HOST);
            q.setParameter("channel_type", "ZIGBee");
            stopHost(q);

            ISoftwareHost host = _model.getFirstObject<ISoftwareHost>() as ISoftwareHost;
            // если при открытии проекта пан был создан, то выключается вместе с ним
            // иначе создается при старте
            if (host != null && host.IsAutoCreatePan == true)
            {
                q = new CQuery((int)MELRILIOQueryCode.START_HOST);
                q.setParameter("channel_type", "ZIGBee");
                startHost(q);
            }
        }

        /// <summary>
        /// A new project only stops the host and resets the channel type to "ZIGBee"; nothing here
        /// starts it again.
        /// </summary>
        private void OnNewProject(object args)
        {
            // при создании нового проекта отключим пан
            IQuery q = new CQuery((int)MELRILIOQueryCode.STOP_HOST);
            q.setParameter("channel_type", "ZIGBee");
            stopHost(q);
        }

        /// <summary>
        /// Инициализация обьекта и запуск контроллеров хоста, устройства USB или COM-Port, задаються с учетом структуры проекта
        /// </summary>
        /// <param name="query"></param>
        private void startHost(IQuery query)
        {
            // проверяем его
            if (query.isParameterExists("channel_type"))
                _channel_type = query.getParameter<string>("channel_type");

            startHost();
        }

        private void stopHost(IQuery query)
        {
            // Disarming first stops further retry ticks, so the timer cannot restart the host
            // after a stop has been requested.
            if (_repeat_find_adapter_timer != null)
                _repeat_find_adapter_timer.Enabled = false;

            if (query.isParameterExists("channel_type"))
                _channel_type = query.getParameter<string>("channel_type");

            // отправим запрос интерфейсу, чтобы отключил модем
            IQuery q2 = new CQuery((int)MELRILIOQueryCode.DISABLE_HOST);
            q2.setParameter("channel_type", _channel_type);
            MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, q2);
        }

        /// <summary>
        /// Retry period in seconds; startRepeatTimer multiplies it by 1000 because Timer.Interval
        /// is in milliseconds, giving 10000 ms.
        /// </summary>
        private const int _repeat_interval = 10;
        /// <summary>
        /// Запуск хоста, если не получилось запустить (не найден адаптер), то запускаем таймер
        /// который в течение определенного времени будет пытаться запустить.
        /// </summary>
        /// <returns></returns>
        private bool startHost()
        {
            // The timer is disarmed on every attempt, including the ones it triggers itself, and
            // only a failed ZigBee search re-arms it, so retries end as soon as an adapter is
            // found.
            if (_repeat_find_adapter_timer != null)
                _repeat_find_adapter_timer.Enabled = false;

            if (_channel_type == "ZIGBee")
            {
                return enableZigBeeHost();
            }
            else
            if (_channel_type == "CAN")
            {
                return enableCanHost();
            }

            return false;
        }

        private bool enableZigBeeHost()
        {
            string message = LocalizerBus.getL("AdapterFoundingStarted");
            CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.FINDING_ADAPTER_STARTED, "SoftwareHost", message);
            ParameterBus.setParameter("status_message", message);
            MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_STATUS_MESSAGE, this);

            // The result comes back in the query's own parameters, read right after sendMessage
            // returns, so the handler must fill them during that call; a missing parameter leaves
            // an empty string.
            IQuery q_find = new CQuery((int)MELRILIOQueryCode.FIND_ZIGBEE_ADAPTER);
            MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, q_find);

            string port_name = "";
            if (q_find.isParameterExists("port_name"))
                port_name = q_find.getParameter<string>("port_name");

            string adapter_id = "";
            if (q_find.isParameterExists("adapter_id"))
                adapter_id = q_find.getParameter<string>("adapter_id");

            // Only the port name decides success; an adapter_id without a port still counts as no
            // adapter found.
            if (string.IsNullOrEmpty(port_name))
            {
                // не найден пан, если надо - пытаемся снова через таймер
                message = LocalizerBus.getL("AdapterFoundingError");
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.FINDING_ADAPTER_FALTURE, "SoftwareHost", message);
                ParameterBus.setParameter("status_message", message);
                MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_STATUS_MESSAGE, this);

                // Each retry repeats the full search, including its started and failure events and
                // status messages, every 10 seconds until a port appears or the host is stopped.
                startRepeatTimer();
                return false;
            }
            else
            {
                // The host is published under "SoftwareHost" and is the sender of the events
                // below; it is null when there is no model.
                IObject host = findSoftwareHost(_model, adapter_id);
                ParameterBus.setParameter("SoftwareHost", host);

                message = LocalizerBus.getL("ZigBeeAdapterFound") + " ";
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.FINDING_ADAPTER_SUCCESS, host, message + port_name);

                // сохраним имя порта, чтобы дальше использовать в ситуациях когда пойдет обмен по некольким СОМ-портам,
                // например - Модем в режиме программирования, или доступ к таблице нескольких модемов
                ConfigBus.setParameter("ZigBeeModemComPortName", port_name);
                // Sent after the port name is stored in config, so listeners that read config on
                // this message get the new value.
                MessageBus.sendMessage((int)MELRILIOMessageCode.COM_PORT_SETTINGS_CHANGED, this);

                message = LocalizerBus.getL("CreatingPan");
                CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.PAN_CREATING_STARTED, host, message);
                MessageBus.sendMessage((int)bravobex.Info.BRAVOBEXMessageCode.SHOW_HARDWARE_MESSAGE_LOG, this);

                IProcess process = new CProgramProcess();
                process.Timeout = 30;
                process.Text = message;
                MessageBus.sendMessage((int)MELRILIOMessageCode.NEW_PROCESS, process);

                ParameterBus.setParameter("status_message", message);
                MessageBus.sendMessage((int)telrara.Info.MessageCode.SHOW_STATUS_MESSAGE, this);

                // запускаем пан
                q_find = new CQuery((int)MELRILIOQueryCode.ENABLE_HOST);
                q_find.setParameter("channel_type", "ZIGBee");
                MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, q_find);
            }

            // True means only that a port was found and ENABLE_HOST was sent; this method does not
            // wait for the PAN to come up.
            return true;
        }

        private bool enableCanHost()
        {
            return false;
        }

        private IObject findSoftwareHost(IModel model, string host_uid)
        {
            if (model == null)
                return null;

            return model.getFirstObject<ISoftwareHost>();
        }

        private void startRepeatTimer()
        {
            // The timer is created and wired once, so later failures re-enable the same instance
            // and Elapsed stays attached a single time.
            if (_repeat_find_adapter_timer == null)
            {
                _repeat_find_adapter_timer = new System.Timers.Timer();
                _repeat_find_adapter_timer.Interval = _repeat_interval * 1000;
                _repeat_find_adapter_timer.Elapsed += _repeat_find_adapter_timer_Elapsed;
            }

            _repeat_find_adapter_timer.Enabled = true;
        }

        /// <summary>
        /// Without a SynchronizingObject, System.Timers.Timer raises Elapsed on a thread-pool
        /// thread, so this retry runs startHost off the caller's thread; a null model skips the
        /// attempt.
        /// </summary>
        private void _repeat_find_adapter_timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (_model != null)
                startHost();
        }

        /// <summary>
        /// Builds the line-state text from the "pan_descriptor" parameter: no descriptor gives
        /// "выключен", otherwise the text is "Ch:&lt;Channel&gt;, PID:&lt;PID&gt;". The text is
        /// stored on the model's first software host, and the property view is refreshed only while
        /// the cursor is on a software host.
        /// </summary>
        private void OnChangePanState(object sender)
        {
            string pan_status = "";
            CPANDescriptor pan_descriptor = null;
            if (ParameterBus.isParameterExists("pan_descriptor"))
                pan_descriptor = ParameterBus.getParameter<CPANDescriptor>("pan_descriptor");

            if (pan_descriptor == null)
            {
                pan_status = "выключен";
            }
            else
            {
                pan_status = "Ch:" + pan_descriptor.Channel + ", PID:" + pan_descriptor.PID;
            }

            ISoftwareHost host = _model.getFirstObject<ISoftwareHost>() as ISoftwareHost;
            if (host == null)
                return;

            host.LineStateString = pan_status;

            if (_model.Cursor.Object is ISoftwareHost)
                MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_PROPERTY_VIEW, _model.Cursor.Object);
        }
    }
}

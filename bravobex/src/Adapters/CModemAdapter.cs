/*
 * Queues AT command text for a serial modem, sends one command at a time, and matches received
 * text against registered response markers to decide when the pending command has been answered.
 * addATCommand enqueues a command and, if the adapter is READY, sendNextCommand dequeues it and
 * records it in a ten-entry command log; sendATCommand then switches to ANSWER_WAIT, starts the
 * timeout timer and writes the text. parseIncomingString buffers received chunks, cuts out each
 * span that isFindFinalSymbols locates, and hands it to setAnswer, which updates the pending
 * logged command. Timeouts and failures go through checkRepeatCounter, which resends, drops the
 * queue or moves on. Initialize must run first because it registers the markers and creates the
 * timer.
 */
namespace bravobex.Adapters
{
    using telrara.Buses;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Timers;

    /// <summary>
    /// Abstract base for modem adapters; derived classes can override setCommandMarkersList to
    /// register their own markers.
    /// </summary>
    public abstract class CModemAdapter : CComPortAdapter
    {
        /// <summary>
        /// When more than 100 commands are already waiting, addATCommand clears the whole queue and
        /// the command log before enqueuing. With 101 queued, the next add leaves only the new
        /// command.
        /// </summary>
        private const int MAX_COMMAND_QUEUE = 100;
        protected ModemAdapterState _adapter_state = ModemAdapterState.READY;
        /// <summary>
        /// checkRepeatCounter falls back to this command when the log lookup finds nothing while
        /// the adapter is still in ANSWER_WAIT.
        /// </summary>
        private IATCommand _last_sended_at_command;
        private System.Timers.Timer _time_out_timer;
        /// <summary>
        /// Set each time parseIncomingString finds a complete marker match.
        /// </summary>
        protected DateTime _last_response_labels;
        private bool _enable_logging;
        protected bool _is_sending_lock;
        /// <summary>
        /// Incremented for every sent AT+UCAST command; checkMessageCount subtracts the acked and
        /// nacked counts to get the number still outstanding.
        /// </summary>
        protected int _sended_message;
        protected int _acked_message;
        protected int _nacked_message;
        /// <summary>
        /// While false, parseIncomingString discards every received chunk and empties the buffer.
        /// </summary>
        protected bool _enable_message_parsing = false;

        protected DateTime _last_adapter_ready_time;
        protected DateTime _last_sending_lock_time;
        protected DateTime _last_zero_message_counter;

        public ModemAdapterState State
        {
            get
            {
                return _adapter_state;
            }
            // Only a change to READY updates _last_adapter_ready_time.
            set
            {
                _adapter_state = value;
                if (_adapter_state == ModemAdapterState.READY)
                {
                    _last_adapter_ready_time = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Runs the base initialisation first, then registers the markers and creates the disabled
        /// timeout timer. If the logging setting does not exist yet, it is created as false before
        /// being read.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // инициализируем список допустимых маркеров ответов
            setCommandMarkersList();

            // System.Timers.Timer raises Elapsed on a thread-pool thread, so onTimeOut can run at
            // the same time as parseIncomingString.
            _time_out_timer = new System.Timers.Timer();
            _time_out_timer.Enabled = false;
            _time_out_timer.Elapsed += onTimeOut;

            if (!ConfigBus.isParameterExists(_com_port_logging_config_setting))
            {
                ConfigBus.setParameter(_com_port_logging_config_setting, false);
            }
            _enable_logging = ConfigBus.getParameter<bool>(_com_port_logging_config_setting);
        }

        public void addATCommand(string command_text)
        {
            addATCommand(command_text, 0, false);
        }

        public void addATCommand(string command_text, int repeat_count, bool is_critical)
        {
            addATCommand(command_text, repeat_count, is_critical, null, null);
        }

        /// <summary>
        /// Null or empty text is ignored. A carriage return is appended when missing, so "AT" is
        /// sent as "AT\r" while "AT\r" stays unchanged.
        /// </summary>
        public void addATCommand(string command_text, int repeat_count, bool is_critical, Action<object> on_answer, Action<object> on_timeout)
        {
            if (string.IsNullOrEmpty(command_text))
            {
                return;
            }

            if (command_text.Last() != '\r')
            {
                command_text += "\r";
            }

            IATCommand scmd = new CATCommand();

            scmd.CommandText = command_text;
            scmd.RepeatCount = repeat_count;
            scmd.IsCritical = is_critical;
            scmd.OnAnswer = on_answer;
            scmd.OnTimeOut = on_timeout;

            addATCommand(scmd);
        }

        /// <summary>
        /// The queue lock is released before the send attempt. sendNextCommand re-checks State and
        /// the sending lock under the queue lock, so a command added while busy stays queued.
        /// </summary>
        public void addATCommand(IATCommand command)
        {
            if (command == null)
            {
                return;
            }

            lock (_command_queue)
            {
                if (_command_queue.Count > MAX_COMMAND_QUEUE)
                {
                    clearCommandQueue();
                }
                _command_queue.Enqueue(command);
            }

            if (State == ModemAdapterState.READY)
            {
                sendNextCommand();
            }
        }

        /// <summary>
        /// Empties both the queue and the log, so getLastCommandForAnswer returns null afterwards.
        /// It forces READY but does not send anything itself.
        /// </summary>
        public void clearCommandQueue()
        {
            lock (_command_queue)
            {
                _command_queue.Clear();
            }
            lock (_command_log)
            {
                _command_log.Clear();
            }

            State = ModemAdapterState.READY;
        }      

        public override void clearInputBuffer()
        {
            sb = "";
        }

        #region string parser

        /// <summary>
        /// Optionally appends each raw chunk to com_log.txt. It then adds the chunk to the buffer
        /// and repeatedly removes every complete marker match, passing each one to setAnswer. Text
        /// in front of the earliest match is dropped at the end; text that matches nothing stays
        /// for later chunks.
        /// </summary>
        protected override void parseIncomingString(string incoming_string)
        {
            lock (sb)
            {
                // The logging flag is re-read on every chunk, so changing the setting takes effect
                // without calling Initialize again.
                if (ConfigBus.isParameterExists(_com_port_logging_config_setting))
                {
                    _enable_logging = ConfigBus.getParameter<bool>(_com_port_logging_config_setting);
                }

                if (_enable_logging)
                {
                    string filePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\com_log.txt";
                    // проверяем существует ли файл
                    try
                    {

                        // Opening in Append mode creates the file if it is missing; any I/O
                        // failure here or below is swallowed, and parsing still goes on.
                        using (System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.None))
                        {
                            fs.Close();
                        }

                        using (System.IO.StreamWriter file = new System.IO.StreamWriter(filePath, true, Encoding.ASCII))
                        {
                            // Chunks containing "AT+" or "NEWNODE" start on a new line after a
                            // timestamp; other chunks are written directly after the previous
                            // text.
                            if ((incoming_string.IndexOf("AT+") >= 0) || (incoming_string.IndexOf("NEWNODE") >= 0))
                            {
                                file.Write("\r\n" + DateTime.Now.ToString() + "\r\n" + incoming_string);
                            }
                            else
                            {
                                file.Write(incoming_string);
                            }
                            file.Close();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                if (!_enable_message_parsing)
                {
                    sb = "";
                    return;
                }

                sb += incoming_string;

                // Holds the smallest start index of all matches in this call, or -1 when nothing
                // matched.
                int max_start_index = -1;
                // у нас еще остались данные в буфере
                while (sb.Length > 0)
                {
                    int start_index;
                    int end_index;
                    // Each pass consumes at most one match, chosen by marker order in
                    // isFindFinalSymbols, so the loop ends when no registered marker finds a
                    // complete message.
                    if (!isFindFinalSymbols(sb, out start_index, out end_index))
                    {
                        break;
                    }

                    _last_response_labels = DateTime.Now;

                    if ((max_start_index < 0) || (max_start_index > start_index))
                    {
                        max_start_index = start_index;
                    }

                    // длина обработанной подстроки
                    int length = end_index - start_index;
                    // Clamps the span to the buffer end. For example, with a 20-character buffer,
                    // start 15 and end 30, the length becomes 5 instead of 15.
                    if (start_index + length > sb.Length)
                    {
                        length = sb.Length - start_index;
                        if (length < 0) length = 0;
                    }

                    try
                    {
                        // The span is removed from the buffer before setAnswer, so the next pass
                        // cannot find the same match again.
                        string response_message = sb.Substring(start_index, length);
                        sb = sb.Remove(start_index, length);
                        setAnswer(response_message);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                    }
                }

                // Drops text in front of the earliest match. For example, with max_start_index 4,
                // the first four characters are removed, or the whole buffer if it is no longer
                // longer than 4. An index of 0 or -1 leaves the buffer alone.
                if (max_start_index > 0)
                {
                    // удаляем строки, куда мы вообще не попали
                    if (sb.Length > max_start_index)
                    {
                        sb = sb.Remove(0, max_start_index);
                    }
                    else sb = "";
                }
            }
        }

        #endregion

        #region command marker functions

        /// <summary>
        /// Default reply markers, checked in this order. Passing false ties each match to the
        /// command awaiting an answer.
        /// </summary>
        protected virtual void setCommandMarkersList()
        {
            addCommandMarker("\r\nOK\r\n", "", false);
            addCommandMarker("\r\nERROR:", "00\r\n", false);
            addCommandMarker("\r\nERROR\r\n", "", false);
        }

        /// <summary>
        /// When isInfoMessage is true, the match is passed on as raw text and is not attached to a
        /// pending command.
        /// </summary>
        protected void addCommandMarker(string marker, string data_example, Action<object> on_find_action, bool isInfoMessage)
        {
            CATCommandMarker acm = new CATCommandMarker(marker, data_example, on_find_action);
            acm.isInfoMessage = isInfoMessage;
            addCommandMarker(acm);
        }

        protected void addCommandMarker(string marker, string data_example, bool isInfoMessage)
        {
            CATCommandMarker acm = new CATCommandMarker(marker, data_example);
            acm.isInfoMessage = isInfoMessage;
            addCommandMarker(acm);
        }

        protected void addCommandMarker(CATCommandMarker marker)
        {
            _command_markers.Add(marker);
        }

        #endregion

        #region private functions

        /// <summary>
        /// Returns null when the queue is empty.
        /// </summary>
        private IATCommand getNextCommand()
        {
            IATCommand result = null;

            lock (_command_queue)
            {
                if ((_command_queue == null) || (_command_queue.Count == 0))
                {
                    return null;
                }

                result = _command_queue.Dequeue();
            }
            return result;
        }

        /// <summary>
        /// Sends nothing while waiting for an answer or while checkMessageCount holds the sending
        /// lock. The command is logged before it is sent, so getLastCommandForAnswer can find it
        /// when the reply comes.
        /// </summary>
        protected void sendNextCommand()
        {
            lock (_command_queue)
            {
                // если адаптер занят, ничего не делаем
                if (State != ModemAdapterState.READY)
                {
                    return;
                }

                // если команда отправки заблокированна
                if (_is_sending_lock)
                {
                    return;
                }

                IATCommand atc = getNextCommand();

                if (atc == null)
                {
                    return;
                }

                addToCommandLog(atc);

                sendATCommand(atc);
            }
        }

        /// <summary>
        /// Also used by checkRepeatCounter for resends; those skip the queue and the log because
        /// the command is already logged.
        /// </summary>
        private void sendATCommand(IATCommand cmd)
        {
            if (cmd == null)
            {
                return;
            }

            // переводим адаптер в состояние ожидания ответа
            State = ModemAdapterState.ANSWER_WAIT;

            cmd.SendTime = DateTime.Now;
            _last_sended_at_command = cmd;

            // запускаем таймер
            _time_out_timer.Interval = cmd.TimeOut.TotalSeconds * 1000;
            // The interval was just set from TimeOut in milliseconds; a 2.5 second timeout gives
            // 2500.
            _time_out_timer.Enabled = true;

            cmd.CommandState = ATCommandState.ANSWER_WAIT;

            // Only AT+UCAST commands count as outstanding messages. If the count makes
            // checkMessageCount lock sending, this command is still sent and only later ones wait.
            if (cmd.CommandText != null && cmd.CommandText.IndexOf("AT+UCAST") >= 0)
            {
                _sended_message++;

                checkMessageCount();
            }

            sendDataString(cmd.CommandText);
        }

        /// <summary>
        /// Tries the markers in list order. For each marker it scans every occurrence until one
        /// holds a complete message. On the first complete match it sets start and end, runs the
        /// marker's find action and stops. Returns false, with start_index -1, when no marker
        /// completes.
        /// </summary>
        private bool isFindFinalSymbols(string msg, out int start_index, out int end_index)
        {
            bool is_find_symbols = false;
            start_index = -1;
            end_index = -1;

            if (msg == null)
            {
                return false;
            }
            for (int idx = 0; idx < _command_markers.Count; idx++)
            {
                CATCommandMarker acm = _command_markers[idx];

                int start_idx = 0;

                bool is_message_belevant = false;

                // The out parameter itself holds each IndexOf result, so a search that finds
                // nothing leaves start_index at -1.
                while ((start_index = msg.IndexOf(acm.FindString, start_idx)) >= 0)
                {
                    acm.updateVariableDataLength(msg.Substring(start_index));

                    if (acm.isMessageRelevant(msg.Substring(start_index))) // если сообщение содержит всю информацию, соответсующую маркеру
                    {
                        is_message_belevant = true;
                        break;
                    }
                    else
                    {
                        // Resumes the search after this occurrence; a marker of length 6 found at
                        // index 3 makes the next search start at 9.
                        start_idx = start_index + acm.StringLength;
                        if (start_idx >= msg.Length)
                        {
                            break;
                        }
                    }
                }


                // end_index covers the marker plus its data. With StringLength 6 and DataLength 0
                // at index 10, end_index is 16.
                if (is_message_belevant)
                {
                    // если сообщение является ответом на запрос
                    end_index = start_index + acm.StringLength + acm.DataLength;
                    is_find_symbols = true;

                    // Reply markers receive the pending command, whose FindSymbolText holds
                    // everything from the match onwards. Without a pending command they get that
                    // text directly.
                    if (acm.isInfoMessage == false)
                    {
                        IATCommand cmd = getLastCommandForAnswer();

                        if (cmd != null)
                        {
                            cmd.FindSymbolText = msg.Substring(start_index);
                            acm.executeOnFind(cmd);
                            break;
                        }
                        else
                        {
                            acm.executeOnFind(msg.Substring(start_index));
                            break;
                        }
                    }
                    else
                    {
                        acm.executeOnFind(msg.Substring(start_index));
                        break;
                    }
                }
            }

            return is_find_symbols;
        }

        /// <summary>
        /// Stops the timer first. In ANSWER_WAIT it stores the answer on the pending command; an
        /// OnAnswer callback then decides its state, otherwise it becomes SUCCESS unless it already
        /// failed. In READY an unrequested answer is logged as a new answered entry, which then
        /// acts as a boundary for getLastCommandForAnswer.
        /// </summary>
        private void setAnswer(string answer_text)
        {
            _time_out_timer.Enabled = false;

            if (_adapter_state == ModemAdapterState.ANSWER_WAIT)
            {
                // получаем последнюю команду, ожидающую ответа
                IATCommand command = getLastCommandForAnswer();

                if (command == null)
                {
                    return;
                }

                // записываем ответ
                command.AnswerText = answer_text;
                command.AnswerTime = DateTime.Now;

                // если есть колбэк
                if (command.OnAnswer != null)
                {
                    // выполняем его
                    command.OnAnswer(command);
                }
                else
                {
                    // если состояние команды не ошибка
                    if (command.CommandState != ATCommandState.FAILTURE)
                    {
                        // устанавливаем команде статус "успешно"
                        command.CommandState = ATCommandState.SUCCESS;
                    }
                }

                checkCommandState(command);
            }
            else if (_adapter_state == ModemAdapterState.READY)
            {
                IATCommand command = new CATCommand();
                command.AnswerTime = DateTime.Now;
                command.AnswerText = answer_text;
                addToCommandLog(command);
            }
        }

        /// <summary>
        /// Walks the log from newest to oldest and stops at the first entry that has an answer and
        /// is not in an additional-info state. It returns the oldest entry after that boundary. For
        /// a log of A (answered), B, C, the result is B; an empty log gives null.
        /// </summary>
        private IATCommand getLastCommandForAnswer()
        {
            // ищем последнюю отправленную команду, которая должна получить подтверждение
            IATCommand last_command = null;
            lock (_command_log)
            {
                for (int i = _command_log.Count - 1; i >= 0; i--)
                {
                    IATCommand command = _command_log.ElementAt(i);
                    if (!string.IsNullOrEmpty(command.AnswerText) && (command.CommandState != ATCommandState.ADDITIONAL_INFO_WAIT && command.CommandState != ATCommandState.ADDITIONAL_INFO_WAIT_FINISHED))
                    {
                        break;
                    }
                    last_command = command;
                }
            }
            return last_command;
        }

        /// <summary>
        /// SUCCESS frees the adapter and sends the next command. ANSWER_WAIT and
        /// ADDITIONAL_INFO_WAIT change nothing, and any other state, such as FAILTURE or
        /// ADDITIONAL_INFO_WAIT_FINISHED, goes to onError.
        /// </summary>
        private void checkCommandState(IATCommand command)
        {
            switch (command.CommandState)
            {
                case ATCommandState.SUCCESS:
                    State = ModemAdapterState.READY;
                    sendNextCommand();
                    break;

                case ATCommandState.ANSWER_WAIT:
                    break;

                case ATCommandState.ADDITIONAL_INFO_WAIT:
                    break;

                default:
                    onError();
                    break;
            }
        }

        #endregion

        #region timer functions

        /// <summary>
        /// Runs on the timer thread. The OnTimeOut callback receives null rather than the command;
        /// the repeat logic then runs whether or not a command was found.
        /// </summary>
        private void onTimeOut(object source, ElapsedEventArgs e)
        {
            _time_out_timer.Enabled = false;

            IATCommand cmd = getLastCommandForAnswer();

            if (cmd != null)
            {
                if (cmd.OnTimeOut != null)
                {
                    cmd.OnTimeOut(null);
                }
            }

            checkRepeatCounter();
        }

        private void onError()
        {
            _time_out_timer.Enabled = false;

            checkRepeatCounter();
        }

        /// <summary>
        /// Without a command it just tries the next queued one. With RepeatCount 2, the command is
        /// resent twice as the counter goes from 0 to 1 to 2, and clearing AnswerText keeps it
        /// findable as pending. When the resends are used up, a critical command drops the whole
        /// queue and sends nothing more. A non-critical one only clears the log and continues with
        /// the queue.
        /// </summary>
        private void checkRepeatCounter()
        {
            IATCommand cmd = getLastCommandForAnswer();

            if (cmd == null && State == ModemAdapterState.ANSWER_WAIT)
            {
                cmd = _last_sended_at_command;
            }

            if (cmd == null)
            {
                sendNextCommand();
                return;
            }

            if (cmd.RepeatCount > cmd.RepeatCounterState)
            {
                // увеличиваем счетчик
                cmd.RepeatCounterState++;

                // отчищаем
                cmd.AnswerText = "";

                // повторяем
                sendATCommand(cmd);
            }
            else
            {
                // если команда критическая
                if (cmd.IsCritical)
                {
                    // отчищаем очередь команд
                    clearCommandQueue();
                }
                else
                {
                    lock (_command_log)
                    {
                        _command_log.Clear();
                    }

                    // переводим адаптер в режим готовности
                    State = ModemAdapterState.READY;

                    // отправляем следующую команду
                    sendNextCommand();
                }
            }
        }
        #endregion

        /// <summary>
        /// Keeps only the ten newest entries; older ones are dropped first.
        /// </summary>
        private void addToCommandLog(IATCommand command)
        {
            const int LOG_SIZE = 10;

            if (command == null)
            {
                return;
            }

            lock (_command_log)
            {
                _command_log.Enqueue(command);
                while (_command_log.Count > LOG_SIZE)
                {
                    _command_log.Dequeue();
                }
            }
        }

        protected void lockSendMessages(bool lock_send)
        {
            _is_sending_lock = lock_send;
            if (_is_sending_lock)
            {
                _last_sending_lock_time = DateTime.Now;
            }
        }

        /// <summary>
        /// Outstanding messages are sent minus (acked plus nacked). For example, 8 sent and 2 acked
        /// gives 6, which is over 5, so sending is locked; 5 or fewer unlocks it. All three
        /// counters go back to zero once more than 1,000,000 have been sent and at most 5 are
        /// outstanding.
        /// </summary>
        protected void checkMessageCount()
        {
            int message_counter = _sended_message - (_acked_message + _nacked_message);
            if (message_counter == 0)
            {
                _last_zero_message_counter = DateTime.Now;
            }
            if (message_counter > 5)
            {
                if (!_is_sending_lock)
                {
                    lockSendMessages(true);
                }
            }
            else
            {
                if (_is_sending_lock)
                {
                    lockSendMessages(false);
                }
                if (_sended_message > 1000000)
                {
                    _sended_message = 0;
                    _acked_message = 0;
                    _nacked_message = 0;
                }
            }
        }

        /// <summary>
        /// The queue holds commands not yet sent; the log holds recently sent commands and
        /// unrequested answers in the order they arrived.
        /// </summary>
        private Queue<IATCommand> _command_queue = new Queue<IATCommand>();
        private Queue<IATCommand> _command_log = new Queue<IATCommand>();

        private List<CATCommandMarker> _command_markers = new List<CATCommandMarker>();
        /// <summary>
        /// Received text not yet consumed by a marker match.
        /// </summary>
        private string sb = "";

        /// <summary>
        /// This class itself only ever sets READY and ANSWER_WAIT.
        /// </summary>
        public enum ModemAdapterState
        {
            READY,
            ANSWER_WAIT,
            ERROR,
            NOT_INITIALIZED,
            NOT_ANSWER
        }
    }
}

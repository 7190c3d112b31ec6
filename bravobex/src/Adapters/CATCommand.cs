/*
 * Holds the state of one AT command exchange: the text to send, extra and search text, the
 * received answer, send and answer times, a timeout with its callback, an answer callback, repeat
 * counters, a critical flag and the current state. It only stores these values. Whatever uses it
 * through IATCommand reads and updates them.
 */
using System;

namespace bravobex.Adapters {
    public class CATCommand : IATCommand {
        public CATCommand() {
            // Defaults are a 30 second timeout, not critical and not yet sent. RepeatCount and
            // RepeatCounterState start at 0, and both callbacks start null.
            _time_out = new TimeSpan(0, 0, 30);
            IsCritical = false;
            CommandState = ATCommandState.NOT_SENDED;
        }

        public string CommandText {
            get { return _command_string; } set { _command_string = value; }
        }

        public string AdditionalText { get; set; }

        public string FindSymbolText { get; set; }

        public string AnswerText {
            get { return _answer_string; } set { _answer_string = value; }
        }

        public DateTime SendTime {
            get { return _send_time; } set { _send_time = value; }
        }

        public DateTime AnswerTime {
            get { return _answer_time; } set { _answer_time = value; }
        }

        public TimeSpan TimeOut {
            get { return _time_out; } set { _time_out = value; }
        }

        public Action<object> OnTimeOut {
            get { return _time_out_function; } set { _time_out_function = value; }
        }

        public Action<object> OnAnswer {
            get { return _answer_function; } set { _answer_function = value; }
        }

        public int RepeatCount { get; set; }

        public int RepeatCounterState { get; set; }

        public bool IsCritical { get; set; }

        public ATCommandState CommandState { get; set; }

        /// <summary>
        /// Command and answer text start as empty strings, while AdditionalText and FindSymbolText
        /// start null until assigned.
        /// </summary>
        private string _command_string = "";
        private string _answer_string = "";

        private DateTime _send_time;
        private DateTime _answer_time;

        private TimeSpan _time_out;
        private Action<object> _time_out_function;

        private Action<object> _answer_function;
    } //end of CATCommand class
} //end of bravobex.Adapters

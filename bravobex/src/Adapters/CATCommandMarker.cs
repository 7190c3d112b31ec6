/*
 * Describes a marker string expected in incoming text, how many data characters follow it, and an
 * optional action to run when it is found. The data length is a fixed part set through DataLength
 * plus a variable part that derived markers can compute in updateVariableDataLength.
 * isMessageRelevant uses their sum to decide whether a message is long enough to hold the marker
 * and its data.
 */
using System;

namespace bravobex.Adapters {
    public class CATCommandMarker {
        private Action<object> onFindAction;
        protected int _data_length;
        protected int _variable_data_length;

        public CATCommandMarker(string find_string, int data_lentgh) {
            FindString = find_string;
            DataLength = data_lentgh;
            isInfoMessage = true;
        }

        /// <summary>
        /// The data length is taken from the example's length, so a 4-character example means 4
        /// data characters; a null example throws.
        /// </summary>
        public CATCommandMarker(string find_string, string data_example) {
            FindString = find_string;
            DataLength = data_example.Length;
            isInfoMessage = true;
        }

        public CATCommandMarker(string find_string, string data_example, Action<object> on_find_action) {
            FindString = find_string;
            DataLength = data_example.Length;
            setOnFind(on_find_action);

            isInfoMessage = true;
        }

        public string FindString { get; set; }

        public int StringLength { get { return FindString.Length; } }

        public int DataLength {
            get { return _data_length + _variable_data_length; }
            // Setting a new fixed length also clears any variable part.
            set { _data_length = value; _variable_data_length = 0; }
        }

        public bool isInfoMessage { get; set; }

        public void setOnFind(Action<object> on_find_action) {
            onFindAction = on_find_action;
        }

        public void executeOnFind(object data_string) {
            if (onFindAction != null) onFindAction.Invoke(data_string);
        }

        public virtual void updateVariableDataLength(string msg) {
            _variable_data_length = 0;
        }

        public virtual bool isMessageRelevant(string msg) {
            if (string.IsNullOrEmpty(msg))
                return false;

            // Only length is checked, not whether FindString occurs: a 5-character marker with 4
            // data characters needs a message of at least 9 characters.
            if (msg.Length < (StringLength + _data_length + _variable_data_length))
                return false;

            return true;
        }
    } //end of CATCommandMarker class
} //end of bravobex.Adapters

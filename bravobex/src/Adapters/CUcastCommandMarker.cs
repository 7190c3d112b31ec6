namespace bravobex.Adapters
{
    using System;

    public class CUcastCommandMarker : CATCommandMarker
    {
        /// <summary>
        /// Matches a "\r\nUCAST:" reply with a 16-character address, a comma, a 2-digit hex length,
        /// "=", and then that many data characters.
        /// </summary>
        public CUcastCommandMarker(Action<object> on_find_action)
            : base("\r\nUCAST:", "0000000000000000,00=", on_find_action)
        {
        }

        /// <summary>
        /// Relevant only when the text up to the line end has a comma, then a 2-digit hex length,
        /// "=", and at least that many characters. The length check counts the whole message, not
        /// just the cut line.
        /// </summary>
        public override bool isMessageRelevant(string msg)
        {
            if (string.IsNullOrEmpty(msg))
            {
                return false;
            }
            int msg_length = msg.Length;

            // сообщение должно быть длиннее маркера
            if (msg.Length < StringLength + _data_length + _variable_data_length)
            {
                return false;
            }
            // в секции имени могут быть специальные символы, такие как скобки
            // поэтому мы сначала выделяем подстроку "до конца строки"
            int index_of_new_string = msg.IndexOf("\r\n", StringLength);
            if (index_of_new_string >= 0)
            {
                msg = msg.Substring(0, index_of_new_string + "\r\n".Length);
            }
            // разбиваем строку на два блока, первый будет маркером
            string[] arr = msg.Split(new char[] { ',' }, 2);
            if (arr.Length < 2)
            {
                return false;
            }
            string s = arr[1];
            // проверяем блок с данными
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }
            // убираем ненужные символы, такие как скобки
            s = s.Trim();
            //разбиваем блок данных на два подблока
            arr = s.Split('=');
            //выделяем первый подблок в отдельную строку
            if (arr.Length < 2)
            {
                return false;
            }
            if (string.IsNullOrEmpty(arr[0]))
            {
                return false;
            }

            if (string.IsNullOrEmpty(arr[1]))
            {
                return false;
            }

            // выделяем строку данных из второго подблока
            string io_string = arr[1];
            // проверяем длину первого подблока
            if (arr[0].Length != 2)
            {
                return false;
            }
            //проверяем, что в первом подблоке записана длина строки
            int length = 0;
            try
            {
                // Hex length: for example "0A" means 10 data characters.
                length = int.Parse(arr[0], System.Globalization.NumberStyles.HexNumber);
                //проверяем, что строка, записанная в подблоке достаточно длинна, как заявлено
                if (io_string.Length < length)
                {
                    return false;
                }
                // высчитываем, какая длина строки соответствует блоку данных
                length += 2;
                // проверяем длину сообщения на соответствие
                if (msg_length < StringLength + _data_length + length)
                {
                    return false;
                }
            }
            catch (FormatException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the variable data length from the hex length prefix, capped at the data actually
        /// received, plus 2 for CR LF. It is left at 0 whenever the format does not match.
        /// </summary>
        public override void updateVariableDataLength(string msg)
        {
            _variable_data_length = 0;

            if (string.IsNullOrEmpty(msg))
            {
                return;
            }

            string[] arr = msg.Split(new char[] { ',' }, 2);
            if (arr.Length < 2)
            {
                return;
            }
            string s = arr[1];

            // проверяем блок с данными
            if (string.IsNullOrEmpty(s))
            {
                return;
            }

            // убираем ненужные символы, такие как скобки
            s = s.Trim();

            //разбиваем блок данных на два подблока
            arr = s.Split('=');

            //выделяем первый подблок в отдельную строку
            if (arr.Length < 2)
            {
                return;
            }

            if (string.IsNullOrEmpty(arr[0]))
            {
                return;
            }

            if (string.IsNullOrEmpty(arr[1]))
            {
                return;
            }

            // выделяем строку данных из второго подблока
            string io_string = arr[1];

            // обрезаем строку до конца сообщения
            int index_of_new_string = io_string.IndexOf("\r\n");

            if (index_of_new_string >= 0)
            {
                io_string = io_string.Substring(0, index_of_new_string);
            }

            // проверяем длину первого подблока
            if (arr[0].Length != 2)
            {
                return;
            }

            //проверяем, что в первом подблоке записана длина строки
            try
            {
                _variable_data_length = int.Parse(arr[0], System.Globalization.NumberStyles.HexNumber);
                //проверяем, что строка, записанная в подблоке достаточно длинна, как заявлено
                if (io_string.Length < _variable_data_length)
                {
                    _variable_data_length = io_string.Length;
                }

                // высчитываем, какая длина строки соответствует блоку данных
                _variable_data_length += 2;
            }
            catch (FormatException)
            {
                return;
            }
        }
    }
}

/*
 * Parses a UCAST reply made of a tag, a 16-character EUI, a comma, a two-digit hex length, '=' and
 * the payload, keeping the EUI, the length and exactly that many payload characters.
 */
namespace bravobex.Adapters
{
    using System;

    public class CUCASTDescriptor
    {
        public bool fillFromString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            // зачищаем пробелы в начале и конце строки
            str = str.Trim();

            // проверяем есть ли в строке признак сообщения
            int ind = -1;
            // The tag is searched in the trimmed text; any characters before it are ignored.
            if ((ind = str.IndexOf("UCAST:")) < 0)
            {
                return false;
            }

            // удаляем из строки признак сообщения
            str = str.Substring(ind + ("UCAST:").Length);


            // проверяем результат
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            // разбиваем строку на лексемы
            string[] arr = str.Split(new char[] { ',' }, 2);
            // Splitting into at most two parts keeps any commas inside the payload.
            int count = arr.Length;

            if (count >= 1)
            {
                string s = arr[0];
                if (s != null && s.Length >= 16)
                {
                    // если в строке есть EUI
                    EUI = s.Substring(0, 16);
                }
            }
            // Length and MessageString are reset on every successful tag match, but EUI keeps its
            // old value when the first part is too short.
            Length = 0;
            MessageString = "";
            // работаем со второй лексемой
            if (count >= 2)
            {
                string s = arr[1];
                if (s != null)
                {
                    if (s.Length >= 3)
                    {
                        string s_length = s.Substring(0, 3);
                        // '=' is only searched for in the first three characters, and the length
                        // counts only when exactly two characters come before it. For
                        // "05=HELLO\r\n", Length is 5 and MessageString is "HELLO"; "5=HELLO"
                        // leaves Length at 0.
                        ind = s_length.IndexOf('=');
                        if (ind >= 0)
                        {
                            s_length = s_length.Substring(0, ind);
                            if (s_length.Length == 2)
                            {
                                try
                                {
                                    Length = int.Parse(s_length, System.Globalization.NumberStyles.HexNumber);
                                }
                                catch (ArgumentException)
                                {
                                }
                                catch (OverflowException)
                                {
                                }
                                catch (FormatException)
                                {
                                }
                            }
                            // The payload is taken only if the whole declared length arrived;
                            // otherwise MessageString stays empty while Length keeps the parsed
                            // value.
                            if (Length > 0 && s.Length >= Length + ind + 1)
                            {
                                MessageString = s.Substring(ind + 1, Length);
                            }
                        }
                    }
                }
            }

            return true;
        }

        public string EUI { get; set; }
        public int Length { get; set; }
        public string MessageString { get; set; }
    }
}

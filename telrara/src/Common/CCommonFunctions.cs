using System;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using telrara.Buses;

namespace telrara.Common
{
    /// <summary>
    /// Класс общих функций
    /// </summary>
    public static class CCommonFunctions
    {
        /// <summary>
        /// Конвертирует строку в число double с учетом разделителя целой и дробной части
        /// </summary>
        /// <param name="str">Исходная строка</param>
        /// <param name="value">Значение</param>
        /// <returns>Возвращает результат преобразования</returns>
        public static bool TryStrToDouble(string str, out double value)
        {
            // Both separators are tried, so "1,5" and "1.5" both parse whatever the current
            // culture's decimal separator is.
            if (double.TryParse(str.Replace(",", "."), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                return true;

            // The second try uses the current culture when the first fails; a null str throws
            // before either parse.
            return double.TryParse(str.Replace(".", ","), out value);
        }

        /// <summary>
        /// Получает полное имя файла с учетом AppData и имени приложения
        /// </summary>
        /// <param name="shortFileName">Имя файла</param>
        /// <returns>Полный путь до файла</returns>
        public static string getFullFileNameFromCommonApp(string shortFileName)
        {
            // The file lives at %AppData%\<exe name without extension>\shortFileName, and its
            // parent folder is created on demand.
            string root = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string appName = System.IO.Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);

            string result = Path.Combine(root, appName, shortFileName);

            // GetParent of the full result, so a shortFileName with subfolders such as "cfg\a.xml"
            // also gets "cfg" created.
            string path = Directory.GetParent(result).FullName;
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            return result;
        }

        /// <summary>
        /// Полный путь до файла
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        /// <returns>Кодированый файла в cp1251</returns>
        public static string getEncodedFileName(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                return fileName;

            string path = Path.GetDirectoryName(fileName);
            string file = Path.GetFileName(fileName);

            // The UTF-8 bytes of the name are read back as cp1251 text, so every non-ASCII
            // character becomes two or more characters; only the file name is converted, not the
            // folder.
            byte[] utfBytes = System.Text.Encoding.UTF8.GetBytes(file);

            string correctName = System.Text.Encoding.GetEncoding(1251).GetString(utfBytes);

            // When fileName has no folder, path is empty and the result begins with a backslash.
            return path + "\\" + correctName;
        }

        /// <summary>
        /// Кодирует имя файла из cp1251 в utf8
        /// </summary>
        /// <param name="fileName">Имя файла без пути</param>
        /// <returns>Имя закодированное в utf8</returns>
        public static string getEncodedFileNameWithoutPath(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                return fileName;

            string file = Path.GetFileName(fileName);

            // The same UTF-8-bytes-as-cp1251 conversion as getEncodedFileName, but any folder part
            // is dropped.
            byte[] utfBytes = System.Text.Encoding.UTF8.GetBytes(file);

            string correctName = System.Text.Encoding.GetEncoding(1251).GetString(utfBytes);

            return correctName;
        }

        /// <summary>
        /// Преобразует число типа double в строку
        /// </summary>
        /// <param name="value">Исходное число</param>
        /// <param name="format">Формат вывода</param>
        /// <returns>Вернет строку формата arg = {d.dddddddd}</returns>
        public static string ToDoubleString(double value, string format = "")
        {
            // Invariant culture always prints a dot as the separator, for example 1.5 and never
            // "1,5".
            if (string.IsNullOrWhiteSpace(format))
                return value.ToString(CultureInfo.InvariantCulture);

            return value.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Обрезает или дополняет пробелами строку указанной длины
        /// </summary>
        /// <param name="str">Исходная строка</param>
        /// <param name="length">Требуемая длина</param>
        /// <returns>Обрезанная или дополненная строка</returns>
        public static string getFixedLineString(string str, int length)
        {
            // Null or blank input gives length spaces, so length must not be negative.
            if (string.IsNullOrWhiteSpace(str))
            {
                return new string(' ', length);
            }

            if (str.Length == length)
            {
                return str;
            }
            if (str.Length > length)
            {
                // The end of the string is kept: "abcdef" cut to length 3 gives "def".
                return str.Substring(str.Length - length); //обрезаем слева
            }
            // Shorter strings are padded on the left, so "7" at length 3 becomes "  7".
            return new string(' ', length - str.Length) + str;
        }

        /// <summary>
        /// Получает максимальное значение индекса файла из множества вида "fileName_0001.fl"
        /// </summary>
        /// <param name="fileNames">Множество строк вида fileName_0001.fl</param>
        /// <returns>Максимальный индекс</returns>
        public static int getMaxFileIndex(string[] fileNames)
        {
            // Names with no numeric suffix count as 0, so the result is never below 0; for
            // "a_0001.fl" and "a_0012.fl" it returns 12.
            if (fileNames == null)
                return 0;

            int index = 0;

            foreach (string fileName in fileNames)
            {
                int i = 0;

                string[] strings = Path.GetFileNameWithoutExtension(fileName).Split(new char[] { '_' });
                if (strings.Length > 0)
                {
                    int.TryParse(strings.Last(), out i);

                    if (i > index) index = i;
                }
            }

            return index;
        }

        /// <summary>
        /// Получает индекс ближайшего числа
        /// </summary>
        /// <param name="values">Многство чисел</param>
        /// <param name="value">Число</param>
        /// <returns>Индекс ближайшего числа</returns>
        public static int getNearestIndex(List<double> values, double value)
        {
            // An empty list returns 0, which is not a valid index, so callers must check Count
            // first.
            int resultIndex = 0;
            double d = double.NaN;

            for (int i = 0; i < values.Count; i++)
            {
                // NaN marks that nothing has been taken yet; ties keep the earlier index.
                if (double.IsNaN(d) || (Math.Abs(values[i] - value) < d))
                {
                    resultIndex = i;
                    d = Math.Abs(values[i] - value);
                }
            }

            return resultIndex;
        }

        /// <summary>
        /// Округлят значение до нужного количества значимых цифр
        /// </summary>
        /// <param name="value">Исходное значение</param>
        /// <param name="startDigitsCount">Количество значимых цифр до округления</param>
        /// <returns></returns>
        public static string roundToSignificantString(double value, int startDigitsCount)
        {
            // Formats use the current culture. For startDigitsCount 2, the value 0.004 gives "0"
            // at first, so '#' digits are added until the last digit is not zero, up to 8
            // decimals.
            string format = "0." + new string('#', startDigitsCount);
            string result = value.ToString(format);
            if (result.EndsWith("0"))
                for (int i = startDigitsCount; i < 8; i++)
                {
                    format += "#";
                    result = value.ToString(format);

                    if (!result.EndsWith("0"))
                        break;
                }
            return result;
        }

        /// <summary>
        /// Проценты между двумя значениями для цветовой шкалы
        /// </summary>
        /// <param name="min">Нижнее значения</param>
        /// <param name="max">Верхняя граница</param>
        /// <param name="value">Значения</param>
        /// <returns>Процент, где 0 - соответствует нижней границе, 1 - верхней, соответственно</returns>
        public static double getPercent(double min, double max, double value)
        {
            if (value < min)
                return 0;

            if (value > max)
                return 1;

            // Checked after the range tests, so when min equals max the result is 0 unless value
            // is above max.
            if (Math.Abs(max - min) < double.Epsilon)
                return 0;

            double per = (value - min) / (max - min);

            if (per < 0) per = 0;
            if (per > 1) per = 1;

            return per;
        }

        /// <summary>
        /// Получает переметод цвета для цветовой шкалы 
        /// </summary>
        /// <param name="startColor">Начальный цвет</param>
        /// <param name="endColor">Конечный</param>
        /// <param name="percent">Процент перехода</param>
        /// <returns></returns>
        public static Color getGradient(Color startColor, Color endColor, double percent)
        {
            // With percent 0.5 from R=0 to R=255, R is 127, because the cast truncates. Percent
            // must stay between 0 and 1, or the byte cast wraps around.
            byte A = (byte)(startColor.A + (endColor.A - startColor.A) * percent);
            byte R = (byte)(startColor.R + (endColor.R - startColor.R) * percent);
            byte G = (byte)(startColor.G + (endColor.G - startColor.G) * percent);
            byte B = (byte)(startColor.B + (endColor.B - startColor.B) * percent);

            return Color.FromArgb(A, R, G, B);
        }
    }
}

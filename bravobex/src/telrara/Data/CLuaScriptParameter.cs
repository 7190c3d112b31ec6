using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using telrara.Objects;
using System.Text.RegularExpressions;

namespace telrara.Data
{
    /// <summary>
    /// Параметры скрипта вычисляемых выражений.
    /// </summary>
    public class CLuaScriptParameter
    {
        /// <summary>
        /// Имя параметра.
        /// </summary>
        /// <value>
        /// Имя параметра.
        /// </value>
        public string Name; // Имя параметра [определяется проструктурой вычисляемого выражения, ее определяет пользователь]
        /// <summary>
        /// Владелец определения дескриптора.
        /// </summary>
        public object DescriptionOwner;
        /// <summary>
        /// Имя дескриптра.
        /// </summary>
        public string DescriptorOwnerName;
        /// <summary>
        /// UID источника записей.
        /// </summary>
        public string UID;
        /// <summary>
        /// Имя производного параметра.
        /// </summary>
        public string ValueParameterName;
        /// <summary>
        /// Имя дескриптора.
        /// </summary>
        public string Symbol;
        /// <summary>
        /// Запись данных.
        /// </summary>
        public IDataRecord DataRecord;
        /// <summary>
        /// Значение параметра.
        /// </summary>
        public object Value; // значение строки [CLuaScriptParameter] определяется при вычислении скрипта
    }

    /// <summary>
    /// Класс-помощник для вычисления значений в Lua-скриптах.
    /// </summary>
    public static class CScriptCalculationsHelper
    {
        /// <summary>A character that can stand in a name, as a class for a regular expression.</summary>
        private const string NameCharacter = "[A-Za-z0-9_ƐͰ-Ͽ]";

        /// <summary>
        /// Подготовка скрипта к вычислениям.
        /// </summary>
        /// <param name="script">Cкрипт.</param>
        /// <param name="lua_string_parameters">Список со всеми строками параметров.</param>
        /// <param name="objects">Объекты.</param>
        /// <returns>Измененный скрипт.</returns>
        public static string preprocessCalculationScript(string script, Dictionary<string, CLuaScriptParameter> lua_string_parameters, List<IObject> objects)
        {
            // Empty or whitespace-only scripts come back unchanged and add nothing to the
            // parameter dictionary.
            if (string.IsNullOrWhiteSpace(script))
            {
                return script;
            }

            int new_param_idx = 0;
            // Matches arrive longest first, so a long symbol is replaced before any shorter symbol
            // that is a substring of it; for example "ab12" is handled before "ab", otherwise "ab"
            // would corrupt "ab12".
            foreach (string match in GetParametersFromScript(script))
            {             
                string obj_name = "";
                string par_symbol = match;

                if (!string.IsNullOrEmpty(par_symbol))
                {
                    // Quotes are part of the regex character set, so a quoted symbol such as
                    // "\"T1\"" is stripped to T1 before classification, while the original match
                    // text is still used for replacement.
                    par_symbol = par_symbol.Trim('"');
                    if (!string.IsNullOrEmpty(par_symbol))
                    {
                        // The symbol is passed by ref so a prefix could be split off into
                        // obj_name; as written the whole symbol is returned as the object name.
                        obj_name = GetObjectNameFromParameterSymbol(ref par_symbol);
                        bool is_param = IsParameter(par_symbol);
                        bool is_coeff = IsCoefficient(par_symbol);
                        // определяем объект, входящий в параметр
                        IObject obj = GetObjectFromName(obj_name, objects);
                        // Classification order matters: a "$" prefix wins over "&", and only
                        // unprefixed symbols reach the descriptor check.
                        if (is_param)
                        {
                            replaceUserParameter(match, GetParameterSymbol(par_symbol), ref script);
                        }
                        else if (is_coeff)
                        {
                            replaceCoefficient(obj, match, GetCoefficientSymbol(par_symbol), ref script);
                        }
                        else if (!isDescriptorExists(par_symbol, obj))
                        {
                            // A symbol that is not a descriptor is kept as literal script text
                            // when either a coefficient value or a user parameter value is
                            // substituted for it.
                            if (replaceCoefficient(obj, match, par_symbol, ref script) || !replaceUserParameter(match, par_symbol, ref script))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // Generated names run _p_0, _p_1 and so on within one call; the
                            // dictionary Add throws if the caller passes a dictionary that already
                            // holds these keys from an earlier call.
                            string par_name = "_p_" + (new_param_idx++);
                            CLuaScriptParameter ss = new CLuaScriptParameter {
                                Name = par_name,
                                DescriptorOwnerName = obj_name,
                                Symbol = par_symbol,
                                DescriptionOwner = obj
                            };
                            // Every occurrence of the match is replaced, so a symbol repeated in
                            // the script maps to a single _p_N entry only when the same match
                            // text is not met again.
                            script = replaceSymbol(script, match, par_name);
                            // UID and ValueParameterName are not set here; updateParameterValues
                            // finds no group for a parameter until the caller fills in UID.
                            lua_string_parameters.Add(par_name, ss);
                        }
                    }
                }
            }

            return script;
        }

        /// <summary>
        /// Извлечение объекта из списка объектов по имени.
        /// </summary>
        /// <param name="object_name">Имя.</param>
        /// <param name="objects">Список объектов.</param>
        /// <returns>Интересующий объект.</returns>
        public static IObject GetObjectFromName(string object_name, List<IObject> objects)
        {
            IObject result = null;
            // A blank name selects the default object, which is the first entry or the object
            // linked to it, rather than failing.
            if (string.IsNullOrWhiteSpace(object_name))
            {
                result = getDefaultObject(objects);
            }
            else
            {
                result = getObjectByName(object_name, objects);
            }
            
            return result;
        }

        /// <summary>
        /// Проверка, является ли параметр с именем [parameter_symbol] ссылкой на результат кэфициента.
        /// </summary>
        /// <param name="parameter_symbol">Имя параметра.</param>
        /// <returns>true, если ссылка на результат кэфициента.</returns>
        public static bool IsCoefficient(string parameter_symbol)
        {
            // Throws NullReferenceException on a null symbol; callers pass only non-empty strings.
            return parameter_symbol.StartsWith("&");
        }

        /// <summary>
        /// Получить имя параметра [parameter_symbol] ссылки на результат кэфициента.
        /// </summary>
        /// <param name="parameter_symbol">Имя параметра.</param>
        /// <returns>Имя параметра ссылки на результат кэфициента.</returns>
        public static string GetCoefficientSymbol(string parameter_symbol)
        {
            return parameter_symbol.TrimStart('&');
        }

        /// <summary>
        /// Проверка, является ли параметр с именем [parameter_symbol] параметром - ссылкой.
        /// </summary>
        /// <param name="parameter_symbol">Имя параметра.</param>
        /// <returns>true, если параметр является ссылкой.</returns>
        public static bool IsParameter(string parameter_symbol)
        {
            return parameter_symbol.StartsWith("$");
        }

        /// <summary>
        /// Получить имя параметра [parameter_symbol] ссылки на параметр.
        /// </summary>
        /// <param name="parameter_symbol">Имя параметра.</param>
        /// <returns>Имя параметра ссылки на параметр.</returns>
        public static string GetParameterSymbol(string parameter_symbol)
        {
            return parameter_symbol.TrimStart('$');
        }

        /// <summary>
        /// Получить приставки объекта из дескриптора вычисляемой величины.
        /// </summary>
        /// <param name="parameter_symbol">Ссылка на редактируемый объект, содержащий символ объекта.</param>
        /// <returns>Дескриптор из объекта без префикса.</returns>
        public static string GetObjectNameFromParameterSymbol(ref string parameter_symbol)
        {
            string result = parameter_symbol;
            return result;
        }

        /// <summary>
        /// Получить из вычисляемого выражения список параметров.
        /// </summary>
        /// <param name="script">Вычисляемое выражение.</param>
        /// <returns>Список параметров.</returns>
        public static List<string> GetParametersFromScript(string script)
        {
            // Symbols may start with "$", "&", Latin letters, the Greek block or quotes, and may
            // carry digits, one dot path segment and one trailing character that is not an
            // operator or space.
            Regex reg = new Regex(@"[$&A-Za-zƐͰ-Ͽ""]+[0-9]*[.]*[A-Za-z0-9ƐͰ-Ͽ""]*[^^+-/*//() ]?");
            MatchCollection matches = reg.Matches(script);

            // Сортируем параметры по длине. Чтобы не заменить неправильную часть имени параметров, 
            // будем вычислять значения от длинных имен параметров к более коротким
            List<string> result = new List<string>();
            foreach (var match in matches)
            {
                // Lua library calls such as "math.sin" match the pattern too and are skipped, so
                // they are never taken for parameters.
                if (match != null && !string.IsNullOrWhiteSpace(match.ToString()) &&
                    !match.ToString().StartsWith("math."))
                {
                    result.Add(match.ToString());
                }
            }
            // The sort is by descending length and then descending ordinal text, which keeps the
            // substitution order deterministic.
            result.Sort(compariseStringsbyLength);

            return result;
        }

        /// <summary>
        /// Обновление значений параметров данными записи.
        /// </summary>
        /// <param name="uid_grouped_records">Список всех записей, сгруппированных по UID.</param>
        /// <param name="lua_script_parameters">Список параметров скрипта Lua.</param>
        /// <param name="measure_time">Время измерения.</param>
        public static void updateParameterValues(IEnumerable<IGrouping<string, IDataRecord> > uid_grouped_records,
                                           Dictionary<string, CLuaScriptParameter> lua_script_parameters,
                                           DateTime measure_time)
        {
            foreach (var pair in lua_script_parameters)
            {
                CLuaScriptParameter lua_par = pair.Value;
                // A parameter with no matching UID group keeps its previous Value, or null, which
                // createResultScript then omits.
                IGrouping<string, IDataRecord> gr = uid_grouped_records.FirstOrDefault(g => g.Key == lua_par.UID);
                if (gr != null)
                {
                    // вычисляем запись со временем, не большим чем measure_time и ближайшую из всей группы записей
                    // объекта, который соответствует параметру скрипта
                    Tuple<IDataRecord, IDataRecord> old_and_new = getRecordByTime(gr, measure_time);
                    if (old_and_new != null)
                    {
                        string value_parameter_name = lua_par.ValueParameterName; // имя of [ValueParameter]
                        // интерполяция
                        double val = interpolateValues(old_and_new.Item1, old_and_new.Item2, measure_time, value_parameter_name);
                        lua_par.Value = val;
                    }
                }
            }
        }

        /// <summary>
        /// Создание результирующего скрипта.
        /// </summary>
        /// <param name="script">Скрипт.</param>
        /// <param name="lua_script_parameters">Список параметров скрипта Lua.</param>
        /// <returns>Результирующий скрипт.</returns>
        public static string createResultScript(string script, Dictionary<string, CLuaScriptParameter> lua_script_parameters)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var pair in lua_script_parameters)
            {
                object vv = pair.Value.Value;
                if (vv != null)
                {
                    // Values are converted with the current culture, so a decimal comma becomes
                    // the dot that Lua expects; for example "3,5" becomes "3.5".
                    string val = vv.ToString().Replace(",", ".");
                    sb.Append(pair.Key + "=" + val + "\n");
                }
            }

            // A decimal comma in the script itself, a comma between digits that follow no name, is
            // also turned into a dot; a comma that separates arguments stays.
            sb.Append("result=" + Regex.Replace(script, "(?<!" + NameCharacter + ")([0-9]+),(?=[0-9])", "$1.") + "\n");
            return sb.ToString();
        }

        /// <summary>
        /// Замена параметра-коэффициента.
        /// </summary>
        /// <param name="obj">Объект.</param>
        /// <param name="match">Полный параметр с учетом префикса.</param>
        /// <param name="parameter_name">Символ параметра без префикса.</param>
        /// <param name="script">Строка со скриптом.</param>
        /// <returns>Произошла ли замена.</returns>
        private static bool replaceCoefficient(IObject obj,
                                               string match,
                                               string parameter_name,
                                               ref string script)
        {
            string val = GetCoefficientValue(parameter_name, obj);
            if (string.IsNullOrEmpty(val))
            {
                return false;
            }

            // Replaces every occurrence of the full match, prefix included, with the literal value
            // text.
            script = replaceSymbol(script, match, val);
            return true;
        }

        /// <summary>
        /// Replaces every occurrence of the match that does not stand inside a longer name, so a
        /// symbol such as p leaves a generated name such as _p_0 as it is.
        /// </summary>
        private static string replaceSymbol(string script, string match, string value)
        {
            // A position between two name characters lies inside a name.
            const string edge = "(?<!" + NameCharacter + "(?=" + NameCharacter + "))";
            return Regex.Replace(script, edge + Regex.Escape(match) + edge, m => value);
        }

        /// <summary>
        /// Извлечь значение параметра - коэффициента.
        /// </summary>
        /// <param name="parameter_name">Имя параметра.</param>
        /// <param name="obj">Объект.</param>
        /// <returns>Значение параметра.</returns>
        public static string GetCoefficientValue(string parameter_name, IObject obj)
        {
            return "";
        }

        /// <summary>
        /// Замена конкретного параметра в скрипте.
        /// </summary>
        /// <param name="match">Параметр полностью.</param>
        /// <param name="parameter_name">Имя параметра.</param>
        /// <param name="script">Скрипт.</param>
        /// <returns>Произошла ли замена.</returns>
        private static bool replaceUserParameter(string match, string parameter_name, ref string script)
        {
            double val = GetUserParameterValue(parameter_name);
            if (double.IsNaN(val))
            {
                return false;
            }

            // The float cast drops precision, and ToString uses the current culture, so a comma
            // may appear here that createResultScript later converts.
            script = replaceSymbol(script, match, ((float)val).ToString());
            return true;
        }

        /// <summary>
        /// Извлечь значение предустановленного параметра.
        /// </summary>
        /// <param name="parameter_name">Имя параметра.</param>
        /// <returns>Значение.</returns>
        public static double GetUserParameterValue(string parameter_name)
        {
            return 0;
        }

        /// <summary>
        /// Проверка на существование дескриптора объекта.
        /// </summary>
        /// <param name="parameter">Символ дескриптора.</param>
        /// <param name="obj">Объект.</param>
        /// <returns>Результат проверки.</returns>
        public static bool isDescriptorExists(string parameter, IObject obj)
        {
            return true;
        }

        /// <summary>
        /// Извлечь устройство по умолчанию.
        /// </summary>
        /// <param name="objects">Множество объектов.</param>
        /// <returns>Устройство по умолчанию.</returns>
        private static IObject getDefaultObject(List<IObject> objects)
        {
            if (objects == null || objects.Count == 0)
            {
                return null;
            }

            IObject result = objects.First();
            // A data source in the first slot stands for its linked device, so that device is
            // returned instead of the source.
            if (result is bravobex.Objects.IDataSource)
            {
                bravobex.Objects.IDataSource ds = result as bravobex.Objects.IDataSource;
                if (ds != null) result = ds.LinkedObject;
            }

            return result;
        }

        /// <summary>
        /// Извлечь объект по имени.
        /// </summary>
        /// <param name="object_name">Имя объекта.</param>
        /// <param name="objects">Список объектов в мне котором ищем.</param>
        /// <returns>Объект с искомым именем.</returns>
        private static IObject getObjectByName(string object_name, List<IObject> objects)
        {
            if (string.IsNullOrWhiteSpace(object_name))
            {
                return null;
            }

            if (objects == null)
            {
                return null;
            }

            IObject result = null;
            int order = 0;
            // "I" alone means the default object; "I<n>" picks the data source whose Order equals
            // n and returns its linked object.
            if (object_name == "I")
            {
                result = getDefaultObject(objects);
            }
            else if (object_name.StartsWith("I") && int.TryParse(object_name.Substring(1), out order))
            {
                // определяем по индексу
                if (objects != null)
                {
                    result = objects
                        .FirstOrDefault(obj => obj is bravobex.Objects.IDataSource && ((obj as telrara.Objects.IOrderedObject).Order == order));
                    if (result != null)
                        result = (result as bravobex.Objects.IDataSource).LinkedObject;
                }
            }
            else if (objects != null)
            {
                // по имени
                result = objects
                    .FirstOrDefault(obj => obj.getName() == object_name);
            }

            return result;
        }

        /// <summary>
        /// Интерполяция - получение значения на основе левого и правого значения по расстоянию до них по времени.
        /// </summary>
        /// <param name="left_record">Левая запись.</param>
        /// <param name="right_record">Правая запись.</param>
        /// <param name="measure_time">Время измерения.</param>
        /// <param name="parameter_name">Имя параметра.</param>
        /// <returns>Интерполированное значение.</returns>
        private static double interpolateValues(IDataRecord left_record, IDataRecord right_record, DateTime measure_time,
                                                string parameter_name)
        {
            if (left_record == null && right_record == null)
            {
                return 0.0;
            }

            double left_value = (left_record != null) ? left_record.Value : double.NaN;
            double right_value = (right_record != null) ? right_record.Value : double.NaN;
            // Returns 0 when the available side is NaN; when the left value is NaN the right value
            // decides.
            if (double.IsNaN(!double.IsNaN(left_value) ? left_value : right_value))
            {
                return 0.0;
            }

            float perc = 0.0f;
            if (left_record != null && right_record != null)
            {
                // linear interpolation
                long range = (right_record.MeasureTime - left_record.MeasureTime).Ticks;
                long span = (measure_time - left_record.MeasureTime).Ticks;
                // Equal timestamps give range 0, so perc stays 0 and the left value is used; the
                // division by zero is avoided.
                if (range > 0)
                {
                    // Example: left at 10:00 with value 2, right at 10:10 with value 6, measure at
                    // 10:05 gives perc 0.5 and result 4.
                    perc = (float)span / (float)range;
                }
            }

            double result = 0.0;
            if (double.IsNaN(right_value) )
            {
                result = left_value;
            }
            else if (double.IsNaN(left_value))
            {
                result = right_value;
            }
            else
            {
                result = left_value + (right_value - left_value) * perc;
            }

            return result;
        }

        /// <summary>
        /// Определить значения записи по ее времени: fetch two records, one is highest right (greater) and one is smallest left (lower)
        /// </summary>
        /// <param name="uid_group">Группа данных.</param>
        /// <param name="measure_time">Время измерения.</param>
        /// <returns>Запись.</returns>
        public static Tuple<IDataRecord, IDataRecord> getRecordByTime(IEnumerable<IDataRecord> uid_group, DateTime measure_time)
        {    
            IDataRecord old_record = null;
            IDataRecord new_record = null;
            List<IDataRecord> records = uid_group.ToList();
            IDataRecord key_record = new CDataRecord { MeasureTime = measure_time };
            // BinarySearch needs the group sorted ascending by MeasureTime; an unsorted group
            // gives arbitrary neighbours.
            int idx = records.BinarySearch(key_record, new DataRecordMeasureTimeComparer()); 
                // compare only by MeasureTime
            if (idx < 0)
            {
                // A negative result is the bitwise complement of the insertion point, so idx
                // becomes the first record later than measure_time.
                idx = -idx - 1;
            }

            // On an exact hit, old is the record before the hit and new is the hit itself, so
            // interpolation returns the hit's value.
            if (idx > 0 && (idx - 1) < records.Count)
            {
                old_record = records[idx - 1];
            }
            
            if (idx < records.Count)
            {
                new_record = records[idx];
            }
            
            return new Tuple<IDataRecord, IDataRecord>(old_record, new_record);
        }

        /// <summary>
        /// Сравнение двух строк по длине.
        /// </summary>
        /// <param name="x">Первая строка.</param>
        /// <param name="y">Вторая строка.</param>
        /// <returns>Результат проверки.</returns>
        private static int compariseStringsbyLength(string x, string y)
        {
            if (x == null && y == null)
            {
                return 0;
            }
            else if (x == null && y != null)
            {
                // Null strings sort after all non-null strings.
                return 1;
            }
            else if (x != null && y == null)
            {
                return -1;
            }
            else
            {
                int result = y.Length.CompareTo(x.Length);
                if (result != 0)
                {
                    return result;
                }
                else
                {
                    return y.CompareTo(x);
                }
            }
        }
    } // of [CScriptCalculationsHelper]

    /// <summary>
    /// Класс компаратора записей данных по времени измерения.
    /// </summary>
    public class DataRecordMeasureTimeComparer : IComparer<IDataRecord>
    {
        /// <summary>
        /// Сравнение записей по времени измерения.
        /// </summary>
        /// <param name="x">Первая запись.</param>
        /// <param name="y">Вторая запись.</param>
        /// <returns>Результат проверки.</returns>
        public int Compare(IDataRecord x, IDataRecord y)
        {
            if (x == null && y == null)
            {
                return 0;
            }
            else if (x == null && y != null)
            {
                // Nulls sort first, the opposite of compariseStringsbyLength.
                return -1;
            }
            else if (x != null && y == null)
            {
                return 1;
            }
            else
            {
                return x.MeasureTime.CompareTo(y.MeasureTime);
            }
        }
    }
}

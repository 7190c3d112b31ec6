/*
 * Loads translated strings from XML .lng files in a Languages folder beside the executable and
 * looks them up by key. initialize scans the folder once and builds a table from culture name to
 * file, taking each name from the file's first "sections" element. It then loads the strings for
 * the default culture, and changeLocalization reloads them for another culture. getL reads the
 * shared string table left by the last load. setDefaultCulture takes effect only if it is called
 * before initialize or before a culture switch that falls back to the default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace telrara.Buses
{
    /// <summary>
    /// Шина локализации, локадизцует приложения на нужный язык
    /// </summary>
    public static class LocalizerBus
    {
        /// <summary>
        /// Culture loaded when the requested culture has no .lng file in the table.
        /// </summary>
        private static string _defaultCultureName = "ru-RU"; ///<Культура по умолчанию
        /// <summary>
        /// Maps a culture name such as "ru-RU" to the full path of its .lng file; when two files
        /// declare the same name, the first one found is kept.
        /// </summary>
        private static IDictionary<string, string> _cultureTable = new Dictionary<string, string>(); ///<Таблица культур
        /// <summary>
        /// Key-to-text table for the currently loaded culture only; each successful load clears and
        /// refills it.
        /// </summary>
        private static IDictionary<string, string> _resourseList = new Dictionary<string, string>(); ///<Ресурсы
        private static CultureInfo _currentCultureInfo = null; ///<Информация о текущей культуре

        /// <summary>
        /// Устанавливает параметры определения по умолчанию
        /// </summary>
        /// <param name="defaultCultureName">Имя культуры</param>
        public static void setDefaultCulture(string defaultCultureName)
        {
            _defaultCultureName = defaultCultureName;
        }

        /// <summary>
        /// Инициализация локализатора
        /// </summary>
        public static void initialize()
        {
            loadCultures();
            // Must be set before loadLocalization, which reads its Name; the CultureInfo
            // constructor throws on an unknown culture name.
            _currentCultureInfo = new CultureInfo(_defaultCultureName);
            loadLocalization();
        }

        /// <summary>
        /// Смена локализации
        /// </summary>
        /// <param name="cultureName">Имя культуры</param>
        public static void changeLocalization(string cultureName)
        {
            // Any name CultureInfo accepts is allowed here; if no file was found for it,
            // loadLocalization switches back to the default culture.
            _currentCultureInfo = new CultureInfo(cultureName);
            loadLocalization();
        }

        /// <summary>
        /// Получает запись по ключу
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <returns>Значение</returns>
        public static string getL(string key)
        {
            if (string.IsNullOrEmpty(key))
                return "";

            // A missing key returns the key itself, so untranslated text shows its key instead of
            // a blank.
            if (!_resourseList.ContainsKey(key))
            {
                return key;
            }
            else return _resourseList[key];
        }

        /// <summary>
		/// Загрузка ресурсных файлов
		/// </summary>
		private static void loadCultures()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory + @"Languages\";

            if (!Directory.Exists(folder))
            {
                ErrorBus.addError(Info.MessagePriority.MESSAGE_PRIORITY_WARNING, "LocalizeBus. Languages\\ directory not found.");
                return;
            }

            // Only *.lng files directly in the folder are listed; subfolders are not searched.
            string[] files = Directory.GetFiles(folder, "*.lng");

            foreach (string file in files)
            {
                string cultureName = getCultureName(file);

                // A file whose name could not be read gives an empty string and is skipped.
                if (cultureName != null && !cultureName.Equals(string.Empty) && !_cultureTable.ContainsKey(cultureName))
                    _cultureTable.Add(cultureName, file);
            }
        }

        /// <summary>
		/// Определение имени культуры, из файла
		/// </summary>
		/// <param name="fileName">Имя файла</param>
		/// <returns></returns>
		private static string getCultureName(string fileName)
        {
            XmlTextReader reader = null;

            try
            {
                NameTable nt = new System.Xml.NameTable();
                reader = new XmlTextReader(File.OpenText(fileName), nt);
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                reader.XmlResolver = null;

                while (reader.Read())
                {
                    // Returns at the first "sections" start element that has attributes. If
                    // "language" is absent, GetAttribute gives null, Trim throws, and the catch
                    // below logs a warning and returns an empty name.
                    if (reader.IsStartElement() && reader.LocalName.Equals("sections") && reader.HasAttributes)
                    {
                        return reader.GetAttribute("language").Trim();
                    }
                }
            }
            catch (Exception e)
            {
                ErrorBus.addError(Info.MessagePriority.MESSAGE_PRIORITY_WARNING, "LocalizeBus. File reading error. Message: " + e.Message);
            }
            finally
            {
                // Runs on the early return and after an exception, so the file handle is released
                // in every case.
                if (reader != null)
                    reader.Close();
            }

            return string.Empty;
        }

        /// <summary>
		/// Загружает информацию о локалихации из файла ресурсов
		/// </summary>
		private static void loadLocalization()
        {
            // A culture with no file falls back to the default, so a later getL still has strings
            // to return.
            if (!_cultureTable.ContainsKey(_currentCultureInfo.Name))
            {
                _currentCultureInfo = new CultureInfo(_defaultCultureName);
            }

            if (!File.Exists(_cultureTable[_currentCultureInfo.Name]))
                return;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(_cultureTable[_currentCultureInfo.Name]);
            // Cleared only after doc.Load succeeds, so a file that fails to parse leaves the
            // previous strings in place.
            _resourseList.Clear();

            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element && node.LocalName.Equals("section"))
                {
                    XmlElement element = (XmlElement)node;
                    string sectionName = element.GetAttribute("name");

                    foreach (XmlNode nodeChild in element.ChildNodes)
                    {
                        if (nodeChild.NodeType == XmlNodeType.Element && nodeChild.LocalName.Equals("data"))
                        {
                            XmlElement elementChild = (XmlElement)nodeChild;
                            if (elementChild.HasAttribute("name"))
                            {
                                // The key is the "name" attribute alone, not combined with the
                                // section name, so a repeated name in a later section overwrites
                                // the earlier text.
                                _resourseList[elementChild.GetAttribute("name")] = elementChild.InnerText;
                            }
                        }
                    }
                }
            }
        }
    }
}

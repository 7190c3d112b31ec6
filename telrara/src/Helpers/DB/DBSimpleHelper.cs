/*
 * Reads a tab-separated text table into a name-to-value dictionary. A copy with the same file name
 * in an RU or EN subfolder beside the file is preferred when one exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using telrara.Buses;
using telrara.Common;

namespace telrara.Helpers.DB
{
    /// <summary>
    /// Класс простейшего хелпера DB.
    /// </summary>
    public static class DBSimpleHelper
    {
        //! Метод читает из таблицы DB3 пары "имя - значение".
        public static Dictionary<string, double> getDB3Col(string file)
        {
            Dictionary<string, double> vals = new Dictionary<string, double>();
            try
            {
                string fileDir = Path.GetDirectoryName(file);
                string fileName = Path.GetFileName(file);
                string sCurrentCurlture = ConfigBus.getParameter<string>("CultureName", "ru-RU");
                string LANG = "RU";
                // Any culture name containing "en" selects EN, every other name RU; without the
                // setting the name is "ru-RU".
                if (sCurrentCurlture.Contains("en"))
                {
                    LANG = "EN";
                }

                var LANGFile = fileDir + "\\" + LANG + "\\" + fileName;

                if (File.Exists(LANGFile))
                {
                    file = LANGFile;
                }

                foreach (var line in File.ReadAllLines(file))
                {
                    // Lines starting with ';' are comments; an empty line gives '\0' here and is
                    // dropped later, since it splits into one part.
                    if (line.FirstOrDefault() == ';')
                    {
                        continue;
                    }

                    var parts = line.Split(new[] { '\t' });
                    // Only lines with exactly three columns count; the third is not used, and a
                    // second column that does not parse is skipped.
                    if (parts.Length == 3)
                    {
                        string name = parts[0];
                        double val;
                        if (CCommonFunctions.TryStrToDouble(parts[1], out val))
                        {
                            // A repeated name makes Add throw, and the catch below then returns
                            // only the pairs read so far; a missing file yields an empty
                            // dictionary.
                            vals.Add(name, val);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return vals;
        }
    }
}

using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace bravobex.FTP
{
    /// <summary>
    /// Разбор строки ответа FTP-команды LIST: формат Unix (ls -l) и формат Windows/IIS (DOS).
    /// Parses one line of an FTP LIST reply, in the Unix (ls -l) or the Windows/IIS (DOS) format.
    /// </summary>
    public static class FTPLineParser
    {
        //! drwxr-xr-x 2 owner group 4096 Jan 10 12:34 name  (group may be missing)
        private static readonly Regex _unix_line = new Regex(
            @"^(?<type>[-dlbcps])\S{9,10}\s+\d+\s+\S+(\s+\S+)?\s+(?<size>\d+)\s+(?<month>[A-Za-z]{3})\s+(?<day>\d{1,2})\s+(?<time>\d{1,2}:\d{2}|\d{4})\s+(?<name>.+)$");

        //! 01-10-23  12:34PM  <DIR>  name   |   01-10-23  12:34PM  1234 name
        private static readonly Regex _dos_line = new Regex(
            @"^(?<date>\d{2}-\d{2}-\d{2,4})\s+(?<time>\d{1,2}:\d{2}\s*([AaPp][Mm])?)\s+(?<dir><DIR>|(?<size>\d+))\s+(?<name>.+)$");

        /// <summary>
        /// Возвращает null, если строка не в одном из двух форматов (например, "total 12").
        /// Returns null when the line is in neither format (e.g. "total 12").
        /// </summary>
        public static FTPLineResult Parse(string line)
        {
            if (string.IsNullOrWhiteSpace(line))
                return null;
            line = line.Trim();

            Match m = _unix_line.Match(line);
            if (m.Success)
            {
                FTPLineResult result = new FTPLineResult();
                result.IsDirectory = m.Groups["type"].Value == "d";
                result.Size = long.Parse(m.Groups["size"].Value, CultureInfo.InvariantCulture);
                string name = m.Groups["name"].Value;
                // символьная ссылка: "name -> target"
                int arrow = (m.Groups["type"].Value == "l") ? name.IndexOf(" -> ") : -1;
                result.Name = (arrow > 0) ? name.Substring(0, arrow) : name;
                result.DateTime = parseUnixDate(m.Groups["month"].Value, m.Groups["day"].Value, m.Groups["time"].Value);
                return result;
            }

            m = _dos_line.Match(line);
            if (m.Success)
            {
                FTPLineResult result = new FTPLineResult();
                result.IsDirectory = m.Groups["dir"].Value == "<DIR>";
                result.Size = result.IsDirectory ? 0 : long.Parse(m.Groups["size"].Value, CultureInfo.InvariantCulture);
                result.Name = m.Groups["name"].Value;
                DateTime date;
                string[] formats = { "MM-dd-yy h:mmtt", "MM-dd-yyyy h:mmtt", "MM-dd-yy H:mm", "MM-dd-yyyy H:mm" };
                string text = m.Groups["date"].Value + " " + m.Groups["time"].Value.Replace(" ", "").ToUpperInvariant();
                if (DateTime.TryParseExact(text, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    result.DateTime = date;
                return result;
            }

            return null;
        }

        /// <summary>
        /// "Jan 10 12:34" - текущий год (или прошлый, если дата получается в будущем); "Jan 10 2023" - 00:00.
        /// "Jan 10 12:34" is in the current year, or the last one when that date would be ahead;
        /// "Jan 10 2023" is at midnight.
        /// </summary>
        private static DateTime parseUnixDate(string month, string day, string time_or_year)
        {
            DateTime date;
            if (time_or_year.Contains(":"))
            {
                int year = DateTime.Now.Year;
                string text = month + " " + day + " " + year + " " + time_or_year;
                if (!DateTime.TryParseExact(text, "MMM d yyyy H:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    return DateTime.MinValue;
                if (date > DateTime.Now.AddDays(1))
                    date = date.AddYears(-1);
                return date;
            }

            if (!DateTime.TryParseExact(month + " " + day + " " + time_or_year, "MMM d yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return DateTime.MinValue;
            return date;
        }
    }
}

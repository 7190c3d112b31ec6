/*
 * Builds diagnostic records from a timestamp, a fixed sender label, the priority and the message
 * text. writeToFile appends one such record per call as a line in a text file, opening and closing
 * the file each time.
 */
using System;
using System.IO;
using System.Text;
using telrara.Info;

namespace telrara.Buses
{
    /// <summary>
    /// Шина логов, позволяет собрать и вывести их, для диагностики приложения
    /// </summary>
    public static class LogBus
    {
        /// <summary>
        /// Добаляет запись
        /// </summary>
        /// <param name="priority">Приоритет</param>
        /// <param name="message">Сообщение</param>
        public static void addRecord(MessagePriority priority, string message)
        {
        }

        private static void writeToConsole(MessagePriority priority, string message)
        {
            // A record reads like "<local time> Sender: ErrorBus Priority:
            // MESSAGE_PRIORITY_WARNING Message: text", with the time in the current culture's
            // format.
            StringBuilder recordstring = new StringBuilder(DateTime.Now.ToString() + " ");
            recordstring.Append("Sender: ErrorBus ");
            recordstring.Append("Priority: " + priority.ToString() + " ");
            recordstring.Append("Message: " + message);
        }

        private static void writeToFile(MessagePriority priority, string message)
        {
            StringBuilder recordstring = new StringBuilder(DateTime.Now.ToString() + " ");
            recordstring.Append("Sender: ErrorBus ");
            recordstring.Append("Priority: " + priority.ToString() + " ");
            recordstring.Append("Message: " + message);
            // AppendText creates the file if it is missing, and the using block closes it after
            // each line.
            using (StreamWriter sw = File.AppendText(@"c:\Log.txt"))
            {
                sw.WriteLine(recordstring.ToString());
            }
        }
    }
}

using System.Collections.Generic;
using telrara.Executors;

namespace bravobex.Adapters
{
    /// <summary>
    /// Класс таблицы полученных данных.
    /// </summary>
    public class CDataReceivedTable: IDataReceivedTable
    {
        /// <summary>
        /// Владелец.
        /// </summary>
        private IObjectControllerBase _owner;

        /// <summary>
        /// Определение полноты данных.
        /// </summary>
        /// <returns>true, если все данные получены.</returns>
        public bool isAllDataReceived()
        {
            if (_owner == null)
            {
                // Without an owner the table never reports completion.
                return false;
            }
            // With the initial or cleared count of -1, any table, even an empty one, reports
            // complete; a count of 0 does the same.
            if (_table.Count >= _need_received_data_count)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Очистить таблицу.
        /// </summary>
        public void clear()
        {
            _table.Clear();
            // Resetting to -1 means the required count must be set again after clear, or the check
            // above passes at once.
            _need_received_data_count = -1;
        }

        /// <summary>
        /// Установить флаг для UID в положение true.
        /// </summary>
        /// <param name="uid">UID.</param>
        public void setReceivedFlag(string uid)
        {
            if (string.IsNullOrEmpty(uid))
            {
                return;
            }

            // A repeated UID does not increase the count, so the count is of distinct UIDs
            // received.
            if (_table.ContainsKey(uid))
            {
                _table[uid] = true;
            }
            else
            {
                _table.Add(uid, true);
            }
        }

        /// <summary>
        /// Получить число полученных данных по UID.
        /// </summary>
        /// <returns>Количество данных, полученных за нужный интервал.</returns>
        public int getReceivedDataCount()
        {
            return _table.Count;
        }

        /// <summary>
        /// Владелец.
        /// </summary>
        public IObjectControllerBase Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        /// <summary>
        /// Необходимое число полученных данных для определения, чтобы все данные готовы.
        /// </summary>
        public int NeedReceivedDataCount
        {
            get
            {
                return _need_received_data_count;
            }
            set
            {
                _need_received_data_count = value;
            }
        }

        /// <summary>
        /// Таблица для получения данных.
        /// </summary>
        private Dictionary<string, bool> _table = new Dictionary<string, bool>();

        /// <summary>
        /// Необходимое число полученных данных для определения, чтобы все данные готовы.
        /// </summary>
        private int _need_received_data_count = -1;
    }
}

/*
 * Tracks timeout records keyed by UID and checks them once a second on a System.Timers.Timer,
 * whose Elapsed handler runs on a thread-pool thread. Adding a record refreshes its timestamp and
 * starts the timer. updateRecord refreshes an existing record, and removeRecord drops one. Each
 * tick asks every record to check its own timeout and discards those that have used up their
 * allowed timeout events. All access to the table locks on the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace bravobex.Adapters
{
    // Таблица времен ожидания событий. (для откликов на запросы к устройствам)

    public class CTimeoutTable
    {
        private Timer _check_records_timer;

        private Dictionary<String, ITimeoutTableRecord> _records = new Dictionary<string, ITimeoutTableRecord>();

        public CTimeoutTable()
        {
            _check_records_timer = new Timer();
            _check_records_timer.Interval = 1000;
            _check_records_timer.Enabled = false;
            _check_records_timer.Elapsed += _check_records_timer_Elapsed;
        }

        public void addRecord(ITimeoutTableRecord record)
        {
            if(record == null)
            {
                return;
            }
            String uid = record.UID;
            if(String.IsNullOrWhiteSpace(uid))
            {
                return;
            }
            // The record's clock restarts at insertion, so its timeout counts from now.
            record.update();
            lock(_records)
            {
                if(_records.ContainsKey(uid))
                {
                    // A record with an existing UID replaces the old object, and the old timeout
                    // count goes with it.
                    _records[uid] = record;
                }
                else
                {
                    _records.Add(uid, record);
                }
            }
            _check_records_timer.Enabled = true;
        }

        public void updateRecord(String uid)
        {
            lock(_records)
            {
                if (_records.ContainsKey(uid))
                {
                    ITimeoutTableRecord record = _records[uid];
                    if(record != null)
                    {
                        record.update();
                    }
                }
            }
        }

        public void removeRecord(String uid)
        {
            lock (_records)
            {
                if (_records.ContainsKey(uid))
                {
                    _records.Remove(uid);
                }
            }
        }

        private void _check_records_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_records)
            {
                // Ticks stop while the pass runs. An empty table returns here with the timer left
                // off until the next addRecord.
                _check_records_timer.Enabled = false;
                if (_records.Count == 0)
                {
                    return;
                }
                // Keys are copied so that entries can be removed inside the loop.
                List<String> keys = _records.Keys.ToList();
                foreach (String key in keys)
                {
                    ITimeoutTableRecord record = _records[key];
                    if(record != null)
                    {
                        // checkTimeout may call the record's callback, which then runs while the
                        // table lock is held.
                        record.checkTimeout();
                    }
                    // Example: a CTimeoutTableRecord with the default MaxTimeoutEventCount of 1
                    // fires its callback once on the first tick after its timeout, and is then
                    // removed here.
                    if (record == null || record.TimeoutEventCount >= record.MaxTimeoutEventCount)
                    {
                        _records.Remove(key);
                    }
                }
                if (_records.Count == 0)
                {
                    _check_records_timer.Enabled = false;
                }
                // The timer ends enabled after any pass that started with records. Ticking stops
                // only through the early return on a later tick that finds the table empty.
                _check_records_timer.Enabled = true;
            }
        }
    }
}

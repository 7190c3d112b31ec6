/*
 * Holds back per-device actions until the shared device slot is free. A device may run its action
 * when it is the last active device, when no device has been recorded, or when the last one has
 * been idle for more than ActivityTimeout seconds. Callers report activity with updateTable and
 * queue actions with addRecord, which starts a one-second timer. Each tick runs the action of
 * every device that may go now and removes its record.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Timers;


namespace bravobex.Adapters
{
  public class CDeviceTimeslotTable
  {
    private Dictionary<string, CDeviceTimeslotTableRecord> _records = new Dictionary<string, CDeviceTimeslotTableRecord>();
    private System.Timers.Timer _check_records_timer = null;
    private string _last_device_uid = "";
    private DateTime _last_activity = DateTime.MinValue;
    private int _activity_timeout = 10; // sec


    public CDeviceTimeslotTable()
    {
      _check_records_timer = new System.Timers.Timer();
      _check_records_timer.Interval = 1000;
      _check_records_timer.Enabled = false;
      _check_records_timer.Elapsed += _check_records_timer_Elapsed;
    }


    public void updateTable(string uid)
    {
      _last_device_uid = uid;
      _last_activity = DateTime.Now;
    }


    /// <summary>
    /// For example, with the default timeout of 10 s and another device last active 12 s ago, 12
    /// &gt; 10 gives true; at 5 s it gives false.
    /// </summary>
    public bool checkDevice(string uid)
    {
      if (String.IsNullOrWhiteSpace(_last_device_uid)) return true;
      if (_last_device_uid == uid) return true;

      if ((DateTime.Now - _last_activity).TotalSeconds > _activity_timeout) return true;

      return false;
    }


    /// <summary>
    /// An existing record for this uid is kept with its old action, while the record overload below
    /// replaces it.
    /// </summary>
    public void addRecord(string uid, Action<Object> action)
    {
      lock (_records)
      {
        if (_records.ContainsKey(uid)) return;
      }
      CDeviceTimeslotTableRecord record = new CDeviceTimeslotTableRecord();
      record.UID = uid;
      record.setAction(action);

      addRecord(record);
    }
    public void addRecord(CDeviceTimeslotTableRecord record)
    {
      if (record == null) return;

      string uid = record.UID;
      // Blank uids are rejected, so every key in the table is non-blank.
      if (String.IsNullOrWhiteSpace(uid)) return;

      lock (_records)
          {
        if (_records.ContainsKey(uid))
          _records[uid] = record;
        else
          _records.Add(uid, record);
      }

      _check_records_timer.Enabled = true;
    }


    public void removeRecord(string uid)
    {
      lock (_records)
      {
        if (_records.ContainsKey(uid))
          _records.Remove(uid);
      }
    }

    /// <summary>
    /// Actions run while the lock is held. The lock is reentrant on one thread, so an action may
    /// call addRecord or removeRecord, and the key list is copied first so the loop survives such
    /// removals.
    /// </summary>
    private void _check_records_timer_Elapsed(object sender, ElapsedEventArgs e)
    {
      lock (_records)
      {
        _check_records_timer.Enabled = false;
        if (_records.Count == 0) return;

        foreach (string record_key in _records.Keys.ToList())
        {
          CDeviceTimeslotTableRecord record = _records[record_key];
          if (record != null)
          {
            string device_uid = record.UID;
            bool isExecuted = checkDevice(device_uid);
            if (isExecuted)
            {
              record.executeAction();
              if (_records.ContainsKey(record_key)) _records.Remove(record_key);
            }
          }
          else _records.Remove(record_key);
        }

        // The timer is switched back on after each completed sweep; the next tick that finds the
        // table empty returns and leaves it off.
        if (_records.Count == 0) _check_records_timer.Enabled = false;
        _check_records_timer.Enabled = true;
      }
    }


    public int ActivityTimeout
    {
      get { return _activity_timeout; }
      set { _activity_timeout = value; }
    }
  }
}

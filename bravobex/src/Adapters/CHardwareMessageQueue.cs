/*
 * Keeps a first-in, first-out queue of message items whose head is the message in progress, plus a
 * one-shot timeout timer. getCurrentMessage looks at the head without removing it, and
 * getNextMessage drops the head and returns the next item. setTimeoutTimer arms a 30-second timer
 * that calls the given callback with Owner. clear stops the timer and empties the queue.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Timers;

using bravobex.Adapters;


namespace bravobex.Adapters
{
  public class CHardwareMessageQueue
  {
    private Queue<IHardwareMessagePackItem> _messages;
    private System.Timers.Timer _time_out_timer = null;
    private Action<Object> _onTimeOut = null;
    private int _repeat_inteval = 30;

    public object Owner { get; set; }
    public bool IsEnabled   { get; set; }
    public bool isWaitAnswer { get; set; }


    public CHardwareMessageQueue()
    {
      _messages = new Queue<IHardwareMessagePackItem>();
      IsEnabled = true;
    }


    /// <summary>
    /// Returns the live queue, not a copy; this class's own methods lock on that same object.
    /// </summary>
    public Queue<IHardwareMessagePackItem> getQueue()
    {
      return _messages;
    }


    public void add(IHardwareMessagePackItem message_item)
    {
      if (message_item == null) return;
        lock (_messages) { _messages.Enqueue(message_item); }
    }


    public IHardwareMessagePackItem getCurrentMessage()
    {
      lock (_messages)
      {
        if (_messages.Count == 0) return null;

        IHardwareMessagePackItem message_item = _messages.First();
        if (message_item == null) return null;
        return message_item;
      }
    }


    /// <summary>
    /// Removes the current head and returns the new one, or null when the queue was empty or
    /// becomes empty. It clears isWaitAnswer even when nothing is removed.
    /// </summary>
    public IHardwareMessagePackItem getNextMessage()
    {
      lock (_messages)
      {
        isWaitAnswer = false;
        if (_messages.Count == 0) return null;
        _messages.Dequeue();

        if (_messages.Count == 0) return null;

        IHardwareMessagePackItem message_item = _messages.First();
        if (message_item == null) return null;
        return message_item;
      }
    }


    public bool isEmpty()
    {
      lock (_messages)
      {
        if (_messages.Count > 0)
          return false;
        return true;
      }
    }


    public void clear()
    {
      lock (_messages)
      {
        if (_time_out_timer != null)
        {
          _time_out_timer.Enabled = false;
          _time_out_timer = null;
        }
        _onTimeOut = null;

        _messages.Clear();
      }
    }


    /// <summary>
    /// Reuses one timer: a second call stops it, swaps in the new callback and starts a fresh
    /// 30-second wait.
    /// </summary>
    public void setTimeoutTimer(Action<Object> onTimeOut)
    {
      if (_time_out_timer == null)
      {
        _time_out_timer = new System.Timers.Timer();
        _time_out_timer.Elapsed += new ElapsedEventHandler(onTimer);
      }
      else
        _time_out_timer.Enabled = false;
      _time_out_timer.Interval = _repeat_inteval * 1000; // milli seconds

      _onTimeOut = onTimeOut;
      _time_out_timer.Enabled = true;
    }


    public void disableTimeoutTimer()
    {
      if (_time_out_timer != null)
        _time_out_timer.Enabled = false;
    }


    private void onTimer(object source, ElapsedEventArgs e)
    {
      // The timer is disabled on its first tick, so each setTimeoutTimer call fires the callback
      // at most once.
      _time_out_timer.Enabled = false;

      if (_onTimeOut != null)
        _onTimeOut(Owner);
    }
  }
}

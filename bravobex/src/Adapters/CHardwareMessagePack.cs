/*
 * Sends a group of hardware messages in ordered levels and reports when all of them have been
 * answered. execute sends every item of the current level, starting at 0, as a SEND_DATA_TO_DEVICE
 * query on the message bus. Each answer passed to onMessagePackAnswer marks a matching item
 * successful, and once all items of a level succeed the next level is sent. When no item has the
 * next level number, the pack is marked complete and OnCompleteFunction receives the pack.
 */
using System;
using System.Collections.Generic;

namespace bravobex.Adapters
{
  public class CHardwareMessagePack
  {
    public bool IsExecuting { get; set; }
    public bool IsComplete { get; set; }
    public Action<Object> OnCompleteFunction { get { return _on_complete_function; } set { _on_complete_function = value; } }
    public object Tag { get; set; }

    public DateTime AddingTime { get; set; }
    public DateTime StartTime { get; set; }

    /// <summary>
    /// The level whose items are in flight. It only increases, and clear does not reset it.
    /// </summary>
    private int _current_level;
    private IList<IHardwareMessagePackItem> _messages;
    private Action<Object> _on_complete_function;

    public CHardwareMessagePack()
    {
      _current_level = 0;
      _messages = new List<IHardwareMessagePackItem>();

      IsExecuting = false;
      IsComplete = false;
    }


    public void add(IHardwareMessagePackItem message_item)
    {
      if (message_item == null) return;
      _messages.Add(message_item);
    }


    public void execute()
    {
      IsExecuting = true;
      sendCurrentLevelMessages();
    }


    /// <summary>
    /// An answer matches the first item of the current level whose destination equals the answer's
    /// sender and whose command code is the same. Answers that arrive after completion, or that
    /// match nothing, are ignored and do not advance the pack.
    /// </summary>
    public void onMessagePackAnswer(IHardwareMessage message)
    {
      if (message == null || IsComplete) return;
      bool matched = false;
      foreach (IHardwareMessagePackItem messsage_item in _messages)
      {
        if (messsage_item.Level != _current_level) continue;
        if (messsage_item.Message.DestinationDeviceUID != message.SenderDeviceUID) continue;
        if (messsage_item.Message.CommandCode != message.CommandCode) continue;
        messsage_item.Result = ResultCode.RESULT_SUCCESS;
        matched = true;
        break;
      }
      if (matched) checkState();
    }


    public bool isEmpty()
    {
      if (_messages.Count > 0) return false;
                return true;
            }


    /// <summary>
    /// Only the items are removed; the level and the IsExecuting and IsComplete flags keep their
    /// values.
    /// </summary>
    public void clear()
    {
      _messages.Clear();
    }


    private void sendCurrentLevelMessages()
    {
      foreach (IHardwareMessagePackItem messsage_item in _messages)
      {
        if (messsage_item.Level != _current_level) continue;

        // A sent item waits for its answer.
        messsage_item.Result = ResultCode.RESULT_UNKNOWN;
        telrara.Executors.CQuery query = new telrara.Executors.CQuery();
        query.OperationCode = (int)MELRILIOQueryCode.SEND_DATA_TO_DEVICE;
        query.setParameter("uid", messsage_item.Message.DestinationDeviceUID);
        query.setParameter("message", messsage_item.Message.MessageString);
        telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, query);
      }
    }


    private void checkState()
    {
      // The level is complete only when every item of the current level has answered successfully.
      bool isLevelComplete = true;
      foreach (IHardwareMessagePackItem messsage_item in _messages)
      {
        if (messsage_item.Level == _current_level && messsage_item.Result != ResultCode.RESULT_SUCCESS) { isLevelComplete = false; break; }
      }

      if (isLevelComplete)
      {
        // Levels advance by exactly one. If items use levels 0 and 2 but not 1, the pack completes
        // after level 0 and the level 2 items are never sent.
        _current_level++;
        bool hasNextLevel = false;
        foreach (IHardwareMessagePackItem messsage_item in _messages)
        {
          if (messsage_item.Level == _current_level) { hasNextLevel = true; break; }
        }

        if (hasNextLevel)
          sendCurrentLevelMessages();
        else
        {
          IsExecuting = false;
          IsComplete = true;
          if (_on_complete_function != null) _on_complete_function(this);
        }
      }
    }


  }
}

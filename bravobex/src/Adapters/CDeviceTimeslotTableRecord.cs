/*
 * Pairs a device uid with a deferred action; executeAction passes the record itself to the action
 * and does nothing when no action is set.
 */
using System;


namespace bravobex.Adapters
{
  public class CDeviceTimeslotTableRecord
  {
    public string UID { get; set; }


    private Action<object> _action = null;

    
    public CDeviceTimeslotTableRecord()
    {
    }


    public void setAction(Action<Object> action_)
    {
      _action = action_;
    }

    public void executeAction()
    {
      if (_action != null) _action(this);
    }
  }
}

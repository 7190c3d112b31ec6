/*
 * Sends a STOP_HOST query with channel_type ZIGBee from the btnStopHost button. Its setup matches
 * the start tool, including the disabled cursor check and IsUnvisibleIfFileLocked.
 */
using telrara.Executors;
using telrara.Objects;
using telrara.Buses;
using telrara.Instruments;
using bravobex.Adapters;

namespace bravobex.Instruments
{
  public class bravobexStopHostInstrument : CPushButtonInstrument
  {
    public override void initialize()
    {
      base.initialize();

      setCheckCursor(false);

      addComponentName("btnStopHost");

      IsUnvisibleIfFileLocked = true;
    }

    protected override IObject castToParent(IObject obj)
    {
      return obj;
    }

    public override bool isCreatable()
    {
      return true;
    }

    public override void select()
    {
      // As in the start tool, base.select is not called and the selection plays no part.
      CQuery query = new CQuery((int)bravobex.Adapters.MELRILIOQueryCode.STOP_HOST);

      query.setParameter("channel_type", "ZIGBee");

      MessageBus.sendQuery(query);
    }
  }
}

/*
 * Sends a START_HOST query with channel_type ZIGBee from the btnStartHost button. The tool skips
 * the cursor check and is marked IsUnvisibleIfFileLocked.
 */
using telrara.Executors;
using telrara.Objects;
using telrara.Buses;
using telrara.Instruments;

using bravobex.Objects;

namespace bravobex.Instruments
{
  public class bravobexStartHostInstrument : CPushButtonInstrument
  {
    public override void initialize()
    {
      base.initialize();

      setCheckCursor(false);

      addComponentName("btnStartHost");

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
      // select does not call base.select before sending the query, and the selection is not
      // consulted.
      CQuery query = new CQuery((int)bravobex.Adapters.MELRILIOQueryCode.START_HOST);

      query.setParameter("channel_type", "ZIGBee");

      MessageBus.sendQuery(query);
    }
  }
}

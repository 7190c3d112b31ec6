/*
 * Sends a SET_REGISTRATOR_TIME query for the registrator that the current object resolves to.
 * castToParent applies the same IRegistrator lookup. select does nothing when there is no current
 * object or it has no registrator.
 */
using telrara.Executors;
using telrara.Objects;
using telrara.Buses;
using telrara.Instruments;

using bravobex.Objects;

namespace bravobex.Instruments
{
  public class bravobexSetTimeInstrument : CPushButtonInstrument
  {
    public override void initialize()
    {
      base.initialize();

      setCheckCursor(true);

      addComponentName("mnuSetTime");
      addComponentName("btnSetTime");

      setToolTip("SetTime");
    }

    public override bool isCreatable()
    {
      return true;
    }

    public override void select()
    {
      base.select();

      IObject curObj = getCurrentObject();
      if (curObj == null) return;

      IRegistrator registrator = curObj.getObjectCast<IRegistrator>();
      if (registrator == null) return;

      // Only the registrator is passed, so the time value itself is not part of the query.
      CQuery query = new CQuery((int)bravobex.Info.BRAVOBEXQueryCode.SET_REGISTRATOR_TIME);

      query.setParameter("Registrator", registrator);

      MessageBus.sendQuery(query);
    }

    protected override IObject castToParent(IObject obj)
    {
      if (obj == null) return null;
      return obj.getObject<IRegistrator>();
    }

  }
}

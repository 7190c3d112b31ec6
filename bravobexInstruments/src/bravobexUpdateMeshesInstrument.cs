/*
 * Sends a parameterless UPDATE_3D_MESHES query. No component name is added in initialize, and the
 * tool is marked IsUnvisibleIfFileLocked.
 */
using telrara.Executors;
using telrara.Objects;
using telrara.Buses;
using telrara.Instruments;

namespace bravobex.Instruments
{
  public class bravobexUpdateMeshesInstrument : CPushButtonInstrument
  {
    public override void initialize()
    {
      base.initialize();

      setCheckCursor(true);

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
      // base.select is not called, and the current object is not consulted.
      CQuery query = new CQuery((int)bravobex.Info.BRAVOBEXQueryCode.UPDATE_3D_MESHES);

      MessageBus.sendQuery(query);
    }
  }
}

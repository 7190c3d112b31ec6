/*
 * Configures a create-object tool for the class bravobexRegistrator, tied to the btnAddRegistrator
 * button, whose parent is looked up as the model's first IRegistratorManager.
 */
using telrara.Objects;
using telrara.Instruments;

using bravobex.Objects;

namespace bravobex.Instruments
{
  public class bravobexAddRegistratorInstrument : CCreateObjectInstrument
  {
    public override void initialize()
    {
      base.initialize();

      setCheckCursor(true);

      addClassName("bravobexRegistrator");
      addComponentName("btnAddRegistrator");

      setToolTip("AddRegistrator");

      IsUnvisibleIfFileLocked = true;

    }

    public override bool isCreatable()
    {
      return true;
    }

    protected override IObject castToParent(IObject obj)
    {
      // A null selection gives no parent, and any other object passes through unchanged.
      if (obj == null) return null;

      return obj;
    }

    protected override IObject findParent()
    {
      // The manager is found in the model, so the selection does not affect where the registrator
      // goes.
      return _model.getFirstObject<IRegistratorManager>();
    }

    protected override void afterObjectCreate(IObject obj)
    {
      base.afterObjectCreate(obj);
    }
  }
}

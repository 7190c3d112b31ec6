/*
 * Configures a create-object tool for the class bravobexIglaDatalogger, tied to the
 * btnAddIglaDatalogger button, whose parent is the model's first ISoftwareHost rather than an
 * analytic manager.
 */
using telrara.Objects;
using telrara.Instruments;

using bravobex.Objects;

namespace bravobex.Instruments
{
  public class bravobexAddIglaDataloggerInstrument : CCreateObjectInstrument
  {
    public override void initialize()
    {
      base.initialize();

      setCheckCursor(true);

      addClassName("bravobexIglaDatalogger");
      addComponentName("btnAddIglaDatalogger");

      setToolTip("AddIglaDatalogger");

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
      // The host is found in the model, so the selection has no effect on where the datalogger
      // goes.
      return _model.getFirstObject<Adapters.ISoftwareHost>();
    }

    protected override void afterObjectCreate(IObject obj)
    {
      base.afterObjectCreate(obj);
    }
  }
}

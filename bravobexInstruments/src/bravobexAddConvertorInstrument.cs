/*
 * Configures a create-object tool for the class bravobexDataConvertor, tied to the btnAddConvertor
 * and mnuAddFormulaConvertor components, whose parent is looked up as the model's first
 * IAnaliticManager.
 */
using telrara.Objects;
using telrara.Instruments;

namespace bravobex.Instruments
{
  public class bravobexAddConvertorInstrument : CCreateObjectInstrument
  {
    public override void initialize()
    {
      base.initialize();

      setCheckCursor(true);

      addClassName("bravobexDataConvertor");
      addComponentName("btnAddConvertor");
      addComponentName("mnuAddFormulaConvertor");

      setToolTip("AddFormulaConvertor");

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
      // The parent comes from the model rather than the selection, so the result is the same
      // whichever object is selected.
      return _model.getFirstObject<Objects.IAnaliticManager>();
    }

    protected override void afterObjectCreate(IObject obj)
    {
      base.afterObjectCreate(obj);
    }
  }
}

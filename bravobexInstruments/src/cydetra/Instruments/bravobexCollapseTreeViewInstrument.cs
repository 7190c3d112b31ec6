/*
 * Broadcasts COLLAPSE_ALL_TREE_VIEW_ITEMS from the btnCollapseItems button, with no payload and no
 * use of the current object.
 */
using telrara.Executors;
using telrara.Objects;
using telrara.Buses;

namespace cydetra.Instruments
{
  public class bravobexCollapseTreeViewInstrument : telrara.Instruments.CPushButtonInstrument
  {
    public override void initialize()
    {
      base.initialize();

      addComponentName("btnCollapseItems");
      setToolTip("CollapseItems");
    }

    public override bool isCreatable()
    {
      return true;
    }

    public override void select()
    {
      base.select();

      // The null argument means the message carries no object, only the code.
      MessageBus.sendMessage((int)telrara.Info.MessageCode.COLLAPSE_ALL_TREE_VIEW_ITEMS, null);
    }
  }
}

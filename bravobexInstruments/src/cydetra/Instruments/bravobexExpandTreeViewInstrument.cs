/*
 * Broadcasts EXPAND_ALL_TREE_VIEW_ITEMS from the btnExpandItems button, with no payload and no use
 * of the current object.
 */
using telrara.Executors;
using telrara.Objects;
using telrara.Buses;

namespace cydetra.Instruments
{
  public class bravobexExpandTreeViewInstrument : telrara.Instruments.CPushButtonInstrument
  {
    public override void initialize()
    {
      base.initialize();

      addComponentName("btnExpandItems");
      setToolTip("ExpandItems");
    }

    public override bool isCreatable()
    {
      return true;
    }

    public override void select()
    {
      base.select();

      // The null argument means the message carries no object, only the code.
      MessageBus.sendMessage((int)telrara.Info.MessageCode.EXPAND_ALL_TREE_VIEW_ITEMS, null);
    }
  }
}

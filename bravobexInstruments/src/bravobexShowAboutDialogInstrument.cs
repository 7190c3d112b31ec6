/*
 * Shows the BRAVOBEXAboutDialog modally when the mnuAbout component is selected.
 */
using telrara.Executors;
using telrara.Objects;
using telrara.Buses;
using telrara.Instruments;

using bravobex.Adapters;
using bravobex.Controls;

namespace bravobex.Instruments
{
  public class bravobexShowAboutDialogInstrument : CPushButtonInstrument
  {
    public override void initialize()
    {
      base.initialize();

      addComponentName("mnuAbout");
    }

    public override bool isCreatable()
    {
      return true;
    }

    public override void select()
    {
      base.select();

      BRAVOBEXAboutDialog dialog = new BRAVOBEXAboutDialog();
      // The result of ShowDialog is discarded because nothing in select follows closing the
      // dialog.
      dialog.ShowDialog();
    }
  }
}

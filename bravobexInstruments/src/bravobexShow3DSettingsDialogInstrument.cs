/*
 * Opens the BRAVOBEX3DViewSettingsDialog modally from the mnuSettingsDialog component, with no
 * current object or model involved.
 */
using telrara.Executors;
using telrara.Objects;
using telrara.Buses;
using telrara.Instruments;

using bravobex.Controls;

namespace bravobex.Instruments
{
  public class bravobexShow3DSettingsDialogInstrument : CPushButtonInstrument
  {
    public override void initialize()
    {
      base.initialize();

      addComponentName("mnuSettingsDialog");
    }

    public override bool isCreatable()
    {
      return true;
    }

    public override void select()
    {
      base.select();

      BRAVOBEX3DViewSettingsDialog dialog = new BRAVOBEX3DViewSettingsDialog();

      // The dialog result is ignored, and no settings are read back here.
      dialog.ShowDialog();
    }
  }
}

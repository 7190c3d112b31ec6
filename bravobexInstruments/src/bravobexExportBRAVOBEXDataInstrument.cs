/*
 * Asks the user for a target .bravobex file and sends an EXPORT_BRAVOBEX_DATA query on the message
 * bus that carries the current object and the chosen path.
 */
using telrara.Executors;
using telrara.Objects;
using telrara.Buses;
using telrara.Instruments;

using bravobex.Objects;

using Microsoft.Win32;

namespace bravobex.Instruments
{
  /// <summary>
  /// Exports data for the current object to a BRAVOBEX file that the user picks.
  /// </summary>
  public class bravobexExportBRAVOBEXDataInstrument : CPushButtonInstrument
  {
    public override void initialize()
    {
      base.initialize();

      setCheckCursor(true);

      addComponentName("mnuExportBRAVOBEXData");
      addComponentName("btnExportBRAVOBEXData");

      setToolTip("ExportBRAVOBEXData");

    }

    public override bool isCreatable()
    {
      return true;
    }

    public override void select()
    {
      base.select();

      IObject curObj = getCurrentObject();
      // Without a current object the save dialog is never shown.
      if (curObj == null) return;

      string initFolder = "";
      string initFilename = "";

      SaveFileDialog saveDialog = new SaveFileDialog();

      saveDialog.InitialDirectory = initFolder;
      saveDialog.FileName = initFilename;
      // DefaultExt and the single-entry filter together make the dialog offer and append the
      // .bravobex extension.
      saveDialog.DefaultExt = ".bravobex";
      saveDialog.Filter = "BRAVOBEX files|*.bravobex";

      // ShowDialog returns a nullable bool, so both cancel and a null result skip the export.
      if (saveDialog.ShowDialog() == true)
      {
        CQuery query = new CQuery((int)bravobex.Info.BRAVOBEXQueryCode.EXPORT_BRAVOBEX_DATA);

        // These exact parameter keys, CurrentObject and FileName, are what the query carries to
        // its handler.
        query.setParameter("CurrentObject", curObj);
        query.setParameter("FileName", saveDialog.FileName);

        MessageBus.sendQuery(query);
      }

    }

    protected override IObject castToParent(IObject obj)
    {
      return obj;
    }
  }
}

/*
 * Imports user-chosen files into the target that the current object resolves to, trying
 * IRegistrator first and then IObjectControllerBase. The resolved type chooses both the file
 * filter and the outgoing request. A registrator gets an IMPORT_DATA query sent with sendQuery.
 * Otherwise an IMPORT_SPR_FILE query is wrapped in a QUERY message. castToParent uses the same
 * registrator-then-controller order.
 */
using System.Linq;
using System.Collections.Generic;

using telrara.Executors;
using telrara.Objects;
using telrara.Buses;
using telrara.Instruments;

using SystemIO = System.IO;

using bravobex.Objects;
using bravobex.Adapters;

using Microsoft.Win32;

namespace bravobex.Instruments
{
  /// <summary>
  /// Imports files into either a registrator from BRAVOBEX, or a controller from SPR files, depending on
  /// the selection.
  /// </summary>
  public class bravobexImportDataInstrument : CPushButtonInstrument
  {
    public override void initialize()
    {
      base.initialize();

      setCheckCursor(true);

      addComponentName("mnuImportData");
      addComponentName("btnImportData");

      setToolTip("ImportData");
      setHotKeyToolTip("Ctrl+I");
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

      IObject obj = curObj.getObjectCast<IRegistrator>();
      // If neither cast succeeds, obj stays null, so the SPR filter is used and the controller
      // branch runs with a null Controller parameter.
      if (obj == null) obj = curObj.getObjectCast<IObjectControllerBase>();

      string path = @"C:\Projects\CSensor\Samples\test.bravobex";

      OpenFileDialog dialog = new OpenFileDialog();

      // DefaultExt remains .bravobex even when the filter lists SPR files.
      dialog.DefaultExt = ".bravobex";

      if (obj is IRegistrator)
      {
        dialog.Filter = string.Format("(.{0})|*.{0}", "bravobex");
      }
      else
      {
        dialog.Filter = string.Format("(.{0})|*.{0}", "SPR");
      }

      dialog.Multiselect = true;

      if ((dialog.ShowDialog() != true)) return;

      path = dialog.FileName;

      List<string> fileNames = dialog.FileNames.ToList();

      // The return at the end of this branch keeps a registrator import from also reaching the SPR
      // branch below.
      if (obj is IRegistrator)
      {

        CQuery query = new CQuery((int)bravobex.Info.BRAVOBEXQueryCode.IMPORT_DATA);

        query.setParameter("Registrator", obj as IRegistrator);

        query.setParameter("FileNames", fileNames);
        // FileName carries the dialog's first selected file next to the full FileNames list.
        query.setParameter("FileName", path);
        query.setParameter("IsCheckUnique", true);

        MessageBus.sendQuery(query);

        return;
      }

      CQuery message = new CQuery((int)bravobex.Info.BRAVOBEXQueryCode.IMPORT_SPR_FILE);

      message.setParameter("Controller", obj as IObjectControllerBase);
      message.setParameter("FileNames", fileNames);
      // The SPR import is told explicitly not to update the controller's properties.
      message.setParameter("IsUpdateControllerProperties", false);

      // Unlike the registrator branch, this query goes out as the payload of a QUERY message
      // rather than through sendQuery.
      MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, message);
    }

    protected override IObject castToParent(IObject obj)
    {
      if (obj == null) return null;
      IObject parent = obj.getObject<IRegistrator>();
      if (parent == null) parent = obj.getObject<IObjectControllerBase>();
      return parent;
    }
  }
}

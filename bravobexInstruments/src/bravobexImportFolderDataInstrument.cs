/*
 * Imports every .bravobex file in a folder the user picks into the current registrator. The last
 * folder used is kept in ConfigBus under LastImportPath and preselected next time if it still
 * exists. The chosen folder is saved before the IMPORT_DATA query is sent with the file list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

using telrara.Executors;
using telrara.Objects;
using telrara.Buses;
using telrara.Instruments;

using bravobex.Objects;

namespace bravobex.Instruments
{
  /// <summary>
  /// Imports every BRAVOBEX file in a chosen folder into the current registrator, and remembers that
  /// folder for next time.
  /// </summary>
  public class bravobexImportFolderDataInstrument : CPushButtonInstrument
  {
    public override void initialize()
    {
      base.initialize();

      setCheckCursor(true);

      addComponentName("mnuImportFolderData");
      addComponentName("btnImportFolderData");

      setToolTip("ImportDataFromFolder");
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

      IRegistrator registrator = curObj.getObjectCast<IRegistrator>();
      if (registrator == null) return;

      System.Windows.Forms.FolderBrowserDialog importDialog = new System.Windows.Forms.FolderBrowserDialog();

      string lastPath = ConfigBus.getParameter<string>("LastImportPath", "");
      bool isExists = false;
      if (!String.IsNullOrWhiteSpace(lastPath))
      {
        // Any exception from the existence check is swallowed, which leaves isExists false so the
        // dialog opens at its default location.
        try
        {
          isExists = Directory.Exists(lastPath);
        }
        catch (Exception)
        { }
      }
      if (isExists)
      {
        importDialog.SelectedPath = lastPath;
      }

      if (importDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

      string path = importDialog.SelectedPath;

      // If the folder no longer exists after selection, the import ends without saving the path.
      if (!Directory.Exists(path)) return;

      ConfigBus.setParameter("LastImportPath", path);

      // GetFiles searches only the chosen folder, not subfolders, and an empty folder still sends
      // a query with an empty list.
      List<string> fileNames = Directory.GetFiles(path, "*.bravobex").ToList();

      CQuery query = new CQuery((int)bravobex.Info.BRAVOBEXQueryCode.IMPORT_DATA);

      query.setParameter("Registrator", registrator);
      query.setParameter("FileNames", fileNames);

      // Unlike the file-picker imports, this query also sets IsCheckMeasureTime alongside
      // IsCheckUnique.
      query.setParameter("IsCheckMeasureTime", true);
      query.setParameter("IsCheckUnique", true);



      MessageBus.sendQuery(query);
    }

    protected override IObject castToParent(IObject obj)
    {
      if (obj == null) return null;
      return obj.getObject<IRegistrator>();
    }

  }
}

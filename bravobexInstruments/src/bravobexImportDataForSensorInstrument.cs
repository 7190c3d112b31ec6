/*
 * Lets the user pick one or more .bravobex files and sends an IMPORT_DATA query limited to a
 * single sensor's data source. select needs the current object to cast to both IRegistrator and
 * ISensor, and stops silently if either cast fails, before any dialog is shown. After the query it
 * sends an UPDATE_TREE_VIEW message.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using telrara.Executors;
using telrara.Objects;
using telrara.Buses;
using telrara.Instruments;

using bravobex.Objects;
using bravobex.Controls;

using Microsoft.Win32;

namespace bravobex.Instruments
{
  /// <summary>
  /// Imports BRAVOBEX files into one sensor; the current object must resolve to both a registrator and a
  /// sensor.
  /// </summary>
  public class bravobexImportDataForSensorInstrument : CPushButtonInstrument
  {
    public override void initialize()
    {
      base.initialize();

      setCheckCursor(true);

      addComponentName("mnuImportDataForSensor");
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

      ISensor sensor = curObj.getObjectCast<ISensor>();
      if (sensor == null) return;

      // This preset path is overwritten by the dialog's first chosen file once the user confirms,
      // and cancelling returns before it is used.
      string path = @"C:\Projects\CSensor\Samples\test.bravobex";

      OpenFileDialog dialog = new OpenFileDialog();

      dialog.DefaultExt = ".bravobex";
      // The filter string is built as "(.bravobex)|*.bravobex", so only files with that extension
      // are listed.
      dialog.Filter = String.Format("(.{0})|*.{0}", "bravobex");

      dialog.Multiselect = true;

      if ((dialog.ShowDialog() != true)) return;

      path = dialog.FileName;

      // Both the full list and the single FileName are sent; with one file selected they name the
      // same path.
      List<string> fileNames = dialog.FileNames.ToList();

      CQuery query = new CQuery((int)bravobex.Info.BRAVOBEXQueryCode.IMPORT_DATA);

      query.setParameter("Registrator", registrator);
      query.setParameter("FileNames", fileNames);
      query.setParameter("FileName", path);

      // DataSourceID is sent as a list even though it holds only this sensor's ID.
      List<string> dataSourceIDs = new List<string>();

      dataSourceIDs.Add(sensor.getDataSourceID());

      query.setParameter("DataSourceID", dataSourceIDs);

      query.setParameter("IsCheckUnique", true);

      MessageBus.sendQuery(query);

      MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_TREE_VIEW, null);
    }

    protected override IObject castToParent(IObject obj)
    {
      if (obj == null) return null;
      // Any selected object maps to its IRegistrator, so null is returned when none exists.
      return obj.getObject<IRegistrator>();
    }
  }
}

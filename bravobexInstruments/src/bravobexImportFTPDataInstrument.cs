using telrara.Executors;
using telrara.Objects;
using telrara.Buses;
using telrara.Instruments;

using bravobex.Objects;

namespace bravobex.Instruments
{
  /// <summary>
  /// Starts an FTP import with no parameters, so the query handler supplies its own source and
  /// target.
  /// </summary>
  public class bravobexImportFTPDataInstrument : CPushButtonInstrument
  {
    public override void initialize()
    {
      base.initialize();

      setCheckCursor(true);

      addComponentName("mnuImportFTPData");
      addComponentName("btnImportFTPData");

      setToolTip("ImportFTPData");
    }

    public override bool isCreatable()
    {
      return true;
    }

    public override void select()
    {
      base.select();

      CQuery query = new CQuery((int)bravobex.Info.BRAVOBEXQueryCode.IMPORT_DATA_FTP);

      MessageBus.sendQuery(query);
    }

    protected override IObject castToParent(IObject obj)
    {
      return obj;
    }


  }
}

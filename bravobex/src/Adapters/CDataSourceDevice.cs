/*
 * Base for data source devices that adds a read-only UID property to the object's property list
 * during initialize. The property is bound to the _dataObjectUid field by passing that field's
 * name as a string.
 */
using System;

using bravobex;
using telrara;
using telrara.Objects;


namespace bravobex.Adapters
{
  public abstract class CDataSourceDevice : CObject, IDataSourceDevice
  {
    protected string _dataObjectUid;
    public String DataObjectUid { get { return _dataObjectUid; } set { _dataObjectUid = value; } }


    public override void initialize()
    {
      base.initialize();

      CStringProperty prop = new CStringProperty("DataObjectUid", this, "_dataObjectUid");
      prop.Category     = "00_Identification";
      prop.DisplayName  = "UID";
      prop.WidthEditField = 130;
      prop.IsReadOnly   = true;

      base.addProperty(prop);
    }


    protected CDataSourceDevice()
    {
    }
  }
}

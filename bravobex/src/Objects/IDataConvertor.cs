using System.Collections.Generic;

using telrara.Objects;
using telrara.Data;
using System.Data;
using bravobex.Info;
using IDataRecord = telrara.Data.IDataRecord;

namespace bravobex.Objects
{
  /// <summary>
  /// Declares a converter object that also carries warning-zone and critical-zone limits. It
  /// accepts added data sources and fills a caller's list of records either from a find filter or
  /// from a second record list. It also returns a calculation script string and names its physical
  /// quantity.
  /// </summary>
  public interface IDataConvertor: IObject, IWarningZoneOwner
  {
    void addDataSource(IObject obj);

    void getData(List<IDataRecord> records, IFindFilter filter);

    /// <summary>
    /// применить фильтры
    /// </summary>
    void getFilter(IFindFilter filter);

    void getData(List<IDataRecord> records, List<IDataRecord> sourceRecords);

    string getCalculationScriptWithChannels();

    /// <summary>
    /// Физическая величина конвертора
    /// </summary>
    string QuantityName { get; set; }
  }
}

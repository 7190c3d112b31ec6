/*
 * Filters a list of data records and returns the resulting list.
 */
using System.Collections.Generic;

namespace telrara.Data.Filters
{
    public interface IDataFilter
    {
        List<IDataRecord> filter(List<IDataRecord> records);
    }
}

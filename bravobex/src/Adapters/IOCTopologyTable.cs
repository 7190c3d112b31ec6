/*
 * Declares a table of device records linked to parent UIDs, read by UID, by index, or as the next
 * one needing information.
 */
namespace bravobex.Adapters
{
    /// <summary>
    /// Таблица топологии
    /// </summary>
    public interface IOCTopologyTable
    {
        void clear();
        int count();
        void add(string uid, string parent_uid);
        void add(IOCTopologyTableRecord record);
        IOCTopologyTableRecord getNeedInfoRecord();
        IOCTopologyTableRecord getRecord(string uid);
        IOCTopologyTableRecord getRecordByIndex(int index);
    }
}

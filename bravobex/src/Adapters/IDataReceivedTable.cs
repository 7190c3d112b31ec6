/*
 * Tracks received data by uid against a needed count, with an owner and reset.
 */
using telrara.Objects;

namespace bravobex.Adapters
{
    public interface IDataReceivedTable
    {
        IObjectControllerBase Owner { get; set; }
        bool isAllDataReceived();
        int NeedReceivedDataCount { get; set; }
        void clear();
        void setReceivedFlag(string uid);
    }
}

/*
 * Plain holder for four byte-sized device descriptors (case type, channel count, wired and
 * wireless interface), with no validation and zero as the default.
 */
namespace bravobex.Adapters
{
    public class COCExtendedInformation : IOCExtendedInformation
    {
        public byte CaseType
        {
            get;
            set;
        }

        public byte ChannelCount
        {
            get;
            set;
        }

        public byte WireInterface
        {
            get;
            set;
        }

        public byte WirelessInterface
        {
            get;
            set;
        }
    }
}

/*
 * Adds four byte-sized fields to the controller extended information: case type, channel count,
 * and wired and wireless interface codes.
 */
namespace bravobex.Adapters
{
    /// <summary>
    /// Расширенная информация об устройстве сбора данных
    /// </summary>
    public interface IOCExtendedInformation : IControllerExtendedInformation
    {
        byte CaseType
        {
            get; set;
        }
        byte ChannelCount
        {
            get; set;
        }
        byte WireInterface
        {
            get;
            set;
        }
        byte WirelessInterface
        {
            get;set;
        }
    }
}

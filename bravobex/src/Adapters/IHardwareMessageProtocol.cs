/*
 * Declares a named protocol that encodes messages and decodes them, reporting decode success as a
 * bool.
 */
namespace bravobex.Adapters
{
    /// <summary>
    /// Описание протокола обмена сообщениями
    /// </summary>
    public interface IHardwareMessageProtocol
    {

        void Encode(IHardwareMessage message);
        bool Decode(IHardwareMessage message);
        string ProtocolName
        {
            get;
            set;
        }
    }
}

/*
 * Base for protocols that encode a hardware message and decode one; Decode reports success as a
 * bool.
 */
namespace bravobex.Adapters
{
  public abstract class CHardwareMessageProtocol : IHardwareMessageProtocol
  {
    public string ProtocolName { get; set; }


    public abstract void Encode(IHardwareMessage message);
    public abstract bool Decode(IHardwareMessage message);

    protected CHardwareMessageProtocol()
    {
    }
  }
}

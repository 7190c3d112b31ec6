/*
 * One entry of a message pack: its message, the level that orders its sending, its answer result
 * and an attempt counter.
 */
namespace bravobex.Adapters
{
  public class CHardwareMessagePackItem : IHardwareMessagePackItem
  {
    public IHardwareMessage Message { get; set; }
    public int Level { get; set; }
    public ResultCode Result { get; set; }

    public int SendingAttempt { get; set; }


    public CHardwareMessagePackItem()
    {
      Level = 0;
      Message = new CHardwareMessage();
      SendingAttempt = 0;
    }
  }
}

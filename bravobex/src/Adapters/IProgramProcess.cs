namespace bravobex.Adapters
{
    /// <summary>
    /// Процесс программы (операция, выполняемая самой программой)
    /// A process run by the program itself.
    /// </summary>
    public interface IProgramProcess : IProcess
    {
    }
}

namespace bravobex.Adapters
{
    /// <summary>
    /// Сообщение о текстовой информации процесса (данные - ProcessTextInfoCode)
    /// Message carrying a process text info code (ProcessTextInfoCode).
    /// </summary>
    public enum MsgCode
    {
        PROCESS_TEXT_INFO = 0x3101
    }
}

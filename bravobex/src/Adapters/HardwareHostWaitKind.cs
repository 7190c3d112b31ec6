namespace bravobex.Adapters
{
    /// <summary>
    /// Вид ожидания хоста, передается с сообщениями начала/конца ожидания (CZigBeeAdapter)
    /// Kind of host wait sent with the wait start/stop messages of CZigBeeAdapter.
    /// </summary>
    public enum HardwareHostWaitKind
    {
        WAIT_KIND_RESTART = 0   // перезапуск хоста
    }
}

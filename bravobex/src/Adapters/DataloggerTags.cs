namespace bravobex.Adapters
{
    /// <summary>
    /// Tag numbers are explicit and values 4 and 5 are not used, so new tags must keep these
    /// numbers.
    /// </summary>
    public enum DataloggerTags : int
    {
        BASETIME = 0,       // базовая привязка ко времени
        PERIOD = 1,         // период от 0.1 сек до 1 года (в 0.01 с)
        ZIGBEE_TIMEOUT = 2, // Zigbee таймаут (в минутах)
        CAN_TIMEOUT = 3,    // CAN таймаут (в минутах)
        NAME = 6,           // Имя (16 байт ASCII)
        DESCRIPTION = 7     // Описание (48 байт ASCII)
    };
}

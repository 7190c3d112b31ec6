namespace bravobex.Adapters
{
    /// <summary>
    /// Запросы сторожевого таймера ZigBee-хоста к серверу клиентов
    /// Queries of the ZigBee host watchdog to the clients server. The values lie apart from
    /// telrara QueryCode, MELRILIOQueryCode (2000-2304) and BRAVOBEXQueryCode (0x1000...).
    /// </summary>
    public static class QueryKind
    {
        public const int WCF_GET_LAST_MESSAGE_TIME_PERIOD = 0x3000;    // ответ: "period" (TimeSpan)
        public const int WCF_IS_MESSAGE_TO_CLIENT_EXIST = 0x3001;      // ответ: "result" (bool)
    }
}

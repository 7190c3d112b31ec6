namespace bravobex.Adapters
{
    /// <summary>
    /// Коды команд ZigBee-устройства, которые разбирает MELRILIOHardwareMessageDecoder.executeOperation
    /// Command opcodes of a ZigBee device, as MELRILIOHardwareMessageDecoder.executeOperation dispatches them.
    /// </summary>
    public enum CommandCode
    {
        CMD_CODE_GET_FW_VERSION = 4,    // версия прошивки
        CMD_CODE_SET_TIME = 5,          // установка времени
        CMD_CODE_SET_PARAMETER = 6,     // установка параметра
        CMD_CODE_GET_PARAMETER = 7,     // чтение параметра
        CMD_CODE_GET_TIME = 8           // чтение времени
    }
}

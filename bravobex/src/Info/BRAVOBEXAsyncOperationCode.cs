namespace bravobex.Info
{
  /// <summary>
  /// This starts at 0x1000, the same base as BRAVOBEXMessageCode and BRAVOBEXQueryCode, so numeric values
  /// overlap across these enums. Only the type tells them apart.
  /// </summary>
  public enum BRAVOBEXAsyncOperationCode
  {
    GET_CURRENT_DATA = 0x1000,
    GET_MEMORY_DATA,
    GET_FILE_LIST,
    CREATE_ZIGBEE_PAN,
    UPDATE_FIRMWARE
  }
}

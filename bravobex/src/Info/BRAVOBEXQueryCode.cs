namespace bravobex.Info
{
  /// <summary>
  /// Перечисление кодов запросов визуализации
  /// </summary>
  public enum BRAVOBEXQueryCode
  {
    /// <summary>
    /// This starts at 0x1000, so GET_GLOBAL_PERIOD is 0x100C and CAN_RESTART_HOST_QUERY is 0x100D.
    /// Those values differ from the MELRILIOQueryCode members of the same names.
    /// </summary>
    CREATE_OBJECT_TREE_CONTEXT_MENU = 0x1000,
    IMPORT_DATA,
    IMPORT_DATA_FTP,
    EXPORT_BRAVOBEX_DATA,
    SAVE_PROJECT,
    SAVE_AS_PROJECT,
    OPEN_PROJECT,
    CHECK_MODEL_CHANGES_SAVED,
    SET_REGISTRATOR_TIME,
    UPDATE_3D_MESHES,
    HIDE_UNUSED_MESHES,
    HIDE_ALL_MESHES,
    GET_GLOBAL_PERIOD,
    CAN_RESTART_HOST_QUERY,
    IMPORT_SPR_FILE,
    IMPORT_SPRUT_DATA,
    ADD_DATA_TO_SPR_EXPORTER,
    EXPORT_STRUCTURE_TO_FTP,
  }
}

namespace telrara.Info
{
	/// <summary>
	/// Результат выполнения операции
	/// </summary>
    public enum ResultCode
    {
        /// <summary>
        /// 0 is the default of the enum, so a query that was never completed reads as unknown.
        /// </summary>
        RESULT_UNKNOWN = 0, ///<Неизвестен
        RESULT_SUCCESS = 1, ///<Ззавершился успехом
        RESULT_FAILURE = 2, ///<Завершился неудачей
    }
}

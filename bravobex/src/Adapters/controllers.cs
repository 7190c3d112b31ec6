namespace bravobex.Adapters
{
    /// <summary>
    /// Чья операция обновила индикатор хода (focusCodes.RefreshProgress)
    /// Whose operation refreshed the progress (focusCodes.RefreshProgress).
    /// </summary>
    public enum controllers
    {
        IglaController = 0,     // обмен с контроллером Игла
        IglaNeedFirmware = 1    // память прошивки очищена, нужна прошивка
    }
}

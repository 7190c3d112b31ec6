namespace bravobex.Adapters
{
    /// <summary>
    /// Сообщение обновления индикатора хода операции с контроллером (данные - controllers)
    /// Message that refreshes the progress of a controller operation; its data is a controllers value.
    /// </summary>
    public static class focusCodes
    {
        public const int RefreshProgress = 0x3100;
    }
}

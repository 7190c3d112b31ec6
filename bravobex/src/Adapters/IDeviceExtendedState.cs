namespace bravobex.Adapters
{
    /// <summary>
    /// Расширенное состояние устройства, относящееся к интерфейсу доступа (порту)
    /// </summary>
    public interface IDeviceExtendedState
    {
        /// <summary>
        /// Объект-владелец, для которого это состояние является расширенным
        /// </summary>
        object Owner
        {
            // Typed as object, so the owner can be any device or port; callers must cast it to the
            // expected type.
            get;set;
        }
    }
}

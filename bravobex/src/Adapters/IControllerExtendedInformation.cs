namespace bravobex.Adapters
{
    /// <summary>
    /// Расширенная информация о контроллере (базовый интерфейс)
    /// Base interface of a controller's extended information.
    /// </summary>
    public interface IControllerExtendedInformation
    {
    }
}

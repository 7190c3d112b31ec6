/*
 * Extends the base controller contract with a maximum filter frequency, held as a float.
 */
namespace bravobex.Adapters
{
    /// <summary>
    /// Интерфейс контроллера. 
    /// </summary>
    public interface IObjectController : IObjectControllerBase
    {
        float FilterMaxFrequency
        {
            get;
            set;
        }
    }
}

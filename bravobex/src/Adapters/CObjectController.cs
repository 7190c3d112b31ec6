/*
 * Adds a settable maximum filter frequency, a float defaulting to 0, on top of the shared
 * controller base.
 */
namespace bravobex.Adapters
{
    using telrara.Objects;
    using bravobex;

    /// <summary>
    /// Представляет устройство-контроллер
    /// </summary>
    public abstract class CObjectController : CObjectControllerBase, IObjectController
    {
        public float FilterMaxFrequency
        {
            get
            {
                return _filterMaxFrequency;
            }
            set
            {
                _filterMaxFrequency = value;
            }
        }
        private float _filterMaxFrequency;
    }
}

using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Project-wide defaults for controller timing, which controllers can take unless they use
    /// individual settings.
    /// </summary>
    public interface IMMEProjectSettings
    {
        /// <summary>
        /// Базовый период для расчёта периодов CAN-контроллеров
        /// </summary>
        TimeSpan BaseTime
        {
            get;
            set;
        }
        /// <summary>
        /// Таймаут отсутствия активности CAN-контроллера
        /// </summary>
        int ZigBeeActivityTimeout
        {
            // Inactivity timeout for a controller; the unit is not stated here.
            get;
            set;
        }
    }
}

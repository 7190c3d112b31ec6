/*
 * Adds timing state to the owner-linked device state. It records the last on-air, activity and
 * sleep times, whether the device is on air now, and a ping attempt count.
 */
using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Расширенное состояние устройства сбора данных
    /// </summary>
    public interface IOCExtendedState:IDeviceExtendedState
    {
        DateTime LastOnAirTime
        {
            get;
            set;
        }
        DateTime LastActivityTime
        {
            get; set;
        }
        DateTime LastSleepTime
        {
            get; set;
        }
        bool IsDeviceOnAir
        {
            get;
            set;
        }
        int PingAttempt
        {
            get;
            set;
        }
    }
}

/*
 * Mutable per-device status record holding the times of the last on-air, activity and sleep
 * events, an on-air flag, a ping attempt counter and an untyped owner reference. Every member is a
 * plain get/set pair, so any counting or timing logic lives with whoever updates them.
 */
using System;

namespace bravobex.Adapters
{
    public class COCExtendedState : IOCExtendedState
    {
        private DateTime _last_on_air_time;
        private DateTime _last_activity_time;
        private DateTime _last_sleep_time;
        private bool _is_device_on_air; // в эфире
        private int _ping_attempt;
        private Object _owner;

        /// <summary>
        /// Each time starts at DateTime.MinValue, which reads as never having happened;
        /// _ping_attempt starts at 0 and the owner at null by field defaults.
        /// </summary>
        public COCExtendedState()
        {
            _last_on_air_time = DateTime.MinValue;
            _last_activity_time = DateTime.MinValue;
            _last_sleep_time = DateTime.MinValue;
            _is_device_on_air = false;
        }

        public DateTime LastOnAirTime
        {
            get
            {
                return _last_on_air_time;
            }
            set
            {
                _last_on_air_time = value;
            }
        }

        public DateTime LastActivityTime
        {
            get
            {
                return _last_activity_time;
            }
            set
            {
                _last_activity_time = value;
            }
        }

        public DateTime LastSleepTime
        {
            get
            {
                return _last_sleep_time;
            }
            set
            {
                _last_sleep_time = value;
            }
        }

        public bool IsDeviceOnAir
        {
            get
            {
                return _is_device_on_air;
            }
            set
            {
                _is_device_on_air = value;
            }
        }

        /// <summary>
        /// No bounds and no reset here; the counter changes only through this setter.
        /// </summary>
        public int PingAttempt
        {
            get
            {
                return _ping_attempt;
            }
            set
            {
                _ping_attempt = value;
            }
        }

        /// <summary>
        /// Held as object, so readers must cast to the concrete owner type.
        /// </summary>
        public Object Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                _owner = value;
            }
        }
    }
}

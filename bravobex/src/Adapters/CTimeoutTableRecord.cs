/*
 * Timeout record that counts how often its timeout has elapsed since the last update. Each time,
 * up to MaxTimeoutEventCount times, it calls a callback with the device found by UID. The defaults
 * are one event and five seconds.
 */
using System;

namespace bravobex.Adapters
{
    public class CTimeoutTableRecord : ITimeoutTableRecord
    {
        Action<Object> _on_timeout;

        public CTimeoutTableRecord()
        {
            MaxTimeoutEventCount = 1;
            Timeout = new TimeSpan(0, 0, 5);
        }
        public void update()
        {
            LastUpdateTime = DateTime.Now;
        }
        public void setOnTimeout(Action<Object> on_timeout)
        {
            _on_timeout = on_timeout;
        }
        public void checkTimeout()
        {
            // LastUpdateTime starts at DateTime.MinValue, so a record never updated times out at
            // its first check. update does not reset TimeoutEventCount.
            if(DateTime.Now - LastUpdateTime > Timeout)
            {
                if(TimeoutEventCount >= MaxTimeoutEventCount)
                {
                    return;
                }
                // The count rises even when no callback is set or no device matches UID.
                TimeoutEventCount++;
                if (_on_timeout != null)
                {
                    Object dev = CHardwareHelper.getDeviceByUID(UID);
                    if(dev != null)
                    {
                        _on_timeout(dev);
                    }
                }
            }
        }

        public String UID { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public TimeSpan Timeout { get; set; }
        public int TimeoutEventCount { get; set; }
        public int MaxTimeoutEventCount { get; set; }
    }
}

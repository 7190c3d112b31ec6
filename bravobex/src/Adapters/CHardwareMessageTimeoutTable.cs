/*
 * Tracks outgoing hardware messages that await confirmation, and resends or gives up on them when
 * they time out. Callers register a message with add, restart its wait with updateRecord and drop
 * it with removeRecord. All three use the destination UID plus the command code as the key. A
 * one-second timer is switched on by add and checks every record under the same lock as the public
 * methods. An expired record is resent through its own timeout action until its retry limit is
 * reached, then removed, and each outcome is reported as a hardware event.
 */
using telrara.Objects;
using System.Linq;
using System.Security.Cryptography;
using System.Timers;
using System.Collections.Generic;

namespace bravobex.Adapters
{
    public class CHardwareMessageTimeoutTable
    {
        /// <summary>
        /// Keyed by destination UID followed by the command code as two uppercase hex digits, so
        /// UID "A1" with command 5 gives "A105". Only one message per UID and command is kept, and
        /// a newer add replaces the older one.
        /// </summary>
        private Dictionary<string, IHardwareMessage> _records = new Dictionary<string, IHardwareMessage>();
        private Timer _check_records_timer;

        public CHardwareMessageTimeoutTable()
        {
            // Ticks every 1000 ms but starts disabled; add switches it on, and the Elapsed handler
            // switches it off once no records remain.
            _check_records_timer = new Timer();
            _check_records_timer.Interval = 1000.0;
            _check_records_timer.Enabled = false;
            _check_records_timer.Elapsed += new ElapsedEventHandler(_check_records_timer_Elapsed);
        }

        public void add(IHardwareMessage message)
        {
            if (message == null)
                return;

            var uid = message.DestinationDeviceUID;
            if (string.IsNullOrWhiteSpace(uid))
                return;

            var key = uid + message.CommandCode.ToString("X2");
            // The timeout clock is restarted before the message is stored, so a replaced message
            // waits a full period from now.
            message.updateTimeoutTime();
            lock (_records)
            {
                if (_records.ContainsKey(key))
                    _records[key] = message;
                else
                    _records.Add(key, message);
            }
            // Each add makes sure the periodic check runs, since the handler disables the timer
            // whenever the table empties.
            _check_records_timer.Enabled = true;
        }

        /// <summary>
        /// Restarts the wait of a pending record without touching its retry count; an unknown UID
        /// and command pair or a null entry is ignored.
        /// </summary>
        public void updateRecord(string uid, int command_code)
        {
            var key = uid + command_code.ToString("X2");
            lock (_records)
            {
                if (_records.ContainsKey(key))
                {
                    var message = _records[key];
                    if (message != null)
                    {
                        message.updateTimeoutTime();
                    }
                }
            }
        }

        public void removeRecord(string uid, int command_code)
        {
            var key = uid + command_code.ToString("X2");
            lock (_records)
            {
                if (_records.ContainsKey(key))
                    _records.Remove(key);
            }
        }
        
        /// <summary>
        /// Does not stop the timer; the next tick finds an empty table and leaves the timer
        /// disabled.
        /// </summary>
        public void clear()
        {
            lock (_records)
            {
                _records.Clear();
            }
        }

        /// <summary>
        /// Периодически проверяем записи о сообщениях с входящими подтверждениями
        /// C момента отправки сообщения время ожидания превышает установленный таймаут - выдаем событие
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _check_records_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_records)
            {
                // Disabled first so ticks do not pile up while resend actions run; the timer is
                // re-enabled at the end only if records remain, and the early return below leaves
                // it off.
                _check_records_timer.Enabled = false;

                if (_records.Count == 0)
                    return;

                // Loops over a copy of the keys because entries are removed inside the loop.
                foreach (var key in _records.Keys.ToList())
                {
                    var hardware_message = _records[key];
                    if (hardware_message == null)
                    {
                        _records.Remove(key);
                        continue;
                    }

                    // Проверка таймаута
                    if (hardware_message.checkTimeout())
                    {
                        // With MaxTimeoutEventCount 3, the first three expiries raise the count to
                        // 1, 2 and 3. Each one resets the clock, reruns the timeout action and
                        // reports attempt No. 2, 3 and 4. The fourth expiry takes the else branch.
                        if (hardware_message.TimeoutEventCount < hardware_message.MaxTimeoutEventCount)
                        {
                            hardware_message.TimeoutEventCount++;
                            hardware_message.updateTimeoutTime();
                            //Для этого подключаемся к действию таймаута и заново отправляем сообщение
                            hardware_message.executeOnTimeout();

                            //Выдаем уведомление о таймоуте
                            var device = CHardwareHelper.getDeviceByUID(hardware_message.DestinationDeviceUID);
                            // The device name prefix is left out when no device matches the UID.
                            string message = (device != null) ? device.getName() + ". " : "";
                            message += "Код операции: " + hardware_message.CommandCode.ToString("X2") + ". Попытка отправки № " + (hardware_message.TimeoutEventCount + 1).ToString();
                            CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.REPEAT_MESSAGE_SENDING, device, message);
                        }
                        else
                        {
                            // Removed before reporting, so a message that has used up its retries
                            // is never resent.
                            _records.Remove(key);
                            var device = CHardwareHelper.getDeviceByUID(hardware_message.DestinationDeviceUID);
                            string message = (device != null) ? device.getName() + ". " : "";
                            message += "Код операции: " + hardware_message.CommandCode.ToString("X2") + ". Превышено количество попыток передачи";
                            CHardwareEventSender.sendNewHardwareEvent((int)MELRILIOHardwareEventCode.MESSAGE_SENDING_ATTEMPT_OVER, device, message);
                        }
                    }

                }
                if (_records.Count > 0)
                    _check_records_timer.Enabled = true;
                else
                    _check_records_timer.Enabled = false;
            }
        }
    }
}

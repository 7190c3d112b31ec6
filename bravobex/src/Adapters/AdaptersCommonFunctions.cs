using System;
using System.Globalization;
using System.Text;

namespace bravobex.Adapters
{
    /// <summary>
    /// Общие функции адаптеров: hex-строки, порядок байт, время протокола, контрольные суммы.
    /// Common adapter helpers: hex strings, byte order, protocol time, checksums.
    /// Устройство передает числа младшим байтом вперед, поэтому hex-поля сообщений "перекладываются"
    /// (rotateBytes), прежде чем читаться как число.
    /// The devices send numbers low byte first, so hex fields are rotated (rotateBytes) before they
    /// are read as numbers.
    /// </summary>
    public static class AdaptersCommonFunctions
    {
        //! Начало отсчета времени протокола (секунды).
        private static readonly DateTime _protocol_time_origin = new DateTime(1970, 1, 1);

        /// <summary>
        /// Переставляет байты hex-строки в обратном порядке: "3C000000" -> "0000003C".
        /// Reverses the byte (two-character) order of a hex string.
        /// </summary>
        public static string rotateBytes(string hex)
        {
            if (string.IsNullOrEmpty(hex))
                return hex;

            StringBuilder sb = new StringBuilder(hex.Length);
            for (int i = hex.Length; i > 0; i -= 2)
            {
                int start = Math.Max(0, i - 2);
                sb.Append(hex, start, i - start);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Время протокола: 5 байт, младший вперед (10 hex-символов) - секунды от 01.01.1970.
        /// Protocol time: seconds since 1970-01-01 in 5 bytes, low byte first (10 hex characters).
        /// A time before 1970 is sent as 0.
        /// </summary>
        public static string encodeTimeString(DateTime time)
        {
            long seconds = (long)(time - _protocol_time_origin).TotalSeconds;
            if (seconds < 0)
                seconds = 0;
            return rotateBytes((seconds & 0xFFFFFFFFFFL).ToString("X10"));
        }

        /// <summary>
        /// Разбор времени протокола (10 hex-символов: берем 5 байт, перекладываем, это секунды).
        /// Reads a protocol time; a string that is not 10 hex characters (or a time past 9999) gives DateTime.MinValue.
        /// </summary>
        public static DateTime parseTimeString(string time_string)
        {
            long seconds;
            if (time_string == null || time_string.Length != 10 ||
                !long.TryParse(rotateBytes(time_string), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out seconds) ||
                seconds > (DateTime.MaxValue - _protocol_time_origin).TotalSeconds)
                return DateTime.MinValue;
            return _protocol_time_origin.AddSeconds(seconds);
        }

        public static TimeSpan SecondsToTimeSpan(int seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }

        /// <summary>
        /// float IEEE 754 из 8 hex-символов (старший байт вперед, т.е. уже переложенных).
        /// An IEEE 754 single from 8 hex characters, high byte first (already rotated).
        /// </summary>
        public static float hexToFloat(string hex)
        {
            uint bits;
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bits))
                return 0.0f;
            return BitConverter.ToSingle(BitConverter.GetBytes(bits), 0);
        }

        /// <summary>
        /// CRC16 (MODBUS: полином 0xA001, начальное 0xFFFF) по байтам hex-строки сообщения, 4 hex-символа
        /// старшим байтом вперед; в сообщение дописывается переложенной (младшим вперед).
        /// CRC16/MODBUS over the bytes of a hex message string, as 4 hex characters high byte first;
        /// the message carries it rotated (low byte first).
        /// </summary>
        public static string getCRCString(string hex)
        {
            if (hex == null)
                hex = "";
            byte[] data = new byte[hex.Length / 2];
            hexToArrayNoRotate(data, 0, hex);

            ushort crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc.ToString("X4");
        }

        /// <summary>
        /// CRC32 (IEEE 802.3, как у zip) всего массива.
        /// CRC32 (IEEE 802.3, as in zip) of the whole array.
        /// </summary>
        public static uint getCRC32(ref byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            if (data != null)
            {
                foreach (byte b in data)
                {
                    crc ^= b;
                    for (int bit = 0; bit < 8; bit++)
                        crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return crc ^ 0xFFFFFFFF;
        }

        /// <summary>
        /// CRC8 Dallas/Maxim (полином 0x8C, начальное 0) всего массива: для 8 байт UID с его CRC в
        /// последнем байте результат 0.
        /// CRC8 Dallas/Maxim of the whole array; 8 UID bytes ending in their CRC give 0.
        /// </summary>
        public static byte getCRC8(ref byte[] data)
        {
            byte crc = 0;
            if (data != null)
            {
                foreach (byte b in data)
                {
                    crc ^= b;
                    for (int bit = 0; bit < 8; bit++)
                        crc = (crc & 1) != 0 ? (byte)((crc >> 1) ^ 0x8C) : (byte)(crc >> 1);
                }
            }
            return crc;
        }

        /// <summary>
        /// Байты переложенной hex-строки в buffer с offset: "0123456712345678" -> 0x78 0x56 ... 0x01.
        /// Writes the bytes of the rotated hex string into buffer from offset.
        /// </summary>
        public static void hexToArray(byte[] buffer, int offset, string hex)
        {
            hexToArrayNoRotate(buffer, offset, rotateBytes(hex));
        }

        /// <summary>
        /// Байты hex-строки по порядку в buffer с offset (сколько поместится; лишний символ не читается).
        /// Writes the bytes of the hex string in order into buffer from offset, as many as fit.
        /// </summary>
        public static void hexToArrayNoRotate(byte[] buffer, int offset, string hex)
        {
            if (buffer == null || hex == null)
                return;
            for (int i = 0; i + 1 < hex.Length && offset < buffer.Length; i += 2, offset++)
            {
                byte b;
                byte.TryParse(hex.Substring(i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b);
                buffer[offset] = b;
            }
        }

        /// <summary>
        /// Hex-строка count байт с offset, переложенная (обратна hexToArray).
        /// Hex string of count bytes from offset, rotated (the inverse of hexToArray).
        /// </summary>
        public static string arrayToHex(byte[] buffer, int offset, int count)
        {
            return rotateBytes(arrayToHexNoRotate(buffer, offset, count));
        }

        public static string arrayToHexNoRotate(byte[] buffer, int offset, int count)
        {
            StringBuilder sb = new StringBuilder(count * 2);
            for (int i = offset; i < offset + count; i++)
                sb.Append(buffer[i].ToString("X2"));
            return sb.ToString();
        }
    }
}

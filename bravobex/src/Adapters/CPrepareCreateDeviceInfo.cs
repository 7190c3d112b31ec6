/*
 * Collects device information as a sparse address-to-byte map and decodes typed values from it.
 * Bytes arrive either as a hex text string placed from a base address or through setDeviceInfo,
 * and later writes to the same address overwrite earlier ones. Readers treat any address never
 * written as 0, so the typed getters return a value instead of failing on gaps. Multi-byte values
 * are assembled from consecutive addresses in ascending order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace bravobex.Adapters
{
    public class CPrepareCreateDeviceInfo
    {
        private Dictionary<int, byte> _device_info = new Dictionary<int,byte>();


        public string MessageString
        { get; set; }

        public void parseDeviceInfoString(string str, int base_address)
        {
            if (String.IsNullOrEmpty(str))
            {
                return;
            }
            
            // Every two characters make one byte, and an odd trailing character is ignored. For
            // example, "0AFF1" at base 10 gives address 10 = 0x0A and address 11 = 0xFF.
            int byte_pairs_count = str.Length / 2;
            for (int i = 0; i < byte_pairs_count; i++)
            {
                 if ((i * 2 + 2) > str.Length )
                 {
                     break;
                 }
                 string str_byte = str.Substring(i * 2, 2);
                 Byte b = 0;
                 // A pair that is not valid hex stores 0, since TryParse leaves b at 0 on failure,
                 // and the loop moves on.
                 Byte.TryParse(str_byte, NumberStyles.HexNumber, null, out b);
                 setDeviceInfo(base_address + i, b);
            }
        }

        /// <summary>
        /// Inserts or overwrites the single byte at address.
        /// </summary>
        public void setDeviceInfo(int address, Byte data)
        {
            if(_device_info.ContainsKey(address))
            {
                _device_info[address] = data;
                return;
            }
            _device_info.Add(address, data);
        }

        /// <summary>
        /// Writes data to address, address+1 and so on; a null array does nothing.
        /// </summary>
        public void setDeviceInfo(int address, Byte[] data)
        {
            if (data == null)
            {
                return;
            }
            for (int i = 0; i < data.Length; i++)
            {
                if (_device_info.ContainsKey(address))
                {
                    _device_info[address] = data[i];
                }
                else
                {
                    _device_info.Add(address, data[i]);
                }
                address++;
            }
        }

        public byte getDeviceInfoByte(int address)
        {
            if (_device_info.ContainsKey(address) == false)
            {
                return 0;
            }
            return _device_info[address];
        }

        public ushort getDeviceInfoShort(int address)
        {
            Byte[] bs = new Byte[2];
            for (int i = 0; i < 2; i++)
            {
                bs[i] = getDeviceInfoByte(address + i);
            }
            // BitConverter follows the machine's byte order. On little-endian hardware the byte at
            // address is the low byte, so 0x34 then 0x12 yields 0x1234.
            ushort res = BitConverter.ToUInt16(bs, 0);
            return res;
        }

        public float getDeviceInfoFloat(int address)
        {
            Byte[] bs = new Byte[4];
            for (int i = 0; i < 4; i++)
            {
                bs[i] = getDeviceInfoByte(address + i);
            }
            // Four consecutive bytes are read as an IEEE 754 single in machine byte order; missing
            // bytes count as 0.
            float res = BitConverter.ToSingle(bs, 0);
            return res;
        }

        public DateTime getDeviceInfoTime(int address)
        {
            float ot = getDeviceInfoFloat(address);
            DateTime res = DateTime.MinValue;
            try
            {
                // The float is taken as an OLE Automation date. Any value FromOADate rejects
                // leaves DateTime.MinValue, and float precision limits how finely the time is
                // resolved.
                res = DateTime.FromOADate(ot);
            }
            catch (Exception)
            { }
            return res;
        }

        public DateTime getDeviceInfoTimeProtocolFormat(int address)
        {
            string time_str = "";
            for (int i = 0; i < 5; i++)
            {
                Byte b = getDeviceInfoByte(address + i);
                // Five bytes become a ten-character uppercase hex string; for example, 0x01 and
                // 0xAB append "01AB". parseTimeString then interprets that string.
                time_str += b.ToString("X2");
            }
            return AdaptersCommonFunctions.parseTimeString(time_str);
        }
    }
}

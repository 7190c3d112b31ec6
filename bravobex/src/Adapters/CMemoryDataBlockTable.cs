/*
 * Holds a firmware image as memory blocks keyed by base address, along with its size, start
 * address, CRC and a cancel flag. updateCRC rebuilds the image from the blocks to compute its
 * checksum. ConfirmAddress and getUnconfirmedBaseAddress let a transfer mark blocks as delivered
 * and find the next pending one.
 */
using System.Collections.Generic;
using System.Linq;

namespace bravobex.Adapters
{
    public class CMemoryDataBlockTable
    {
        private Dictionary<int, CMemoryDataBlock> _data = new Dictionary<int, CMemoryDataBlock>();

        public CMemoryDataBlockTable()
        {
            IsOperationCancelled = false;
        }

        public Dictionary<int, CMemoryDataBlock> Data
        {
            get
            {
                return _data;
            }
        }

        public CMemoryDataBlock getDataBlock(int address)
        {
            if (!_data.ContainsKey(address))
                return null;
            return _data[address];
            
        }

        /// <summary>
        /// Получить максимальный адрес
        /// </summary>
        /// <returns></returns>
        public int getMaxAddress()
        {
            // Enumerable.Max throws InvalidOperationException when the table has no blocks.
            return _data.Keys.Max<int>();
        }

        public int Address
        {
            get;
            set;
        }

        public int Size
        {
            get;
            set;
        }

        public uint CRC
        {
            get;
            set;
        }

        public bool IsOperationCancelled
        {
            get;
            set;
        }

        public void updateCRC()
        {
            var firmware_size = Size;
            // An empty image gets 0xFFFFFFFF without computing a checksum.
            if (firmware_size == 0)
            {
                CRC = 0xFFFFFFFF;
                return;
            }

            var full_data = new byte[firmware_size];
            int index = 0;
            // Blocks are joined in dictionary enumeration order and cut at Size: three 16-byte
            // blocks with Size 40 give 48 bytes, and the last 8 are dropped.
            foreach (var block_kvp in _data)
            {
                var block_data = block_kvp.Value;
                if (block_data != null)
                {
                    var data = block_data.getData();
                    if (data != null)
                    {
                        for (int i = 0; i < data.Length; i++)
                        {
                            if (index < firmware_size)
                                full_data[index] = data[i];
                            index++;
                        }
                    }
                }
            }

            CRC = AdaptersCommonFunctions.getCRC32(ref full_data);
        }

        public void ConfirmAddress(int address)
        {
            CMemoryDataBlock block = getDataBlock(address);
            if (block != null)
                block.IsConfirmed = true;
        }

        public int getUnconfirmedBaseAddress(int start_address, int end_address, int step)
        {
            int result = -1;
            // Returns the first existing unconfirmed block in [start_address, end_address), or -1,
            // skipping missing addresses. With blocks 0, 16 and 32 and only 0 confirmed, (0, 48,
            // 16) returns 16. A step of 0 checks start_address alone.
            for (int address = start_address; address < end_address; address+=step)
            {
                CMemoryDataBlock block = getDataBlock(address);

                if (block != null)
                    if (!block.IsConfirmed)
                    {
                        result = address;
                        break;
                    }
                    if (step == 0)
                        break;
            }
            return result;
        }

        public int getProgressPercent(int address)
        {
            int result = 0;

            if (Size != 0)
            {
                // Address 32 with Size 40 gives 80; values above 100 are capped.
                result = (int)(((float)address / (float)Size) * 100);
                if (result > 100)
                    result = 100;
            }

            return result;
        }
    }
}

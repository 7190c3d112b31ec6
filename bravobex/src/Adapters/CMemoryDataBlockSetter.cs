/*
 * Loads a firmware image from a file into a device's firmware table as 16-byte blocks keyed by
 * base address, then recomputes the table's CRC. fillMemoryDataTable checks the path and picks a
 * loader by file extension. The .bin loader reads the file in 16-byte chunks, and the private
 * overload slices an in-memory buffer the same way. Both loaders first clear the table, reset its
 * address and set its size. Both return false when the object is not an IObjectControllerBase or
 * the table has no dictionary.
 */
using System.IO;

namespace bravobex.Adapters
{
    public class CMemoryDataBlockSetter
    {
        /// <summary>
        /// Заполнить блоки памяти вашего устройства
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="device_object"></param>
        /// <returns></returns>
        static public bool fillMemoryDataTable(string filename, object device_object)
        {
            if (string.IsNullOrEmpty(filename))
                return false;

            if (!System.IO.File.Exists(filename))
                return false;

            // Path.GetExtension keeps the leading dot and the comparisons are case-sensitive, so
            // "fw.BIN" falls through to false.
            string extension = Path.GetExtension(filename);

            if (extension == ".bin")
                return fillMemoryDataTableFromBinFile(filename, device_object);
            else if (extension == ".sprfw")
                return fillMemoryDataTableFromEncodedFile(filename, device_object);

            return false;
        }

        /// <summary>
        /// Разбить бин-файл на блоки
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="device_object"></param>
        /// <returns></returns>
        static public bool fillMemoryDataTableFromBinFile(string filename, object device_object)
        {
            if (string.IsNullOrEmpty(filename))
                return false;

            if (!System.IO.File.Exists(filename))
                return false;

            bool result = true;

            IObjectControllerBase device = device_object as IObjectControllerBase;
            if (device == null)
                return false;

            var memory_table = device.getFirmwareTable();
            memory_table.Address = 0;
            var dictionary_table = memory_table.Data;
            if (dictionary_table == null)
                return false;

            // Old blocks and size are discarded so the table holds only this file.
            dictionary_table.Clear();
            memory_table.Size = 0;

            int current_address = 0;
            // FileShare.ReadWrite lets the file open even while another process has it open for
            // writing.
            BinaryReader reader = new BinaryReader(System.IO.File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            try
            {
                int bytes_read = 0;
                do
                {
                    var data = new byte[16];
                    bytes_read = reader.Read(data, 0, 16);
                    if (bytes_read > 0)
                    {
                        var block = new CMemoryDataBlock(current_address, 16);
                        // All 16 bytes are copied even after a short final read, and the unread
                        // tail stays zero. A 40-byte file gives blocks at 0, 16 and 32, the last
                        // with 8 data bytes and 8 zeros, and Size 40.
                        block.setData(data, 0, 16);
                        dictionary_table.Add(current_address, block);
                        memory_table.Size += bytes_read;
                    }
                    // The address still advances after the final zero-byte read, but no block is
                    // added for it.
                    current_address += 16;

                } while (bytes_read > 0);

                memory_table.updateCRC();
            }
            catch (EndOfStreamException)
            {
                // The result becomes false, while blocks already added stay in the table.
                result = false;
            }
            finally
            {
                if (reader!=null)
                reader.Close();
            }
            return result;
        }

        static public bool fillMemoryDataTableFromEncodedFile(string filename, object device_object)
        {
            return true;
        }

        static private bool fillMemoryDataTable(object device_object, byte[] data, int start_index, int firmware_size)
        {
            IObjectControllerBase device = device_object as IObjectControllerBase;
            if (device == null)
                return false;

            var memory_table = device.getFirmwareTable();
            memory_table.Address = 0;
            memory_table.IsOperationCancelled = false;
            var dictionary_table = memory_table.Data;
            if (dictionary_table == null)
                return false;

            dictionary_table.Clear();
            memory_table.Size = firmware_size;

            int current_address = 0;
            // Full blocks come first, then a partial tail: firmware_size 40 gives blocks at 0 and
            // 16 and a third at 32 with the remaining 8 bytes. If data is too short for a block,
            // setData leaves that block zeroed.
            int blocks_count = firmware_size / 16;
            for (int i = 0; i < blocks_count; i++)
            {
                var block = new CMemoryDataBlock(current_address, 16);
                block.setData(data, i * 16 + start_index, 16);
                dictionary_table.Add(current_address, block);
                current_address += 16;
            }
            if (blocks_count * 16 < firmware_size)
            {
                var block = new CMemoryDataBlock(current_address, 16);
                block.setData(data, blocks_count * 16 + start_index, firmware_size - blocks_count * 16);
                dictionary_table.Add(current_address, block);
            }
            memory_table.updateCRC();

            return true;
        }
    }
}

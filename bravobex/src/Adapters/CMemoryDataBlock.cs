using System.Text;

namespace bravobex.Adapters
{
    /// <summary>
    /// Блок данных во внутренней памяти устройства
    /// </summary>
    public class CMemoryDataBlock
    {
        /// <summary>
        /// Подтвержден прием
        /// </summary>
        private bool _is_confirmed;
        /// <summary>
        /// Блок памяти с данными
        /// </summary>
        private byte[] _data;
        /// <summary>
        /// Базовый адрес блока памяти
        /// </summary>
        private int _base_address;

        /// <summary>
        /// Создание нового блока памяти
        /// </summary>
        /// <param name="base_address">Базовый адрес памяти</param>
        /// <param name="size">Размер блока памяти</param>
        public CMemoryDataBlock(int base_address, int size)
        {
            // A block always has the fixed size it was created with. Bytes that are never written
            // stay zero.
            _base_address = base_address;
            _data = new byte[size];
            return;
        }

        /// <summary>
        /// Подтвержден ли блок памяти
        /// </summary>
        public bool IsConfirmed
        {
            get
            {
                return _is_confirmed;
            }
            set
            {
                _is_confirmed = value;
            }
        }

        /// <summary>
        /// Записать данные в блок памяти
        /// </summary>
        /// <param name="data">Данные</param>
        public void setData(byte[] data, int start_index, int length)
        {
            if (data == null)
                return;
            // A source range that runs past the end of the array, or a length larger than the
            // block, is ignored without an error and leaves the block unchanged.
            if (data.Length < start_index + length)
                return;
            if (length > _data.Length)
                return;

            for (int i = 0; i < length; i++)
            {
                // Data is always written from the start of the block. The base address does not
                // affect where the bytes go.
                _data[i] = data[start_index + i];
            }

            return;
        }

        /// <summary>
        /// Получить данные блока памяти
        /// </summary>
        /// <returns></returns>
        public byte[] getData()
        {
            // Returns the internal array itself, so changes made by the caller change the block.
            return _data;
        }

        /// <summary>
        /// Формирует строку для сообщения
        /// Переводит данные блока памяти в шестнадцетеричном представлении в символьную строку
        /// </summary>
        /// <returns>Строка, готовая для передачи в сообщении</returns>
        public string getMessageString()
        {
            StringBuilder sb = new StringBuilder();
            // Each byte becomes two uppercase hex characters, so a 16-byte block gives a
            // 32-character string.
            foreach (byte b in _data)
            {
                sb.Append(b.ToString("X2"));
            }

            return sb.ToString();
        }
    }
}

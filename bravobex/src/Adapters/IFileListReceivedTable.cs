using System;
using System.Collections.Generic;

namespace bravobex.Adapters
{
    /// <summary>
    /// Tracks which archive files of a controller have been received, the time range covered and
    /// the timeout retries.
    /// </summary>
    public interface IFileListReceivedTable
    {
        IObjectControllerBase Owner
        {
            get;
            set;
        }
        /// <summary>
        /// Минимальная дата для которых считывались записи
        /// </summary>
        DateTime MinTime
        {
            get;
            set;
        }
        /// <summary>
        /// Максимальная дата для которых считывались записи
        /// </summary>
        DateTime MaxTime
        {
            get;
            set;
        }
        /// <summary>
        /// True once the received records reach the number required by NeedReceivedRecords.
        /// </summary>
        bool isAllDataReceived();
        /// <summary>
        /// Количество необходимых записей
        /// </summary>
        int NeedReceivedRecords
        {
            get;
            set;
        }
        
        void clear();
        /// <summary>
        /// Marks the given file as received, which counts towards getReceivedDataCount.
        /// </summary>
        void setReceivedFlag(IHardwareFileDescriptor file_descriptor);

        /// <summary>
        /// Количество полученных записей из файлов
        /// </summary>
        /// <returns></returns>
        int getReceivedDataCount();
        /// <summary>
        /// Время последней считанной записи
        /// </summary>
        DateTime LastUpdateTime
        {
            get;
            set;
        }
        /// <summary>
        /// Copies this table's state into the target table.
        /// </summary>
        void copyTo(IFileListReceivedTable table);
        List<IHardwareFileDescriptor> getFileDescriptors();
        /// <summary>
        /// Количество попыток obtain-timeout
        /// </summary>
        int TimeoutAttempts
        {
            // Number of timeout retries made while fetching files.
            get;set;
        }

        /// <summary>
        /// Утановить таймер тайм-аутов
        /// </summary>
        /// <param name="interval"></param>
        void enableTimeoutTimer(int interval, Action<object> _onTimeout);
        
        /// <summary>
        /// Отключить таймер тайм-аутов
        /// </summary>
        void disableTimeoutTimer();

        /// <summary>
        /// Поиск дескриптора файла по ID этого файла
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        IHardwareFileDescriptor findDescriptorByID(uint id);
    }
}

/*
 * Describes a device file and the progress of receiving it in blocks. It covers identity (name,
 * index, ID and type), size, modification time and CRC. Progress is tracked through received bytes
 * and blocks, the total block count, the last received block index and a received flag. It can
 * also recompute its CRC and return the file as bytes.
 */
using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Атрибуты файла
    /// </summary>
    public interface IHardwareFileDescriptor
    {
        string FileName
        {
            get;
            set;
        }
        int FileIndex
        {
            get;
            set;
        }
        int FileSize
        {
            get;
            set;
        }
        DateTime ModifyTime
        {
            get;
            set;
        }
        uint CRC
        {
            get;
            set;
        }
        uint FileType
        {
            get;
            set;
        }
        uint ID
        {
            get;
            set;
        }
        int BytesReceived
        {
            get;set;
        }
        int BlocksReceived
        {
            get;
            set;
        }
        bool IsReceived
        {
            get;
            set;
        }
        uint TotalBlocksCount
        {
            get;
            set;
        }
        int LastReceivedBlockIndex
        {
            get;
            set;
        }
        uint updateCRC();
        byte[] getBytes();
    }
}

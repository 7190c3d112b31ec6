/*
 * Describes a file exchanged with hardware: its path, size, CRC and type, plus counters for a
 * block-by-block transfer. Size and CRC are read from the file on disk. A missing or blank path
 * gives 0 or an empty array instead of an exception.
 */
using System;

namespace bravobex.Adapters
{
  public class CHardwareFileDescriptor : IHardwareFileDescriptor
  {
    public CHardwareFileDescriptor()
    {
      IsReceived = false;
    }
    public CHardwareFileDescriptor(string filename)
    {
      FileName = filename;
      if (!string.IsNullOrWhiteSpace(filename))
        if (System.IO.File.Exists(filename))
        {
          System.IO.FileInfo fileInfo = new System.IO.FileInfo(filename);
          // FileSize is set only when the file exists; otherwise it stays 0.
          FileSize = (int)fileInfo.Length;
        }
      IsReceived = false;
    }
    public uint updateCRC()
    {
      // CRC is reset first, so a missing file leaves CRC at 0 rather than an older value.
      // Otherwise it becomes the CRC-32 of the whole file content.
      CRC = 0;
      if (string.IsNullOrWhiteSpace(FileName)) return CRC;
      if (!System.IO.File.Exists(FileName)) return CRC;
      
      byte[] buffer = System.IO.File.ReadAllBytes(FileName);
      CRC = AdaptersCommonFunctions.getCRC32(ref buffer);
      return CRC;
    }


    public byte[] getBytes()
    {
      if (string.IsNullOrWhiteSpace(FileName)) return new byte[0];
      if (!System.IO.File.Exists(FileName)) return new byte[0];
      
      return System.IO.File.ReadAllBytes(FileName);
    }


    public string FileName { get; set; }
    public int FileIndex { get; set; }
    public int FileSize { get; set; }
    public DateTime ModifyTime { get; set; }
    public uint CRC { get; set; }

    public uint FileType { get; set; }
    public uint ID { get; set; }


    public int BytesReceived { get; set; }
    public int BlocksReceived { get; set; }
    public bool IsReceived { get; set; }
    public uint TotalBlocksCount { get; set; }
    public int LastReceivedBlockIndex { get; set; }
  }
}

/*
 * Thin wrappers around FtpWebRequest that list a remote directory, download a file, and upload a
 * local file or stream. The listing methods send LIST in passive binary mode with no proxy and no
 * keep-alive, read the whole reply as text and parse each line with FTPLineParser. One listing
 * keeps files and one keeps subdirectories. Transfers copy data in 1024-byte chunks, and network
 * or file errors are passed on to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;

namespace bravobex.FTP
{
    public static class FTPHelper
    {
        #region get

        /// <summary>
        /// Получить список файлов по соединению
        /// </summary>
        public static List<FTPLineResult> getFileList(FTPConnectionString connection_string)
        {
            // connection_string must not be null. Its three parts are passed straight to the
            // URL-based overload.
            return getFileList(connection_string.Url, connection_string.UserName, connection_string.Password);
        }

        /// <summary>
        /// Получить список файлов
        /// </summary>
        public static List<FTPLineResult> getFileList(string url, string user_name, string pass)
        {
            if (string.IsNullOrWhiteSpace(url))
                return null;

            List<FTPLineResult> results = new List<FTPLineResult>();
            var ftpRequest = (FtpWebRequest)WebRequest.Create(url);
            ftpRequest.UsePassive = true;
            ftpRequest.UseBinary = true;
            ftpRequest.KeepAlive = false;
            ftpRequest.Method = "LIST";
            ftpRequest.Proxy = null;
            ftpRequest.Credentials = new NetworkCredential(user_name, pass);
           
            string response = string.Empty;

            FtpWebResponse ftpResponse = null;
            StreamReader responseLineReader = null;

            try
            {
                //List lists files in remote directory
                //Directories represented by <DIR>

                ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                responseLineReader = new StreamReader(ftpResponse.GetResponseStream());
                // The whole listing is buffered in memory before parsing. The finally block then
                // closes the reader and response whether or not the read succeeded.
                response = responseLineReader.ReadToEnd();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (responseLineReader != null)
                    responseLineReader.Close();
            
                if (ftpResponse != null)
                    ftpResponse.Close();
            }

            // Splitting on CR and LF as separate characters leaves an empty entry between each
            // "\r\n" pair. Those entries, and any trailing empty one, are skipped below.
            foreach (String line in response.Split("\r\n".ToCharArray()))
            {
                if (line.Length == 0)
                    continue;
                //parse line to FTP Object
                FTPLineResult result = FTPLineParser.Parse(line);
                // Lines FTPLineParser cannot parse come back as null and are dropped, as are
                // directory entries.
                if (result != null)
                    if (!result.IsDirectory)
                    {
                        result.Url = url + result.Name;
                        results.Add(result);
                    }
            }
            return results;
        }

        /// <summary>
        /// Получить список файлов по соединению
        /// </summary>
        public static List<FTPLineResult> getDirectoryList(FTPConnectionString connection_string)
        {
            // Same as the file-list overload, but returns subdirectories. connection_string must
            // not be null.
            return getDirectoryList(connection_string.Url, connection_string.UserName, connection_string.Password);
        }

        /// <summary>
        /// Получить список директорий
        /// </summary>
        public static List<FTPLineResult> getDirectoryList(string url, string user_name, string pass)
        {
            if (string.IsNullOrWhiteSpace(url))
                return null;

            List<FTPLineResult> results = new List<FTPLineResult>();
            var ftpRequest = (FtpWebRequest)WebRequest.Create(url);
			ftpRequest.UsePassive = true;
            ftpRequest.UseBinary = true;
            ftpRequest.KeepAlive = false;
            ftpRequest.Method = "LIST";
            ftpRequest.Proxy = null;
            ftpRequest.Credentials = new NetworkCredential(user_name, pass);
           
            string response = string.Empty;
            FtpWebResponse ftpResponse = null;
            StreamReader responseLineReader = null;

            try
            {
                //List lists files in remote directory
                //Directories represented by <DIR>

                ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
                responseLineReader = new StreamReader(ftpResponse.GetResponseStream());
                response = responseLineReader.ReadToEnd();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (responseLineReader != null)
                    responseLineReader.Close();

                if (ftpResponse != null)
                    ftpResponse.Close();
            }

            foreach (String line in response.Split("\r\n".ToCharArray()))
            {
                if (line.Length == 0)
                    continue;
                //parse line to FTP Object
                FTPLineResult result = FTPLineParser.Parse(line);
                if (result != null)
				{
                    // The "." and ".." entries some servers list are excluded, so only real
                    // subdirectories are returned. Unlike getFileList, Url is not filled in here.
                    if (result.IsDirectory)
						if ((result.Name != "..") && (result.Name != "."))
							results.Add(result);
				}
            }
            return results;
        }

        /// <summary>
        /// maxLength above 0 caps the bytes written. For example, with 2500 the reads are 1024,
        /// 1024, then 452, and the loop stops. With 0 the whole file is copied. The callback gets
        /// the URL, bytes read so far and maxLength after each chunk. local_path is created or
        /// overwritten.
        /// </summary>
        public static void downloadFile(string url, string user_name, string pass, string local_path,
            long maxLength = 0,
            Action<string, long, long> progressCallback = null)
        {            
            var ftpRequest = (FtpWebRequest)WebRequest.Create(url);
            ftpRequest.Method = "RETR";
            ftpRequest.Credentials = new NetworkCredential(user_name, pass);
            ftpRequest.UsePassive = true;
            ftpRequest.UseBinary = true;
            ftpRequest.KeepAlive = false;

            // The response is obtained before the try block, so a failed connection throws here
            // before any local file is created.
            FtpWebResponse ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();          
            FileStream fs = null;
            Stream responseStream = null;
            try
            {
                responseStream = ftpResponse.GetResponseStream();
                fs = new FileStream(local_path, FileMode.Create, FileAccess.Write);
                byte[] buffer = new byte[1024];
              
                long read_count = 0;
             
                while (true)
                {
                    int reclen = buffer.Length;
                    if ((maxLength > 0) && (maxLength - read_count < reclen))
                        reclen = (int)(maxLength - read_count);
                    var count = responseStream.Read(buffer, 0, reclen);
                    if (count == 0)
                        break;
                    read_count += count;
                    fs.Write(buffer, 0, count);
                    if (progressCallback != null)
                        progressCallback(url, read_count, maxLength);
                    if (maxLength > 0)
                        if (read_count >= maxLength)
                            break;
                }
               
            }
            catch (Exception ex)
            {
                throw ex;

            }
            finally
            {
                if (responseStream != null)
                    responseStream.Close();

                if (fs != null)
                    fs.Close();

                if (ftpResponse != null)
                    ftpResponse.Close();
            }
        }

        #endregion

        #region put

        public static void uploadFile(string url, string user_name, string pass, string local_path)
        {
            using (Stream out_stream_local = new FileStream(local_path, FileMode.Open, FileAccess.Read))
            {
                string file_name = Path.GetFileName(local_path);
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(url + file_name);
                request.UsePassive = true;
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Proxy = null;
                request.KeepAlive = false;
                request.Credentials = new NetworkCredential(user_name, pass);
                Stream request_stream = request.GetRequestStream();
                if (request_stream != null)
                {
                    out_stream_local.Position = 0;
                    byte[] bytes = new byte[1024];
            
                    int readCount;
                    do
                    {
                        readCount = out_stream_local.Read(bytes, 0, bytes.Length);
                        //Write the bytes onto your FTP as it is read from the out_stream_local
                        request_stream.Write(bytes, 0, readCount);
                    } while (readCount > 0);

                    request_stream.Close();
                }
            }
        }

        /// <summary>
        /// local_path supplies only the remote file name. The data comes from out_stream, which is
        /// rewound to position 0 and so must be seekable. The method does not close out_stream.
        /// </summary>
        public static void uploadFile(string url, string user_name, string pass, string local_path, Stream out_stream)
        {            
            string file_name = Path.GetFileName(local_path);
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(url + file_name);            
            request.UsePassive = true;
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.Proxy = null;
            request.KeepAlive = false;            
            request.Credentials = new NetworkCredential(user_name, pass);
            Stream request_stream = request.GetRequestStream();
            if (request_stream != null)
            {
                out_stream.Position = 0;
                byte[] bytes = new byte[1024];
                int readCount;
                do
                {
                    readCount = out_stream.Read(bytes, 0, bytes.Length);
                    //Write the bytes onto your FTP as it is read from the out_stream
                    request_stream.Write(bytes, 0, readCount);
                } while (readCount > 0);

                request_stream.Close();
            }
        }


        #endregion

    }
}

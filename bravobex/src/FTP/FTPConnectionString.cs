namespace bravobex.FTP
{
    /// <summary>
    /// Строка соединения FTP
    /// </summary>
    public class FTPConnectionString
    {
        /// <summary>
        /// Used as a prefix: file names are appended directly, so the URL should end with "/".
        /// </summary>
        public string Url { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}

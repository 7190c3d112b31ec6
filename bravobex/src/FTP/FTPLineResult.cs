/*
 * Holds one entry of an FTP listing: name, time, directory flag, size and url. Setting Name is the
 * only way _name changes, and each set recomputes the read-only Extension from it.
 */
using System;

namespace bravobex.FTP
{
    public class FTPLineResult
    {
        private string _name = "";
        public string Name
        {
            get { return _name; }
            set { _name = value; updateExtension(); }
        }
        public System.DateTime DateTime { get; set; }
        public bool IsDirectory { get; set; }
        public long Size { get; set; }
        private string _extension = "";
        public string Extension
        {
            get { return _extension; }
        }
        private string _url = "";
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        private void updateExtension()
        {
            // A null, empty or whitespace name gives an empty extension, and Path.GetExtension is
            // not called.
            if (string.IsNullOrWhiteSpace(_name))
            {
                _extension = "";
                return;
            }
            // Path.GetExtension keeps the leading dot, so "Log.BRAVOBEX" gives ".bravobex" after lowering.
            _extension = System.IO.Path.GetExtension(_name);
            // A name with no dot gives an empty extension, which is stored as is.
            if (!string.IsNullOrWhiteSpace(_extension))
            {
                _extension = _extension.ToLower();
            }
        }
    }
}

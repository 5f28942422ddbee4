using System;
using System.IO;
using System.Text;

namespace XNetSocketClient
{
    /// <summary>
    /// Reads "key=value" lines under "[section]" headers of an INI file; names match without case.
    /// </summary>
    class XNetIniClass
    {
        private string _path;
        private Encoding _encoding;

        public XNetIniClass(string path, Encoding encoding)
        {
            _path = path;
            _encoding = encoding;
        }

        /// <summary>
        /// Returns an empty string when the file, the section or the key is missing.
        /// </summary>
        public string ReadStrValue(string section, string key)
        {
            if (!File.Exists(_path))
                return string.Empty;

            string curSection = null;
            foreach (string raw in File.ReadAllLines(_path, _encoding))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    curSection = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int pos = line.IndexOf('=');
                if (pos > 0 && string.Equals(curSection, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, pos).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(pos + 1).Trim();
            }
            return string.Empty;
        }
    }
}

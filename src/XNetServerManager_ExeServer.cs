/*
 * Manages the X-Net service when it runs as a plain executable. The exe path is built from the ini
 * file's serverPath and serverName entries and cached once the file exists. A running copy is
 * found by the exe's file name, and IsActive, Stop and Start all act on the first matching
 * process.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace XNetSocketClient
{
    class XNetServerManager_ExeServer
    {
        /// <summary>
        /// A new reader is built on each call, using the config path and UTF-8.
        /// </summary>
        private static XNetIniClass GetIni()
        {
            return new XNetIniClass(
                XNetUtility.Path_XNetConfig,
                System.Text.Encoding.UTF8);
        }

        static string _ver = string.Empty;
        static public string Version
        {
            get
            {
                // An empty string means not loaded yet, so a version that trims to empty is read
                // again on every access.
                if (_ver != string.Empty)
                    return _ver;

                _ver = GetIni().ReadStrValue("common", "version").Trim();
                return _ver;
            }
        }

        static string serverPath = string.Empty;
        private static string GetServerPath()
        {
            if (serverPath != string.Empty)
                return serverPath;

            XNetIniClass ini = GetIni();
            string path = ini.ReadStrValue("common", "serverPath").Trim();
            // Adds a separator only when needed; for example, "C:\xnet" with name "srv.exe" gives
            // "C:\xnet\srv.exe".
            if (path.Length > 1 && path[path.Length - 1] != '\\')
                path += "\\";

            string name = ini.ReadStrValue("common", "serverName");
            path += name;

            // A missing exe is not cached, so later calls check the disk again.
            if (!File.Exists(path))
                return string.Empty;

            serverPath = path;

            return path;
        }

        private static Process GetProcess(string path)
        {
            // Matching ignores the extension. Extra matches are disposed here, and the caller must
            // dispose the one returned.
            Process[] pro = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(path));
            for (int i = 1; i < pro.Length; i++) pro[i].Dispose();
            return pro.Length > 0 ? pro[0] : null;
        }

        static public bool IsActive
        {
            get
            {
                // A using block accepts null, so no process simply reports false.
                using (Process pro = GetProcess(GetServerPath()))
                    return pro != null;
            }
        }
        static public void Stop()
        {
            // Only the first matching process is killed.
            Process pro = GetProcess(GetServerPath());
            if (pro == null)
                return;

            pro.Kill();
            pro.Dispose();
        }
        static public string ErrInfo = string.Empty;
        static public bool Start(bool isNeedStop)
        {
            ErrInfo = string.Empty;
            string path = GetServerPath();
            if (path == string.Empty)
            {
                ErrInfo = "xnet service is not installed";
                return false;
            }

            ProcessStartInfo psi = new ProcessStartInfo(path);
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.CreateNoWindow = true;
            // CreateNoWindow takes effect only when UseShellExecute is false.
            psi.UseShellExecute = false;
            Process pro = GetProcess(path);
            // If a copy is running and isNeedStop is false, it is left as it is and no new process
            // starts.
            if (pro != null)
            {
                if (isNeedStop)
                {
                    pro.Kill();
                    Thread.Sleep(100);
                    Process.Start(psi);
                }
                pro.Dispose();
            }
            else
            {
                Process.Start(psi);
            }

            Thread.Sleep(100);

            // True means a start was attempted or a copy was already running; exceptions from
            // Process.Start are not caught.
            return true;
        }
    }
}

/*
 * Controls the Windows service named by ServerName through ServiceController. It offers the same
 * static members as the executable manager: Version, which is always empty here, plus IsActive,
 * Stop, Start and ErrInfo.
 */
using System;
using System.ServiceProcess;

namespace XNetSocketClient
{
    class XNetServerManager_WinServer
    {
        public const string ServerName = "X-Net Communication";
        static public string ErrInfo = string.Empty;
        static public string Version
        {
            get
            {
                return "";
            }
        }

        static public bool IsActive
        {
            get
            {
                // Reading Status on a service that is not installed throws
                // InvalidOperationException, and both IsActive and Stop let that exception reach
                // the caller.
                using (ServiceController sc = new ServiceController(ServerName))
                    return sc.Status == ServiceControllerStatus.Running;

            }
        }
        static public void Stop()
        {
            using (ServiceController sc = new ServiceController(ServerName))
            {
                if (sc.Status == ServiceControllerStatus.Stopped)
                    return;

                // Stop returns without waiting for the service to reach Stopped.
                sc.Stop();
            }
        }
        static public bool Start(bool isNeedStop)
        {
            ErrInfo = string.Empty;
            ServiceController sc = new ServiceController(ServerName);
            try
            {
                ServiceControllerStatus status = sc.Status;
                if (isNeedStop && status == ServiceControllerStatus.Running)
                {
                    sc.Stop();
                    // On timeout WaitForStatus throws, and the catch below turns that into false.
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMilliseconds(3000));
                    status = sc.Status;

                }

                // A running service is left as it is, and a pending state is only waited on.
                if (status == ServiceControllerStatus.Stopped)
                    sc.Start();
                else if (status == ServiceControllerStatus.Paused)
                    sc.Continue();

                // Waits up to 10 seconds; a timeout or a failed start ends in the catch, which
                // puts the message in ErrInfo.
                sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(10000));

                return true;
            }
            catch (Exception ex)
            {
                ErrInfo = ex.Message;
                return false;
            }
            finally
            {
                // Runs on every path, so the controller is released even after an exception.
                sc.Close();
                sc.Dispose();
            }
        }
    }
}

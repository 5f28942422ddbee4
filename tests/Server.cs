using XNetServerStub;

namespace XNetSocketClient.Tests
{
    /// <summary>
    /// Starts the XNet server stand-in of stubs/ on a free 127.0.0.1 port, playing a PLC_XD with
    /// the addresses, device ID and password below.
    /// </summary>
    static class Server
    {
        public const string Ip = "127.0.0.1";
        public const ushort NetAddr = 0x0102, DevAddr = 0x0304;
        public const string DevId = "003-000-000-1A2B-0042", Password = "secret";

        public static int Start()
        {
            return new XNetServer(NetAddr, DevAddr, DevId, Password).Start(0);
        }

        public static XNet Find(int port)
        {
            string errmsg;
            return XNet.FindLocalDevice(Ip, port, DeviceType.PLC_XD, out errmsg);
        }
    }
}

/*
 * Byte constants for network configuration requests: a read or write direction and the type of
 * parameter being configured.
 */
namespace XNetSocketClient
{
    class XNetworkConfigConstParam
    {
        public const byte READ = 0;
        public const byte WRITE = 1;
        public const byte TYPE_PortParam = 1;
        public const byte TYPE_DeviceParam = 2;
        public const byte TYPE_Route = 3;
        public const byte TYPE_SLP = 4;
        public const byte TYPE_WifiParam = 10;
    }


}

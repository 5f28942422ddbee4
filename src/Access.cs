/*
 * Byte constants naming request kinds and access modes used when building requests; the manage
 * kinds sit at 128 and above, the common kinds below 128.
 */
namespace XNetSocketClient
{
    class AccessType
    {
        //manage
        public const byte Manage_delete_socket=128;
        public const byte Manage_config_comport=129;
        public const byte Manage_delete_comport=130;
        //common
        public const byte Common_find_device = 0;
        public const byte Common_config_network = 1;
        public const byte Common_BitWord = 2;
        public const byte Common_Stream = 3;
        public const byte Common_Connect_Remote_Device = 5;
        public const byte Common_find_device_byid = 7;
        public const byte REMOTE_ACCESS = 32;
        public const byte Ethernet_Scan = 9;
    }
    class AccessMode
    {
        /// <summary>
        /// The write mode is the read mode with bit 7 set: 0x81 = 0x01 | 0x80.
        /// </summary>
        public const byte BWO_reliable_nourgent_read = 0x01;
        public const byte BWO_reliable_nourgent_write = 0x81;
    }
}

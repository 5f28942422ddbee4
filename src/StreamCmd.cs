/*
 * Byte codes for stream access: an object type for the PLC stream and command words to apply for,
 * begin, poll and stop reads and writes.
 */
namespace XNetSocketClient
{
    class ObjType
    {
        public const byte Stream_PLC = 0x01;
    }
    //流访问命令字
    class StreamCmd
    {
        public const byte Apply_Read = 0x01;
        public const byte Apply_Write = 0x02;

        public const byte Begin_Read_async = 0x11;
        public const byte Begin_Write_async = 0x12;
        public const byte Begin_Read_sync = 0x13;
        public const byte Begin_Write_sync = 0x14;

        public const byte ReadWrite_Status = 0x21;

        public const byte Stop = 0x80;
    }
}

/*
 * Declares the whole-block config read/write interface and a device-type enum.
 */
namespace XNetSocketClient
{
    public interface IXNetConfigReadWrite2
    {
        void Config_Read(byte[] buf);
        void Config_Write(byte[] buf);
    }

    public enum DeviceType: int//根据采集器登录框的选项更改
    {
        PLC_XD = 1,
        GBOX_4G = 2,
        WBOX = 3,
        PLC_XE = 4,
    }
}

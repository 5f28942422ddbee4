/*
 * Declares shared enums and an interface for the XNet client. The config read/write interface
 * addresses network settings by com number with a raw byte buffer, and addresses registers by a
 * PLCRegType, an offset and a short array. XNetErrShowEnum is internal, while the other types are
 * public.
 */
using System.Net.Sockets;

namespace XNetSocketClient
{
	enum XNetErrShowEnum
	{
		Success=0, //succeed
		OnlyErrCode=1,//	 通过返回值获得结果
		OutTime=2, //time out
		Failure=3, //fail
		NotShowing=4, //do not show 
		AllShowing=5, //show all 
	}

    /// <summary>
    /// Byte-backed, so each value fits in one byte. Values run from 1 to 20 and then from 128 to
    /// 145, and 132 is left out.
    /// </summary>
    public enum PLCRegType : byte
    {
        X = 1,
        Y = 2,
        M = 3,
        S = 4,
        T = 5,
        C = 6,
        ET = 7,
        HM = 8,
        HS = 9,
        HT = 10,
        HC = 11,
        HSC = 12,
        SM = 13,
        SSM = 14,
        TG = 15,
        HTG = 16,
        PF = 17,
        SEM = 18,
        STG = 19,
        HSTG = 20,
        D = 128,
        TD = 129,
        CD = 130,
        SD = 131,
        ETD = 133,          //ET[0],READ/WRITE(TD)
        ID = 134,           //I
        QD = 135,           //Q
        HD = 136,
        HTD = 137,
        HCD = 138,
        HSCD = 139,
        HSD = 140,          //HS		 
        FD = 141,
        SFD = 142,
        SSFD = 143,
        SSD = 144,          //SS
        FS = 145,
    }

    //xd device
	public enum SupportNetType : byte
	{
		None=0,
		Modbus=1,
		Free=2,
		XNet=3
	}

    /// <summary>
    /// Network settings travel as raw bytes keyed by a com number, while register access works on
    /// 16-bit values starting at an offset.
    /// </summary>
    public interface IXNetConfigReadWrite
    {
        void ConfigNetwork_Read(byte comNum, byte[] buf);
        void ConfigNetwork_Write(byte comNum, byte[] buf);
        void Write(PLCRegType regType, int offset, short[] buf);
        void Read(PLCRegType regType, int offset, short[] buf);
    }

    /// <summary>
    /// Int-backed, so these values can be passed as com numbers; AUTO_SEARCH is 0.
    /// </summary>
    public enum XNetComNumType : int
    {
        //for SLP
        AUTO_SEARCH=0, ETHERNET=129,VIRTUAL_PORT=240
    } 
}

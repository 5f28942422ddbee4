/*
 * Holds the process-wide PLC connection and routes register reads and writes to it.
 * XNetGlobal.Connect opens a TCP link and wraps it in a new XNet. It also builds an XNetComm that
 * shares that XNet, and only then drops the previous connection, so Instance and Comm always
 * switch together. XNetComm chooses bit or word transfers from the byte value of the register
 * type. RegAddr and PLCSpecialReg name fixed registers, such as the one WriteFlashValidate sets.
 */
using System;
using System.IO.Ports;


namespace XNetSocketClient
{
    struct RegAddr
    {
        public PLCRegType RegType;
        public int Num;

        public RegAddr(PLCRegType regType, int num)
        {
            this.RegType = regType;
            this.Num = num;

        }
    }

    class PLCSpecialReg
    {
        /// <summary>
        /// Offset 0x2F in the SSD area; WriteFlashValidate stores 0x0303 there.
        /// </summary>
        public static readonly RegAddr WriteFlashValidate = new RegAddr(PLCRegType.SSD, 0x2F);
    }

    class XNetGlobal
    {
        private static XNet _instance;
        private static XNetComm _comm;

        public static XNet Instance
        {
            get
            {
                //建立新的连接的时候需要创建新的对象，而不是从这里拿
                if (_instance == null)
                    XNetGlobal.Connect(DeviceType.PLC_XD, "127.0.0.1", 2323, 0);

                return _instance;
            }
        }

        public static XNetComm Comm
        {
            get { return _comm; }
        }

        /// <param name="comPort">需要激活的端口      0   表示不激活任何端口</param>
        public static void Connect(DeviceType devType, string ip, int port, int comPort)
        {
            var oldInstance = _instance;
            CommTcp tcp = new CommTcp(ip, port);
            // A failure throws before any static field changes, so the previous connection stays
            // in use.
            if (!tcp.Connect())
                throw new Exception(XNetUtility.NationString("未建立起通信连接_en:No communication connection established"));
            _instance = new XNet(new XNetConnectParams(comPort, devType, null, null), tcp);
            _comm = new XNetComm(_instance);

            // The old link is disconnected only after the new one is stored, and its errors are
            // swallowed so a dead old link cannot stop the switch.
            try
            {
                if (oldInstance != null)
                    oldInstance.Disconnect();
            }
            catch (Exception)
            {

            }
            _instance.Connect_Find_Device();
        }
    }

    public class XNetComm : IXNetConfigReadWrite
    {
        private XNet _net;

        public XNetComm(XNet net)
        {
            this._net = net;
        }

        private bool IsBit(PLCRegType type)
        {
            //SSD小于80   Super 80 到 FF之间    高8位+低8位
            return (byte)type < 0x80;
        }

        internal void Write(byte regType, int offset, short[] buf)
        {
            // Whether a RegAddr such as WriteFlashValidate is sent as bits or words depends on the
            // byte value of its register type under IsBit.
            if (IsBit((PLCRegType)regType))
                _net.WriteBits(regType, offset, buf);
            else
                _net.WriteWords(regType, offset, buf);
        }

        internal void Read(byte regType, int offset, short[] buf)
        {
            if (IsBit((PLCRegType)regType))
                _net.ReadBits(regType, offset, buf);
            else
                _net.ReadWords(regType, offset, buf);
        }

        public void Write(PLCRegType regType, int offset, short[] buf)
        {
            Write((byte)regType, offset, buf);
        }

        public void Read(PLCRegType regType, int offset, short[] buf)
        {
            Read((byte)regType, offset, buf);
        }

        internal void Write(RegAddr addr, short[] buf)
        {
            Write((byte)addr.RegType, addr.Num, buf);
        }
        internal void Read(RegAddr addr, short[] buf)
        {
            Read((byte)addr.RegType, addr.Num, buf);
        }

        public void ConfigNetwork_Read(byte comNum, byte[] buf)
        {
            _net.ConfigNetwork_Read(comNum, buf);
        }

        public void ConfigNetwork_Write(byte comNum, byte[] buf)
        {
            _net.ConfigNetwork_Write(comNum, buf);
        }

        internal void WriteFlashValidate()
        {
            Write(PLCSpecialReg.WriteFlashValidate, new short[] { 0x0303 });
        }
    }
}

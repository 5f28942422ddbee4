using System;

namespace XNetSocketClient
{
    /// <summary>
    /// Settings of one PLC serial port, named by its port ("COM1" and so on). On the PLC it is one
    /// block of TOTAL_LEN bytes: the SupportNetType, the settings, then zeros.
    /// </summary>
    [Serializable]
    public abstract class XNetworkConfig : ConfigData
    {
        const int TOTAL_LEN = 64;
        const int LEN_CHAR = 8;

        public string ComNum
        {
            get { return Name; }
            set { Name = value; }
        }
        public string DataBits;
        public string CheckBits;
        public string StopBits;
        public ushort ResponseTimeout;

        protected abstract SupportNetType NetType { get; }

        /// <summary>
        /// A new Modbus config with valid settings and no port yet.
        /// </summary>
        public static XNetworkConfig Create()
        {
            return new XNetworkConfig_Modbus
            {
                BaudRate = "9600",
                DataBits = "8",
                CheckBits = "Even",
                StopBits = "1",
                ResponseTimeout = 300,
                StationNum = 1,
                Mode = "RTU",
                SendDelayTime = 0,
                RetryTimes = 3,
            };
        }

        public void Write(IXNetConfigReadWrite rw)
        {
            var buf = new byte[TOTAL_LEN];
            var bw = new BufWriter(buf);
            bw.Write((byte)NetType);
            bw.Write((byte)XNetConfigParams.SupportDataBits[DataBits]);
            bw.Write((byte)XNetConfigParams.SupportCheckBits[CheckBits]);
            bw.Write((byte)XNetConfigParams.SupportStopBits[StopBits]);
            bw.Write(ResponseTimeout);
            ToBuf(bw);
            rw.ConfigNetwork_Write((byte)XNetConfigParams.SupportComNum[ComNum], buf);
        }

        /// <summary>
        /// Returns null when the port runs neither Modbus nor the free protocol.
        /// </summary>
        public static XNetworkConfig Read(IXNetConfigReadWrite rw, string name)
        {
            var buf = new byte[TOTAL_LEN];
            rw.ConfigNetwork_Read((byte)XNetConfigParams.SupportComNum[name], buf);
            var br = new BufReader(buf);
            XNetworkConfig config;
            switch ((SupportNetType)br.ReadByte())
            {
                case SupportNetType.Modbus: config = new XNetworkConfig_Modbus(); break;
                case SupportNetType.Free: config = new XNetworkConfig_Free(); break;
                default: return null;
            }
            config.ComNum = name;
            config.DataBits = XNetConfigParams.SupportDataBits[br.ReadByte()];
            config.CheckBits = XNetConfigParams.SupportCheckBits[br.ReadByte()];
            config.StopBits = XNetConfigParams.SupportStopBits[br.ReadByte()];
            config.ResponseTimeout = br.ReadUInt16();
            config.FromBuf(br);
            return config;
        }

        internal abstract void ToBuf(BufWriter bw);
        internal abstract void FromBuf(BufReader br);

        internal static void WriteChar(BufWriter bw, string str)
        {
            bw.Write(XNetUtility.StringToBuf(str, LEN_CHAR));
        }

        internal static string ReadChar(BufReader br)
        {
            var arr = new byte[LEN_CHAR];
            for (int i = 0; i < arr.Length; i++)
                arr[i] = br.ReadByte();
            return XNetUtility.StringFromBuf(arr);
        }
    }

    [Serializable]
    public class XNetworkConfig_Modbus : XNetworkConfig
    {
        public string BaudRate;
        public byte StationNum;
        public string Mode;
        public byte SendDelayTime;
        public byte RetryTimes;

        protected override SupportNetType NetType { get { return SupportNetType.Modbus; } }

        internal override void ToBuf(BufWriter bw)
        {
            bw.Write((byte)XNetConfigParams.SupportBaudRates[BaudRate]);
            bw.Write(StationNum);
            bw.Write((byte)XNetConfigParams.SupportModbusMode[Mode]);
            bw.Write(SendDelayTime);
            bw.Write(RetryTimes);
        }

        internal override void FromBuf(BufReader br)
        {
            BaudRate = XNetConfigParams.SupportBaudRates[br.ReadByte()];
            StationNum = br.ReadByte();
            Mode = XNetConfigParams.SupportModbusMode[br.ReadByte()];
            SendDelayTime = br.ReadByte();
            RetryTimes = br.ReadByte();
        }
    }

    [Serializable]
    public class XNetworkConfig_Free : XNetworkConfig
    {
        public string BaudRate_Free;
        public byte FrameTimeout;
        public string StartChar = string.Empty;
        public string StopChar = string.Empty;
        public bool StartCharEnable;
        public bool StopCharEnable;
        public byte BufferBit;

        protected override SupportNetType NetType { get { return SupportNetType.Free; } }

        internal override void ToBuf(BufWriter bw)
        {
            bw.Write((byte)XNetConfigParams.SupportBaudRates_Free_Network[BaudRate_Free]);
            bw.Write(FrameTimeout);
            bw.Write((byte)(StartCharEnable ? 1 : 0));
            WriteChar(bw, StartChar);
            bw.Write((byte)(StopCharEnable ? 1 : 0));
            WriteChar(bw, StopChar);
            bw.Write(BufferBit);
        }

        internal override void FromBuf(BufReader br)
        {
            BaudRate_Free = XNetConfigParams.SupportBaudRates_Free_Network[br.ReadByte()];
            FrameTimeout = br.ReadByte();
            StartCharEnable = br.ReadByte() != 0;
            StartChar = ReadChar(br);
            StopCharEnable = br.ReadByte() != 0;
            StopChar = ReadChar(br);
            BufferBit = br.ReadByte();
        }
    }
}

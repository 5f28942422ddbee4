/*
 * Holds the addressing data and device type bytes that a connection needs, and writes them as the
 * address header of each command. XNetConnectParams is built either from an address string (local)
 * or from a COM number, an optional device ID and optional remote parameters.
 * Device_Type_Serial_Model turns the DeviceType into three bytes for either constructor. When
 * RemoteParams is set, SetCommAddr writes the remote device ID and addresses in place of the local
 * ones, and SetAddr keeps both address copies in step.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Windows.Forms;
using System.ServiceProcess;

namespace XNetSocketClient
{
    struct Device_Type_Serial_Model
    {
        /// <summary>
        /// Maps each handled DeviceType to its type, serial and model bytes. Any other value
        /// throws, so an unhandled device fails during construction.
        /// </summary>
        public static void Init(DeviceType devtype, out byte type, out byte serial, out byte model)
        {
            switch (devtype)
            {
                case DeviceType.PLC_XD:
                    type = 3;
                    serial = 0;
                    model = 0;
                    break;
                case DeviceType.PLC_XE:
                    type = 4;
                    serial = 0;
                    model = 0;
                    break;
                case DeviceType.GBOX_4G:
                    type = 20;
                    serial = 1;
                    model = 0;
                    break;
                case DeviceType.WBOX:
                    type = 20;
                    serial = 2;
                    model = 0;
                    break;
                default:
                    throw new Exception("unimplement devtype:" + devtype.ToString());
            }
        }
    }

    public class XNetConnectParams
    {
        public byte ComNum; //没有新端为0
        public byte[] DevID; //没有为null

        public XNetConnectRemoteParams RemoteParams;

        public ushort NetAddr;
        public ushort DevAddr;

        /// <summary>
        /// True exactly when RemoteParams is non-null. That choice decides which header layout
        /// SetCommAddr writes.
        /// </summary>
        public bool IsRemote
        {
            get
            {
                return RemoteParams != null;
            }
        }

        /// <summary>
        /// Sets the local address and, for a remote connection, the copy in RemoteParams too,
        /// because SetCommAddr reads the remote copy whenever RemoteParams is set.
        /// </summary>
        internal void SetAddr(ushort netAddr, ushort devAddr)
        {
            NetAddr = netAddr;
            DevAddr = devAddr;

            if (IsRemote)
            {
                RemoteParams.NetAddr = netAddr;
                RemoteParams.DevAddr = devAddr;
            }
        }

        /// <summary>
        /// Builds a local connection. RemoteParams stays null, so SetAddr sets only the local
        /// fields, and ComNum stays 0, so NeedConfigCom returns false.
        /// </summary>
        public XNetConnectParams(string addr, DeviceType devtype)
        {
            ushort wNetAddr, wDevAddr;
            XNetUtility.Parse_DevAddr(addr, out wNetAddr, out wDevAddr);

            byte type, serial, model;
            Device_Type_Serial_Model.Init(devtype, out type, out serial, out model);

            SetAddr(wNetAddr, wDevAddr);
            Type = type;
            Serial = serial;
            Model = model;
        }

        public byte Type;
        public byte Serial;
        public byte Model;

        /// <summary>
        /// NetAddr and DevAddr are not set here and stay 0 until SetAddr is called. A null or empty
        /// devid leaves DevID null, while a non-empty one that fails to parse throws.
        /// </summary>
        public XNetConnectParams(int comnum, DeviceType devtype, string devid, XNetConnectRemoteParams rparms)
        {
            // The cast keeps only the low 8 bits, so for example 257 becomes 1.
            ComNum = (byte)comnum;

            byte type, serial, model;
            Device_Type_Serial_Model.Init(devtype, out type, out serial, out model);

            if (!string.IsNullOrEmpty(devid))
            {
                if (!XNetUtility.FromDevIDString(devid, out DevID)) throw new Exception("dev id invalid:" + devid);
            }

            RemoteParams = rparms;

            Type = type;
            Serial = serial;
            Model = model;
        }

        /// <summary>
        /// The order of the writes is the order of the header fields. The remote form ORs the
        /// REMOTE_ACCESS bits into the command code and then writes the remote device ID where the
        /// local form has none.
        /// </summary>
        internal void SetCommAddr(BufWriter bw, byte cmdCode)
        {
            if (RemoteParams != null)
            {
                bw.Write((byte)(cmdCode | AccessType.REMOTE_ACCESS));

                bw.Write(RemoteParams.DevID);

                bw.Write(RemoteParams.NetAddr);
                bw.Write(RemoteParams.DevAddr);
            }
            else
            {
                bw.Write(cmdCode);

                bw.Write(NetAddr);
                bw.Write(DevAddr);
            }
        }

        internal bool NeedConfigCom()
        {
            return ComNum != 0;
        }
    }

    public class XNetConnectRemoteParams
    {
        public ushort NetAddr;
        public ushort DevAddr;
        public byte[] DevID;
        public byte SaveMode;
        public byte[] Psw;
        public byte[] UserName;
        public byte[] UserPsw;

        /// <summary>
        /// Each string is ASCII-encoded and checked against a fixed width (8, 32, 8 bytes) before
        /// any resize, so an over-long value throws. A null string throws from GetBytes.
        /// </summary>
        public XNetConnectRemoteParams(string devid, int savemode, string psw, string username, string userpsw)
        {
            if (!XNetUtility.FromDevIDString(devid, out DevID)) throw new Exception("dev id invalid:" + devid);
            SaveMode = (byte)savemode;

            Psw = Encoding.ASCII.GetBytes(psw);
            UserName = Encoding.ASCII.GetBytes(username);
            UserPsw = Encoding.ASCII.GetBytes(userpsw);

            if (Psw.Length > 8) throw new Exception("psw length invalid");
            if (UserName.Length > 32) throw new Exception("user name length invalid");
            if (UserPsw.Length > 8) throw new Exception("user psw length invalid");

            // Pads to the fixed width with zero bytes. For example, a 3-character psw becomes 3
            // bytes followed by 5 zeros.
            Array.Resize(ref Psw, 8);
            Array.Resize(ref UserName, 32);
            Array.Resize(ref UserPsw, 8);
        }
    }
}

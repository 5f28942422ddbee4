/*
 * Frames commands to a device over an IComm link and parses the replies, for device discovery,
 * port and network configuration, bit and word register access, and stream transfers. Each command
 * method takes _lock and calls StartWrite, which resets the shared send buffer and reserves a
 * two-byte length. The method then appends its fields, and Send_Recv patches the length, sends,
 * reads a length-prefixed reply into the shared receive buffer and checks its result byte. Reply
 * fields are read from _br in order while the lock is still held, because the next command
 * overwrites both buffers. Large reads and writes are split into chunks, and each chunk runs one
 * such exchange.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Runtime.InteropServices;

namespace XNetSocketClient
{
	/// <summary>PC通讯类</summary>
	public class XNet
	{
		/// <summary>
		/// Largest word count per bit or word exchange. The same value is also returned as the
		/// find-device timeout whenever a serial port number is given.
		/// </summary>
		private const int WORD_COUNT = 2000;//一次读取或写入最大寄存器个数

		/// <summary>
		/// Both buffers are allocated once and reused by every command, so their contents hold only
		/// until the next exchange under _lock.
		/// </summary>
		private byte[]	_sendBuf =new byte[2048*100];//发送数据存储区
		private byte[]	_recvBuf =new byte[2048*100];//接收数据存储区

		private IComm _comm;
		private BufWriter _bw;//通讯时写的数据全放在该缓冲区
		private BufReader _br;//通讯时读的数据全放在该缓冲区

		/// <summary>
		/// Error context set by StartWrite, which XNetErr.Check uses when a reply carries a
		/// non-zero result byte.
		/// </summary>
		private XNetErr _curXNetErr;//操作变量

		private XNetConnectParams _connectParams;//连接参数

		/// <summary>
		/// Cleared while a port-open command is in flight and set true only after it succeeds.
		/// Find-device replies also set it from the returned port number.
		/// </summary>
		private bool _isComportOpening =false;//是否打开了串口

		public IComm Comm { get { return _comm; } }

		public XNetConnectParams ConnectParams { get { return _connectParams; } }

		public byte ComNum
		{
			// Reads and writes the port number kept in ConnectParams.
			get { return ConnectParams.ComNum; }
			set { ConnectParams.ComNum =value; }
		}

		public bool IsComportOpening { get { return _isComportOpening; } }

        /// <summary>
        /// Serialises whole request and reply exchanges, since every command shares the buffers and
        /// _curXNetErr.
        /// </summary>
        private object _lock = new object();
        private Action<byte[], byte[]> _commStub;
        /// <summary>
        /// The stub runs after each successful Send_Recv and receives copies of that exchange's
        /// request and reply bytes.
        /// </summary>
        public void RegisterCommStub(Action<byte[], byte[]> commStub)
        {
            lock (_lock)
            {
                this._commStub = commStub;
            }
        }

		/// <summary>初始化</summary>
		/// <param name="connectParams">连接参数</param>
		/// <param name="comm">通讯对象</param>
        public XNet(XNetConnectParams connectParams, IComm comm)
		{
            // Both buffer wrappers are built once over the fixed arrays and reused for every
            // exchange.
            this._connectParams = connectParams;
            this._comm = comm;
            this._bw = new BufWriter(_sendBuf);
            this._br = new BufReader(_recvBuf);
		}

        /// <summary>
        /// Zero means success. Otherwise the failed exchange is logged, and XNetErr.Check turns the
        /// code into an error using the context set by StartWrite.
        /// </summary>
        private void CheckResult(byte errCode)
        {
            if (errCode == 0) return;
            if (LogEvent != null) LogEvent(false, _bw, _br);
            XNetErr.Check(_curXNetErr, errCode);
        }

        /// <summary>
        /// Static hook shared by all instances. It is called with false and both buffers on a
        /// timeout or error reply, and with true after a good reply.
        /// </summary>
        internal static Action<bool, BufWriter, BufReader> LogEvent;


		/// <summary>
		/// Reads a two-byte length, then that many bytes, the first of which is the result byte. A
		/// zero length reads nothing further and skips the result check. Either receive failing
		/// raises TimeoutException.
		/// </summary>
		private void Recv()
		{
            _br.Reset();
            if (!_br.Recv(_comm, 2))
            {
                if (LogEvent != null) LogEvent(false, _bw, _br);
                throw new System.TimeoutException("失败！");
            }
            ushort count = _br.ReadUInt16();
            if (count > 0)
            {
                if (!_br.Recv(_comm, count))
                {
                    if (LogEvent != null) LogEvent(false, _bw, _br);
                    throw new System.TimeoutException("失败！");
                }
                CheckResult(_br.ReadByte());
            }
            if (LogEvent != null) LogEvent(true, _bw, _br);
		}
	 
		private void Send()
		{
			// The length prefix is patched just before sending, so it covers everything the
			// command wrote.
			StopWrite();
			_bw.Send(_comm);
		}

        /// <summary>
        /// 贯穿整个调用的通讯
        /// </summary>
        private void CommStub()
        {
            // Copies only the used bytes, so the stub can keep them after the shared buffers are
            // reused.
            var sendBuf = new byte[_bw.Size];
            var recvBuf = new byte[_br.Size];
            Buffer.BlockCopy(_bw.buf, 0, sendBuf, 0, _bw.Size);
            Buffer.BlockCopy(_br.buf, 0, recvBuf, 0, _br.Size);
            _commStub(sendBuf,recvBuf);
        }

		/// <summary>
		/// The stub only runs when the whole exchange succeeded, because Recv throws on a timeout
		/// or an error result.
		/// </summary>
		private void Send_Recv()
        {
            Send(); 
            Recv();
            if (_commStub != null) CommStub();
        }

		private void Send_Recv(int recvTimeOut)
        {
            Send();
            Recv(recvTimeOut);
            if (_commStub != null) CommStub();
        }

		/// <summary>
		/// Swaps in a temporary receive timeout and restores the previous one in finally, even when
		/// Recv throws.
		/// </summary>
		private void Recv(int recvTimeOut)
		{
            int oldRecvTimeOut = _comm.ReceiveTimeout;
            _comm.ReceiveTimeout = recvTimeOut;

            try
            {
                Recv();
            }
            finally
            {
                _comm.ReceiveTimeout = oldRecvTimeOut;
            }
		}

		/// <summary>本地IP方式自动查找设备</summary>
		public static XNet FindLocalDevice(string ip, int port, DeviceType devType, out string errmsg)
		{
            // Port number 0 and a null net address are passed in ConnectParams. On any exception
            // the message goes to errmsg, and a partly built instance is disconnected before null
            // is returned.
            errmsg = "";
            XNet xNet = null;
            bool bSuccessFlag = false;
            try
            {
                var comm = new CommTcp(ip, port);
                var isConnect = comm.Connect();
                if (!isConnect)
                {
                    errmsg = XNetUtility.NationString("未建立起通信连接_en:No communication connection established");
                    return null;
                }
                int comNum = 0;
                string netAddr = null;
                xNet = new XNet(new XNetConnectParams(comNum, devType, netAddr, null), comm);
                xNet.Connect_Find_Device();
                bSuccessFlag = true;
            }
            catch (Exception ex)
            {
                errmsg = ex.Message;
            }
            if (bSuccessFlag) return xNet;

            if (xNet != null) xNet.Disconnect();
            return null;
		}

        /// <summary>
        /// 连接之，主要是查找模块
        /// </summary>
        public void Connect_Find_Device()
        {
            // A remote connection is set up through the cloud login command before the device
            // search runs.
            if (ConnectParams.IsRemote)
            {
                Connect_RemoteDevice();
            }

            // Without a device ID, the search uses the type, serial and model held in
            // ConnectParams.
            if (ConnectParams.DevID == null)
                FindDevice();
            else
                FindDeviceByDevID();
        }

        /// <summary>
        /// 设置通信地址
        /// </summary>
        public void SetAddr(UInt16 netAddr, UInt16 devAddr)
        {
            ConnectParams.SetAddr(netAddr, devAddr);
        }

		/// <summary>云平台IP端口方式连接远程设备</summary>
        internal void Connect_RemoteDevice()
		{
			if(!ConnectParams.IsRemote)
				throw new System.Exception("unsupport on local connect mode");

            var remoteParams = ConnectParams.RemoteParams;
            // Sends the login fields in this order: device ID, user name, user password, device
            // password.
            Cmd_Connect_Remote_Device(remoteParams.DevID, remoteParams.UserName, remoteParams.UserPsw, remoteParams.Psw);
		}

		private void FindDeviceByDevID()
		{
			// A non-zero port is opened first so the search can run over it.
			if(ConnectParams.ComNum > 0)
				Cmd_ConfigComport(ConnectParams.ComNum);

			Cmd_FindDeviceByDevID(ConnectParams.ComNum,ConnectParams.DevID);
		}

		private void FindDevice()
		{
            if(ConnectParams.ComNum > 0)
				Cmd_ConfigComport(ConnectParams.ComNum);

            Cmd_FindDevice(ConnectParams.ComNum, ConnectParams.Type, ConnectParams.Serial, ConnectParams.Model);
		}

		/// <summary>关闭串口</summary>
		public void CloseComport(byte comNum)
		{
            // Does nothing when the connection parameters need no port configuration.
            if (!ConnectParams.NeedConfigCom()) return;

			Cmd_DeleteComport(comNum);
			// Short pause after closing the port before any further command.
			System.Threading.Thread.Sleep(50);
		}

        /// <summary>打开串口</summary>
        public void OpenComport(byte comNum)
		{
            if (!ConnectParams.NeedConfigCom()) return;

			Cmd_ConfigComport(comNum);
		}

		/// <summary>检查是否连接</summary>
		public bool IsConnect()
		{
			return _comm.IsConnect();
		}

		/// <summary>断开连接</summary>
		public void Disconnect()
		{
			try
			{
				// The delete-socket request is only sent, and no reply is awaited. The finally
				// closes the link even if sending throws.
				Cmd_DeleteSocket();
			}
			finally
			{
				_comm.Close();
			}
		}

		/// <summary>
		/// Starts a new request: it stores the error context, clears the writer and reserves two
		/// bytes for the length that StopWrite fills in. Commands that need an address let
		/// ConnectParams write the addressing together with the command code.
		/// </summary>
		private void StartWrite(byte cmdCode, bool needAddr, XNetErr xneterr)
		{
			_curXNetErr =xneterr;//设置操作变量

            _bw.Reset();
			_bw.ReserveBytes(2);

            if (needAddr) ConnectParams.SetCommAddr(_bw, cmdCode);
            else _bw.Write(cmdCode);
		}

		private void StopWrite()
		{
			// The length excludes the two prefix bytes. For example, a command byte plus one port
			// byte gives Size 4 and a prefix of 2.
			_bw.WriteToOffset(0,(ushort)(_bw.Size-2));
		}

        /// <summary>
        /// 存储客户端断开服务器
        /// </summary>
		private void Cmd_DeleteSocket()
		{
            lock (_lock)
            {
                StartWrite(AccessType.Manage_delete_socket, false, XNetErr.Manage_delete_socket);

                Send();
            }
		}

        /// <summary>
        /// 打开客户端的串口
        /// </summary>
        /// <param name="comNum">串口号</param>
		private void Cmd_ConfigComport(byte comNum)
		{
            lock (_lock)
            {
                StartWrite(AccessType.Manage_config_comport, false, XNetErr.Manage_config_comport);
                _bw.Write(comNum);

                // Cleared before the exchange, so a failed open leaves the flag false.
                _isComportOpening = false;
                Send_Recv();
                _isComportOpening = true;

                ComNum = comNum;
            }
		}

		private void Cmd_ConfigNetwork_Write(byte type, bool existCom, byte comNum, Action<BufWriter> actWriter)
		{
            lock (_lock)
            {
                StartWrite(AccessType.Common_config_network, true, XNetErr.Manage_config_network_read);
                _bw.Write(XNetworkConfigConstParam.WRITE);
                _bw.Write(type);
                if (existCom) _bw.Write(comNum);
                // The callback appends the configuration payload after the fixed header.
                actWriter(_bw);

                Send_Recv();
            }
		}

		private void Cmd_ConfigNetwork_Read(byte type, bool existCom, byte comNum, Action<BufReader> actReader)
		{
            lock (_lock)
            {
                StartWrite(AccessType.Common_config_network, true, XNetErr.Manage_config_network_read);
                _bw.Write(XNetworkConfigConstParam.READ);
                _bw.Write(type);
                if(existCom) _bw.Write(comNum);

                Send_Recv();
                
                // The callback reads the reply while the lock is held, before the buffers can be
                // reused.
                actReader(_br);
            }
		}

		public void ConfigNetworkType_Read(byte type,bool existCom, byte comNum, byte[] buf)
		{
            // ReadBuf fills buf from the reply. The type byte selects which configuration block is
            // read.
            Cmd_ConfigNetwork_Read(type, existCom, comNum, br => br.ReadBuf(buf));
		}

		public void ConfigNetworkType_Write(byte type, bool existCom, byte comNum, byte[] buf)
		{
            Cmd_ConfigNetwork_Write(type, existCom, comNum, bw => bw.Write(buf));
		}

		internal void ConfigNetwork_Read(byte comNum, byte[] buf)
		{
			// Port parameters carry a port number. The device and SLP variants below send none.
			ConfigNetworkType_Read(XNetworkConfigConstParam.TYPE_PortParam,true,comNum,buf);
		}

		internal void ConfigNetwork_Write(byte comNum, byte[] buf)
		{
			ConfigNetworkType_Write(XNetworkConfigConstParam.TYPE_PortParam,true,comNum, buf);
		}

		internal void ConfigDevice_Read(byte[] buf)
		{
			ConfigNetworkType_Read(XNetworkConfigConstParam.TYPE_DeviceParam,false,0,buf);
		}

		internal void ConfigDevice_Write(byte[] buf)
		{
			ConfigNetworkType_Write(XNetworkConfigConstParam.TYPE_DeviceParam,false,0, buf);
		}
		internal void ConfigSLP_Read(byte[] buf)
		{
			ConfigNetworkType_Read(XNetworkConfigConstParam.TYPE_SLP, false, 0, buf);
		}

		internal void ConfigSLP_Write(byte[] buf)
		{
			ConfigNetworkType_Write(XNetworkConfigConstParam.TYPE_SLP, false, 0, buf);
		}

		/// <summary>
		/// 关闭串口
		/// </summary>
		/// <param name="comNum">串口号</param>
		private void Cmd_DeleteComport(byte comNum)
		{
            lock (_lock)
            {
                StartWrite(AccessType.Manage_delete_comport, false, XNetErr.Manage_delete_comport);

                _bw.Write(comNum);

                Send_Recv();

                _isComportOpening = false;
            }
		}

		private int GetFindDeviceTimeout(int comNum)
		{
            // Port 0 gets 20000, and any other port gets WORD_COUNT, which is 2000.
            return comNum == 0 ? 20000 : WORD_COUNT;
		}

        internal void Cmd_FindDevice(byte comNum, byte type, byte serial, byte model)
		{
            lock (_lock)
            {
                StartWrite(AccessType.Common_find_device, false, XNetErr.Common_find_device);
                _bw.Write(comNum);
                _bw.Write(type);
                _bw.Write(serial);
                _bw.Write(model);

                int recvTimeOut = GetFindDeviceTimeout(comNum);

                Send_Recv(recvTimeOut);

                // Reply layout: type, serial, model, two-byte net address, two-byte device
                // address, then the port number.
                ConnectParams.Type = _br.ReadByte();
                ConnectParams.Serial = _br.ReadByte();
                ConnectParams.Model = _br.ReadByte();
                ushort netAddr = _br.ReadUInt16();
                ushort devAddr = _br.ReadUInt16();
                ConnectParams.SetAddr(netAddr, devAddr);

                ComNum = _br.ReadByte();
                // A non-zero port number in the reply marks the port as open.
                _isComportOpening = (ComNum > 0);
            }
		}

        internal void Cmd_FindDeviceByDevID(byte comNum, byte[] devid)
		{
            lock (_lock)
            {
                StartWrite(AccessType.Common_find_device_byid, false, XNetErr.Common_find_device);
                _bw.Write(comNum);
                // The device ID bytes follow the port number. The reply is parsed exactly as in
                // Cmd_FindDevice.
                _bw.Write(devid);

                int recvTimeOut = GetFindDeviceTimeout(comNum);
                Send_Recv(recvTimeOut);

                ConnectParams.Type = _br.ReadByte();
                ConnectParams.Serial = _br.ReadByte();
                ConnectParams.Model = _br.ReadByte();
                ushort netAddr = _br.ReadUInt16();
                ushort devAddr = _br.ReadUInt16();
                ConnectParams.SetAddr(netAddr, devAddr);
                ComNum = _br.ReadByte();
                _isComportOpening = (ComNum > 0);
            }
		}

        internal unsafe void Cmd_ReadBitWord(bool isBit, byte objType, Int32 objAddr, UInt16 count, Action<IntPtr, int> act)
		{
            //预期的应答数据数量
            int commCount;
            lock (_lock)
            {
                StartWrite(AccessType.Common_BitWord, true, XNetErr.Common_BitWord);
                //读写方式
                _bw.Write(AccessMode.BWO_reliable_nourgent_read);
                _bw.Write(objType);
                // The object address is sent as three bytes.
                _bw.Write(objAddr, 3);
                _bw.Write(count);

                Send_Recv();

                // Expected payload size. For bits it is one flag byte plus one byte per started
                // group of eight, so 10 bits give 1 + 1 + 1 = 3. For words it is two bytes each.
                commCount = 0;
                if (isBit)
                {
                    commCount++;
                    commCount += count / 8;
                    if (count % 8 != 0) commCount++;
                }
                else commCount += count * 2;
                // The first three reply bytes are the length prefix and the result byte, so the
                // payload size is Size minus 3.
                if (commCount != _br.Size - 3)
                    throw new Exception(string.Format("invalid comm buf size {0},should be {1}", _br.Size, commCount + 3));

                // The buffer is pinned only for the callback, so the pointer must not be kept
                // after the callback returns.
                fixed (byte* ptr = _br.buf)
                {
                    act(new IntPtr(ptr + 3), _br.Size - 3);
                }
			}
		}
		//bitasword而且是连续存储，那么数据部分仅为NUMByte数量，无需占位字节

        internal void Cmd_WriteBitWord(bool isBit, byte objType, int objAddr, ushort count, Action<BufWriter> act)
		{
            lock (_lock)
            {
                StartWrite(AccessType.Common_BitWord, true, XNetErr.Common_BitWord);
                //读写方式
                _bw.Write(AccessMode.BWO_reliable_nourgent_write);
                _bw.Write(objType);
                _bw.Write(objAddr, 3);
                _bw.Write(count);

                // Only the callback's payload is written after ToSmallEndian. The header fields
                // keep the writer's other mode, which ToBigEndian restores afterwards.
                _bw.ToSmallEndian();
                act(_bw);
                _bw.ToBigEndian();

                Send_Recv();
            }
		}
      
		#region 云平台功能

		/// <summary>
		/// 客户端登录云平台连接设备
		/// </summary>
		/// <param name="devid">设备ID</param>
		/// <param name="username">设备上次连接的客户端名</param>
		/// <param name="userpsw">设备上次连接的客户端口令</param>
		/// <param name="psw">设备的用户口令</param>
		private void Cmd_Connect_Remote_Device(byte[] devid, byte[] username, byte[] userpsw, byte[] psw)
		{
            lock (_lock)
            {
                StartWrite(AccessType.Common_Connect_Remote_Device, false, XNetErr.Common_connect_remote_device);
                _bw.Write(devid);
                _bw.Write(username);
                _bw.Write(userpsw);
                _bw.Write(psw);

                Send_Recv();
            }
		}

		#endregion

        internal void Cmd_Stream_Apply_Read(byte objType, int objNo, out int length)
        {
            lock (_lock)
            {
                StartWrite(AccessType.Common_Stream, true, XNetErr.Common_Stream_Apply_Read);
                _bw.Write(StreamCmd.Apply_Read);
                _bw.Write(objType);
                _bw.Write(objNo, 3);

                Send_Recv();

                // The reply carries the stream length as one int.
                length = _br.ReadInt();
            }
        }

        internal unsafe void Cmd_Stream_Apply_Write(byte objType, Int32 objNo, Int32 totalLength, Int32 curOffset, Int32 curLength)
        {
            lock (_lock)
            {
                StartWrite(AccessType.Common_Stream, true, XNetErr.Common_Stream_Apply_Read);
                _bw.Write(StreamCmd.Apply_Write);
                _bw.Write(objType);
                _bw.Write(objNo, 3);
                // Field order is this chunk's offset, this chunk's length, then the total length,
                // followed by a fixed 32-byte block.
                _bw.Write(curOffset);
                _bw.Write(curLength);
                _bw.Write(totalLength);

                byte* projectVerKey = stackalloc byte[32];
                _bw.Write(projectVerKey, 32);

                // This command waits 45000 for its reply instead of using the link's current
                // receive timeout.
                Send_Recv(45000);
            }
        }

        internal void Cmd_Stream_Begin_Read_async(byte objType, Int32 objNo, Int32 offset, string filePath)
        {
            lock (_lock)
            {
                StartWrite(AccessType.Common_Stream, true, XNetErr.Common_Stream_Apply_Read);
                _bw.Write(StreamCmd.Begin_Read_async);
                _bw.Write(objType);
                _bw.Write(objNo, 3);
                _bw.Write(offset);

                // Path bytes come from the system default encoding. Their count must fit the
                // one-byte length field, so at most 255 bytes.
                var pathBytes = System.Text.Encoding.Default.GetBytes(filePath);
                if (pathBytes.Length > 255) throw new System.Exception("file path is tool long:" + pathBytes.Length);
                _bw.Write((byte)pathBytes.Length);
                _bw.ToSmallEndian();
                _bw.Write(pathBytes);
                _bw.ToBigEndian();

                Send_Recv();
            }
        }

        internal void Cmd_Stream_Begin_Write_async(byte objType, Int32 objNo, Int32 offset, string filePath)
        {
            lock (_lock)
            {
                StartWrite(AccessType.Common_Stream, true, XNetErr.Common_Stream_Apply_Read);
                _bw.Write(StreamCmd.Begin_Write_async);
                _bw.Write(objType);
                _bw.Write(objNo, 3);
                _bw.Write(offset);

                var pathBytes = System.Text.Encoding.Default.GetBytes(filePath);
                if (pathBytes.Length > 255) throw new System.Exception("file path is tool long:" + pathBytes.Length);
                _bw.Write((byte)pathBytes.Length);
                _bw.ToSmallEndian();
                _bw.Write(pathBytes);
                _bw.ToBigEndian();

                Send_Recv();
            }
        }

        /// <summary>
        /// 返回大尾数
        /// </summary>
        internal void Cmd_Stream_ReadWrite_Status(byte objType, int objNo, out Int32 offset)
        {
            lock (_lock)
            {
                StartWrite(AccessType.Common_Stream, true, XNetErr.Common_Stream_Apply_Read);
                _bw.Write(StreamCmd.ReadWrite_Status);
                _bw.Write(objType);
                _bw.Write(objNo, 3);

                Send_Recv();

                // The reply holds the transfer offset as one int.
                offset = _br.ReadInt();
            }
        }

        /// <summary>
        /// 返回大尾数
        /// </summary>
        internal void Cmd_Stream_Stop(byte objType, int objNo, out Int32 offset)
        {
            lock (_lock)
            {
                StartWrite(AccessType.Common_Stream, true, XNetErr.Common_Stream_Apply_Read);
                _bw.Write(StreamCmd.Stop);
                _bw.Write(objType);
                _bw.Write(objNo, 3);

                Send_Recv();

                offset = _br.ReadInt();
            }
        }

        internal Int32 Cmd_Stream_Begin_Read_sync(byte objType, Int32 objNo, Int32 offset, ArraySlice<byte> buf)
        {
            lock (_lock)
            {
                StartWrite(AccessType.Common_Stream, true, XNetErr.Common_Stream_Apply_Read);
                _bw.Write(StreamCmd.Begin_Read_sync);
                _bw.Write(objType);
                _bw.Write(objNo, 3);
                _bw.Write(offset);
                // The requested byte count is the slice length. ReadBuf copies the reply data into
                // the slice, and its return value is passed back.
                _bw.Write(buf.Length);

                Send_Recv();

                return _br.ReadBuf(buf);
            }
        }

        internal void Cmd_Stream_Begin_Write_sync(byte objType, Int32 objNo, Int32 offset, ArraySlice<byte> buf)
        {
            lock (_lock)
            {
                StartWrite(AccessType.Common_Stream, true, XNetErr.Common_Stream_Apply_Read);
                _bw.Write(StreamCmd.Begin_Write_sync);
                _bw.Write(objType);
                _bw.Write(objNo, 3);
                _bw.Write(offset);
                _bw.Write(buf.Length);
                // The payload bytes go out in the small-endian mode; the header fields written
                // before them do not.
                _bw.ToSmallEndian();
                _bw.Write(buf);
                _bw.ToBigEndian();

                Send_Recv();
            }
        }

        /// <summary>
        /// Fixed-size byte fields, 82 bytes in all.
        /// </summary>
        internal class DevInfo
        {
            public byte[] DevId = new byte[10];
            public byte[] DevIp = new byte[4];
            public byte[] DevName = new byte[60];
            public byte[] DevType = new byte[2];
            public byte[] DevSerial = new byte[1];
            public byte[] DevModel = new byte[1];
            public byte[] DevNet = new byte[2];
            public byte[] DevStation = new byte[2];
        }

		internal unsafe void ReadBits(byte objType, Int32 objAddr,Int16[] buf)
        {
            this.Cmd_ReadBitWord(true, objType, objAddr, (UInt16)buf.Length, (ptr, size) =>
            {
                // The reply payload begins with the bit flag byte. The packed bits after it are
                // unpacked into one short per bit.
                byte* ptr1 = (byte*)ptr.ToPointer(); //指向起始数据位
                var flag = *ptr1;//bit标志位
                fixed (short* p = buf)
                {
                    Bits.ToShorts(new IntPtr(ptr1 + 1), flag, new IntPtr(p), buf.Length);
                }
            });
        }

        internal void WriteBits(byte objType, Int32 objAddr, Int16[] buf)
        {
            this.Cmd_WriteBitWord(true, objType, objAddr, (UInt16)buf.Length, (bw) =>
            {
                // A flag of 0 is written ahead of the packed bits that Bits.ToBits produces.
                byte byte1 = 0;//强制按bit方式写
                bw.Write(byte1);//bit标志位
                bw.Write(Bits.ToBits(buf, byte1));
            });
		}

        public void ReadWords(byte objType, Int32 objAddr, Int16[] buf)
        {
            int totalLen = buf.Length, curLen = 0, index = 0;
            // Splits the read into chunks of WORD_COUNT words. For example, 4500 words are read as
            // 2000, 2000 and 500 at objAddr, objAddr+2000 and objAddr+4000. The lambda runs inside
            // Cmd_ReadBitWord, so index and curLen still hold this chunk's values.
            while (totalLen > 0)
            {
                index += curLen;
                curLen = totalLen > WORD_COUNT ? WORD_COUNT : totalLen;
                totalLen -= curLen;
                Cmd_ReadBitWord(false, objType, objAddr + index, (ushort)curLen, (ptr, size) =>
                {
                    //直接读取整个存储块大小的字节块
                    Marshal.Copy(ptr, buf, index, curLen);
                });
            }
        }

        //直接写16位方式
        public void WriteWords(byte objType, Int32 objAddr, Int16[] buf)
        {
            int totalLen = buf.Length, curLen = 0, index = 0;
            while (totalLen > 0)
            {
                index += curLen;
                curLen = totalLen > WORD_COUNT ? WORD_COUNT : totalLen;
                totalLen -= curLen;
                // Uses the same chunking as ReadWords and sends curLen shorts starting at
                // buf[index] per exchange.
                Cmd_WriteBitWord(false, objType, objAddr + index, (ushort)curLen, (bw) => { bw.Write(buf, index, curLen); });
            }
        }

        public unsafe void ReadBitWord(bool isBit, byte objType, Int32 objAddr, out byte[] buf, int count)
        {
            //总字节大小
            int totalLen = 0;
            // For bits, totalLen counts bits and buf gets one byte per started group of eight
            // bits. For words, it counts bytes, two per word.
            if (isBit)
            {

                //不足8的倍数时开辟一个字节来存储八个比特
                int bitLen = count / 8 + ((count % 8 == 0) ? 0 : 1);

                //分配数据存储区大小
                buf = new byte[bitLen];
                totalLen = count;
            }
            else
            {
                buf = new byte[count * 2];
                totalLen = buf.Length;
            }

            int curLen = 0, offIndex = 0;//当前长度，偏移长度
            byte[] resultBuf = new byte[] { };

            while (totalLen > 0)
            {
                offIndex += curLen;
                // Works in chunks of 4000 units, meaning 4000 bits or 4000 bytes (2000 words). For
                // example, 5000 words are read as 4000, 4000 and 2000 bytes at word addresses
                // objAddr, +2000 and +4000. Bit chunks land at byte offIndex/8, which is whole
                // because 4000 is a multiple of 8.
                curLen = totalLen > 4000 ? 4000 : totalLen;
                totalLen -= curLen;

                ushort tmpLen = 0;
                if (isBit) tmpLen = (ushort)curLen;//当为比特时数据大小为当前设定大小；
                else tmpLen = (ushort)(curLen / 2);
                //字为单位进行数据读取

                var tmpOffset = objAddr + (isBit ? offIndex : offIndex / 2);//如果读取偏移不是从0开始为了保证原有从0开始的读写逻辑现将其调整为从0偏移量开始
                //偏移量为bit则调整以bit为单位进行读取
                //为字节则已字为单位进行读取数据：
                Cmd_ReadBitWord(isBit, objType, tmpOffset, tmpLen, (ptr, size) =>
                {
                    //比特标识占一个字节
                    //bit标识占1 个字节数据，故有（isbit?:1,0）
                    var tmpSize = size - (isBit ? 1 : 0);
                    // Bit replies drop their leading flag byte, and the remaining payload is
                    // copied unchanged.
                    resultBuf = new byte[tmpSize];
                    fixed (byte* p = resultBuf)
                    {
                        Win32.memcpy(p, (byte*)ptr.ToPointer() + (isBit ? 1 : 0), tmpSize);
                    }
                });
                //当为bit数据读写时，每次读取偏移量必须为：isbit ? offIndex/8:offindex;2000字的读取偏移量应为2000*2
                Array.Copy(resultBuf, 0, buf, isBit ? offIndex / 8 : offIndex, resultBuf.Length);
            }
        }

        public void WriteBitWord(bool isBit, byte objType, int objAddr, byte[] buf, int count)
        {
            // Dispatches on isBit, so count is a number of bits or a number of words.
            if (isBit) WriteBit(objType, objAddr, buf, count);
            else WriteWord(objType, objAddr, buf, count);
        }

        private unsafe void WriteWord(byte objType, int objAddr, byte[] buf, int count)
        {
            // buf is read as packed 16-bit words, so index is a word index. Each chunk sends
            // curLen*2 bytes starting at byte index*2.
            int totalLen = count, curLen = 0, index = 0;
            while (totalLen > 0)
            {
                index += curLen;
                curLen = totalLen > WORD_COUNT ? WORD_COUNT : totalLen;
                totalLen -= curLen;

                var tmpLen = (UInt16)curLen;
                var tmpOffset = objAddr + index;

                Cmd_WriteBitWord(false, objType, tmpOffset, tmpLen, (bw) =>
                {
                    fixed (byte* p = buf)
                    {
                        bw.Write((byte*)(((short*)p) + index), curLen * 2);
                    }
                });
            }
        }

        private unsafe void WriteBit(byte objType, int objAddr, byte[] buf, int count)
        {
            int totalLen = count, offIndex = 0;
            UInt16 tmpLen = 0;
            while (totalLen > 0)
            {
                offIndex += tmpLen;
                // Chunks of up to 32000 bits. For example, 40000 bits send 32000 bits from byte 0
                // (4000 bytes), then 8000 bits from byte 4000 (1000 bytes).
                tmpLen = (UInt16)(totalLen > 32000 ? 32000 : totalLen);//一次最多写入32000个比特
                totalLen -= tmpLen;

                var tmpOffset = objAddr + offIndex;
                //根据地址偏移量来进行强制16位方式对bit进行16位方式存储

                Cmd_WriteBitWord(true, objType, tmpOffset, tmpLen, (bw) =>
                {
                    // A flag byte of 0 precedes the packed bits.
                    byte typeFlag = 0x00;//防止高位为1则以位方式进行写操纵
    			bw.Write(typeFlag);

                    //偏移量换算为比特个数-->写入数据除以8
                    fixed (byte* p = buf)
                        bw.Write(p + offIndex / 8, tmpLen / 8 + ((tmpLen % 8 == 0) ? 0 : 1));
                });
            }
        }

	}
}

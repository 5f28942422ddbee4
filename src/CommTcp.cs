/*
 * Wraps a TcpClient as the byte transport for the PLC link. Connect opens the socket, optionally
 * bound to a given local address, Send writes a request, and the Recv overloads block until a
 * buffer is full. Before each send any unread bytes are drained, so a late reply to an earlier
 * request is not taken as the answer to the next one. Any receive error or overrun of the read
 * timeout closes and reopens the socket before the exception is rethrown, so the next request runs
 * on a fresh connection. Connect must succeed before Send or Recv, since both use the stream it
 * creates.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Diagnostics;

namespace XNetSocketClient
{
    public class CommTcp : IComm
    {
        private TcpClient _tcp;
        private NetworkStream _stream;
        private string _remoteIP;
        private int _remotePort;
        private IPAddress _localIp;

        public int ReceiveTimeout
        {
            get
            {
                return _tcp.ReceiveTimeout;
            }
            set
            {
                _tcp.ReceiveTimeout = value;
                // Kept so that the timeout survives ReConnect, which builds a new TcpClient and
                // applies _receiveTimeout to it.
                this._receiveTimeout = value;
            }
        }

        /// <summary>
        /// In milliseconds; applied to every TcpClient that Connect creates.
        /// </summary>
        private int _receiveTimeout = 3000;

        /// <summary>
        /// Times the whole receive, because the socket timeout alone only limits each single read.
        /// </summary>
        private Stopwatch _recvWatch = new Stopwatch();

        public CommTcp(string remoteIP, int remotePort)
        {
            _remoteIP = remoteIP;
            _remotePort = remotePort;
        }

        public CommTcp(IPAddress localIp, string remoteIP, int remotePort)
        {
            _remoteIP = remoteIP;
            _remotePort = remotePort;
            _localIp = localIp;
        }

        public int Send(byte[] buf, int offset, int size)
        {
            //重新发送时先读取之前可能存在的缓存数据  没读空的数据是错的
            DiscardBuf();
            _stream.Write(buf, offset, size);
            return size;
        }

        private void DiscardBuf()
        {
            // Available counts bytes already received but not yet read, so reading exactly that
            // many does not block.
            var res = _tcp.Available;
            if (res == 0)
            {
                return;
            }
            else
            {
                var tmp = new byte[res];
                _stream.Read(tmp, 0, res);
            }
        }

        public int Recv(byte[] buf, int offset, int size)
        {
            int recv = 0;
            _recvWatch.Reset();
            _recvWatch.Start();
            try
            {
                while (recv < size)
                {
                    // A read that returns 0 after the peer closes adds nothing. The loop then
                    // keeps spinning until the elapsed time passes ReadTimeout, and the
                    // TimeoutException forces the reconnect below.
                    recv += _stream.Read(buf, offset + recv, size - recv);
                    // The stream's ReadTimeout mirrors the socket ReceiveTimeout. With the default
                    // 3000, a reply still incomplete after 3 s fails even if each single read was
                    // quick.
                    if (_recvWatch.ElapsedMilliseconds > _stream.ReadTimeout)
                    {
                        _recvWatch.Stop();
                        throw new TimeoutException();
                    }
                }
            }
            catch (Exception e)
            {
                //特别奇怪的bug 大概是微软的原因 当客户端使用tcp时在断开连接的瞬间  Recv有偶概率返回0，没有抛出异常，导致我们X-Design无法发现通信闪断
                //所以加入强制ReConnect重新建立连接
                Debug.Print(e.Message);
                _recvWatch.Stop();
                ReConnect();
                throw e;
            }

            _recvWatch.Stop();
            return recv;
        }

        //设置超时时间
        public int Recv(byte[] buf, int recvTimeout)
        {
            var oldTimeout = _stream.ReadTimeout;
            // Replaces the socket timeout for this one call only; the finally block restores it.
            _stream.ReadTimeout = recvTimeout;

            int recv = 0;
            _recvWatch.Reset();
            _recvWatch.Start();
            try
            {
                try
                {
                    // Fills the whole buffer, so its length sets how many bytes are expected.
                    while (recv < buf.Length)
                    {
                        recv += _stream.Read(buf, recv, buf.Length - recv);
                        if (_recvWatch.ElapsedMilliseconds > _stream.ReadTimeout)
                        {
                            _recvWatch.Stop();
                            throw new TimeoutException();
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.Print(e.Message);
                    _recvWatch.Stop();
                    ReConnect();
                    throw e;
                }
            }
            finally
            {
                _recvWatch.Stop();
                // After ReConnect, _stream is a new stream. The restore then overwrites the
                // timeout that Connect set from _receiveTimeout.
                _stream.ReadTimeout = oldTimeout;
            }
            _recvWatch.Stop();

            return recv;
        }

        public bool Connect()
        {
            // Returns early when the last socket operation succeeded; the note on IsConnect
            // explains why that state can be stale.
            if (IsConnect())
                return true;

            if (_localIp == null)
                _tcp = new TcpClient();
            else
                _tcp = new TcpClient(new IPEndPoint(_localIp, 0));

            _tcp.ReceiveTimeout = _receiveTimeout;
            try
            {
                _tcp.Connect(_remoteIP, _remotePort);
            }
            catch (Exception)
            {
                // Returns false instead of throwing, so XNetGlobal.Connect decides how to report
                // the failure.
                return false;
            }
            _stream = _tcp.GetStream();

            return _tcp.Connected;
        }

        /*
        TcpClient类的Connected属性获得的是最后一次Socket操作时候的状态！
        例如：某个TcpClient已经连上服务器，然后连接失效后，调用这个类的任意一个方法都可以让Connected属性的更新为相反的值：
        已连接时如果调用Send()方法Connected属性会变为false，
        而未连接时调用Connect()方法，Connected属性会更新为true。       
        因此不能用Connected属性作为判断当前是否已经连接的条件。
        */
        public bool IsConnect()
        {
            if (_tcp == null)
                return false;

            return _tcp.Connected;
        }

        public void Close()
        {
            // Nothing has been opened before the first successful Connect.
            if (_stream == null)
                return;

            _stream.Close();
            _stream.Dispose();
            _tcp.Close();
        }

        private void ReConnect()
        {
            Close();
            Connect();
        }
    }
}

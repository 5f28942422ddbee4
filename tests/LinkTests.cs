/*
 * Exercises the XNet client end to end against a local server that Server.Start opens on a fresh
 * port for each test and that answers as a PLC_XD with fixed addresses, device ID and password.
 * Most tests get a linked XNet either through XNet.FindLocalDevice, via Server.Find, or through
 * the Connect helper, which opens a CommTcp first and then runs Connect_Find_Device. Registers,
 * words, bit-word buffers, streams and config blocks are then written and read back for
 * comparison. Failure paths check both the returned error text and the XNetException thrown for
 * the same fault.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace XNetSocketClient.Tests
{
    public class LinkTests
    {
        /// <summary>
        /// Opens the TCP link before building XNet, because Connect_Find_Device searches over that
        /// link. The comport tests show that a comNum of 1 or 2 routes the link through that serial
        /// port. remote, when given, carries a login that must succeed before the device is found.
        /// A failed search surfaces as an XNetException, which the error tests rely on.
        /// </summary>
        static XNet Connect(int port, int comNum, DeviceType type, string devId, XNetConnectRemoteParams remote)
        {
            var comm = new CommTcp(Server.Ip, port);
            Assert.True(comm.Connect());
            var xnet = new XNet(new XNetConnectParams(comNum, type, devId, remote), comm);
            xnet.Connect_Find_Device();
            return xnet;
        }

        [Fact]
        public void FindLocalDevice_GivesTheDeviceAddresses()
        {
            // A direct local find fills ConnectParams from the device's reply: PLC_XD reports Type
            // 3 here, and no serial port is opened on this path.
            var xnet = Server.Find(Server.Start());
            Assert.Equal(Server.NetAddr, xnet.ConnectParams.NetAddr);
            Assert.Equal(Server.DevAddr, xnet.ConnectParams.DevAddr);
            Assert.Equal(3, xnet.ConnectParams.Type);
            Assert.False(xnet.IsComportOpening);
        }

        [Fact]
        public void FindByDeviceId_ThroughSerialPort()
        {
            // Searching by device ID over serial port 2 must leave that port open and still learn
            // the device address.
            var xnet = Connect(Server.Start(), 2, DeviceType.PLC_XD, Server.DevId, null);
            Assert.True(xnet.IsComportOpening);
            Assert.Equal(2, xnet.ComNum);
            Assert.Equal(Server.DevAddr, xnet.ConnectParams.DevAddr);
        }

        [Fact]
        public void Find_Errors()
        {
            // Binding to port 0 and stopping again yields a port nobody listens on, so the connect
            // fails before any search starts.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closed = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string errmsg;
            Assert.Null(XNet.FindLocalDevice(Server.Ip, closed, DeviceType.PLC_XD, out errmsg));
            Assert.Equal("未建立起通信连接", errmsg);
            // XNetGlobal.Connect reports the same connection failure as a plain Exception with
            // identical text.
            Assert.Equal(errmsg, Assert.Throws<Exception>(() => XNetGlobal.Connect(DeviceType.PLC_XD, Server.Ip, closed, 0)).Message);

            int port = Server.Start();
            // The server answers only as PLC_XD, so a search for PLC_XE times out with error 4.
            // The message puts the number first, and GetErrInfo(ErrNo) rebuilds exactly the same
            // text.
            Assert.Null(XNet.FindLocalDevice(Server.Ip, port, DeviceType.PLC_XE, out errmsg));
            var ex = Assert.Throws<XNetException>(() => Connect(port, 0, DeviceType.PLC_XE, null, null));
            Assert.Equal("4:查找设备超时", ex.Message);
            Assert.Equal(ex.Message, errmsg);
            Assert.Equal(ex.Message, XNetException.GetErrInfo(ex.ErrNo));
            // A device ID that differs from the server's only in its last group is not found
            // either and times out the same way.
            ex = Assert.Throws<XNetException>(() => Connect(port, 0, DeviceType.PLC_XD, "003-000-000-1A2B-0043", null));
            Assert.Equal("4:查找设备超时", ex.Message);
        }

        [Fact]
        public void Remote_LoginThenFind()
        {
            int port = Server.Start();
            // the user name may take 32 bytes, the password only 8
            var remote = new XNetConnectRemoteParams(Server.DevId, 0, Server.Password, new string('u', 20), "userpsw");
            var comm = new XNetComm(Connect(port, 0, DeviceType.PLC_XD, Server.DevId, remote));
            Assert.Equal(Server.NetAddr, remote.NetAddr);
            // A D register round trip over the remote link shows that the login opened a working
            // path.
            comm.Write(PLCRegType.D, 0, new short[] { 7 });
            var back = new short[1];
            comm.Read(PLCRegType.D, 0, back);
            Assert.Equal(7, back[0]);

            // A wrong device password fails at connect time with error 19.
            var wrong = new XNetConnectRemoteParams(Server.DevId, 0, "wrong", "user", "userpsw");
            var ex = Assert.Throws<XNetException>(() => Connect(port, 0, DeviceType.PLC_XD, Server.DevId, wrong));
            Assert.Equal("19:密码错误", ex.Message);
            // A 20-character password is refused by the constructor itself, as a plain Exception,
            // before any network use.
            Assert.Equal("psw length invalid", Assert.Throws<Exception>(() => new XNetConnectRemoteParams(Server.DevId, 0, new string('p', 20), "user", "userpsw")).Message);
        }

        [Fact]
        public void Registers_WriteThenRead()
        {
            var comm = new XNetComm(Server.Find(Server.Start()));
            // Ten M bits from M3 travel as one short per bit, each 0 or 1, and must read back
            // unchanged.
            var bits = new short[] { 1, 0, 1, 1, 0, 0, 1, 0, 1, 1 };
            comm.Write(PLCRegType.M, 3, bits);
            var bitsBack = new short[10];
            comm.Read(PLCRegType.M, 3, bitsBack);
            Assert.Equal(bits, bitsBack);

            // The SD words include a negative value, so signed 16-bit values must survive the
            // round trip.
            var words = new short[] { 1, -2, 300 };
            comm.Write(PLCRegType.SD, 100, words);
            var wordsBack = new short[3];
            comm.Read(PLCRegType.SD, 100, wordsBack);
            Assert.Equal(words, wordsBack);

            // A register type of 132 makes Read throw an XNetException whose message is only "1".
            Assert.Equal("1", Assert.Throws<XNetException>(() => comm.Read((PLCRegType)132, 0, wordsBack)).Message);
        }

        [Fact]
        public void Words_PastOneRequest()
        {
            var xnet = Server.Find(Server.Start());
            // These are 4500 words from D10, each i*7, so the largest, 31493, still fits a short.
            // The count is meant to exceed one request, so WriteWords and ReadWords must split the
            // transfer and rejoin it in order.
            var words = Enumerable.Range(0, 4500).Select(i => (short)(i * 7)).ToArray();
            xnet.WriteWords((byte)PLCRegType.D, 10, words);
            var back = new short[4500];
            xnet.ReadWords((byte)PLCRegType.D, 10, back);
            Assert.Equal(words, back);
        }

        [Fact]
        public void BitWordBuffers_WriteThenRead()
        {
            var xnet = Server.Find(Server.Start());
            // In bit mode the count is in bits: 17 Y bits from Y8 need three bytes (8+8+1), and
            // only bit 0 of the last byte is used.
            var bits = new byte[] { 0x35, 0xA2, 0x01 };
            xnet.WriteBitWord(true, (byte)PLCRegType.Y, 8, bits, 17);
            byte[] back;
            xnet.ReadBitWord(true, (byte)PLCRegType.Y, 8, out back, 17);
            Assert.Equal(bits, back);

            // In word mode the count is in words and the buffer holds two bytes per word, so 5000
            // HD words take 10000 bytes.
            var words = Enumerable.Range(0, 5000 * 2).Select(i => (byte)(i * 13)).ToArray();
            xnet.WriteBitWord(false, (byte)PLCRegType.HD, 0, words, 5000);
            xnet.ReadBitWord(false, (byte)PLCRegType.HD, 0, out back, 5000);
            Assert.Equal(words, back);
        }

        [Fact]
        public void Stream_WriteThenRead()
        {
            var stream = new XNetStream(Server.Find(Server.Start()));
            var data = Enumerable.Range(0, 50000).Select(i => (byte)(i * 31)).ToArray();
            stream.Write(5, data);
            byte[] back;
            stream.Read(5, out back);
            Assert.Equal(data, back);

            // Reversing gives file 6 different content. The write callback counts its calls and
            // always returns true, so the upload runs to the end and calls shows the callback was
            // invoked.
            Array.Reverse(data);
            int calls = 0;
            stream.Write(6, data, (total, offset) => ++calls > 0);
            stream.Read(6, out back, (total, offset) => true);
            Assert.Equal(data, back);
            Assert.True(calls > 0);
        }

        [Fact]
        public void Stream_ProgressFalseStops()
        {
            var stream = new XNetStream(Server.Find(Server.Start()));
            // File 10 gets ten times 20480 bytes of 1 and serves as the source for the stopped
            // reads below.
            var data = Enumerable.Repeat((byte)1, 10 * 20480).ToArray();
            stream.Write(10, data);
            // a few times over, because a lost stop shows only when the worker starts late
            for (int fileNo = 7; fileNo < 10; fileNo++)
            {
                // A write callback that returns false at once must stop the upload. After the
                // pause, the stored file must not end in a 1, so its last part was never written.
                stream.Write(fileNo, data, (total, offset) => false);
                Thread.Sleep(200);
                byte[] back;
                stream.Read(fileNo, out back);
                Assert.Equal(0, back[back.Length - 1]);

                // a read stopped after its first packet returns once the packet under way is in
                stream.Read(10, out back, (total, offset) => offset == 0);
                // The copy is compared after the pause to show that nothing writes into the buffer
                // once Read has returned.
                var returned = (byte[])back.Clone();
                Thread.Sleep(200);
                Assert.Equal(returned, back);
            }
        }

        [Fact]
        public void ConfigBlocks_WriteThenRead()
        {
            var xnet = Server.Find(Server.Start());
            // With the port flag false, a type 4 block of XNetConfig_SLP.TOTAL_LEN bytes, each
            // byte holding its index, must read back byte for byte.
            var block = Enumerable.Range(0, XNetConfig_SLP.TOTAL_LEN).Select(i => (byte)i).ToArray();
            xnet.ConfigNetworkType_Write(4, false, 0, block);
            var back = new byte[block.Length];
            xnet.ConfigNetworkType_Read(4, false, 0, back);
            Assert.Equal(block, back);

            // port blocks are kept per port
            xnet.ConfigNetworkType_Write(1, true, 2, new byte[] { 1, 2, 3 });
            // Writing port 3 after port 2 must leave port 2's block untouched.
            xnet.ConfigNetworkType_Write(1, true, 3, new byte[] { 4, 5, 6 });
            back = new byte[3];
            xnet.ConfigNetworkType_Read(1, true, 2, back);
            Assert.Equal(new byte[] { 1, 2, 3 }, back);
        }

        [Fact]
        public void Comports_AndDisconnect()
        {
            int port = Server.Start();
            // without a serial port in the link the calls do nothing
            var local = Server.Find(port);
            // A directly found link has no serial port, so opening port 1 leaves IsComportOpening
            // false.
            local.OpenComport(1);
            Assert.False(local.IsComportOpening);

            // Over a link through port 1, closing that port clears IsComportOpening, and opening
            // port 2 sets it again and switches ComNum to 2.
            var xnet = Connect(port, 1, DeviceType.PLC_XD, null, null);
            xnet.CloseComport(1);
            Assert.False(xnet.IsComportOpening);
            xnet.OpenComport(2);
            Assert.True(xnet.IsComportOpening);
            Assert.Equal(2, xnet.ComNum);

            // Disconnect drops the link, so IsConnect reports false.
            xnet.Disconnect();
            Assert.False(xnet.IsConnect());
        }

        [Fact]
        public void CommStub_SeesRequestAndReply()
        {
            var xnet = Server.Find(Server.Start());
            // SetAddr changes the addresses written into each request. The registered stub then
            // receives the raw bytes of the next request and of its reply.
            xnet.SetAddr(0x0A0B, 0x0C0D);
            byte[] sent = null, received = null;
            xnet.RegisterCommStub((s, r) => { sent = s; received = r; });
            new XNetComm(xnet).Write(PLCRegType.D, 5, new short[] { 0x1234 });
            // length, command, net and device address, write, area, address, count, data
            Assert.Equal(new byte[] { 0, 14, 0x02, 0x0A, 0x0B, 0x0C, 0x0D, 0x81, 128, 0, 0, 5, 0, 1, 0x34, 0x12 }, sent);
            // The reply is a length of 1 followed by a single 0 byte.
            Assert.Equal(new byte[] { 0, 1, 0 }, received);
        }
    }
}

// Stand-in for the XNet communication server and the one PLC behind it, which these machines lack.
// It is not the real server: it listens on 127.0.0.1 only, speaks the frames that src/XNet.cs
// builds and reads, and plays one PLC_XD (type 3, serial 0, model 0) whose registers, stream
// objects and configuration blocks it keeps in memory.
// Start: mono XNetServer.exe [port=2323] [netAddr=0] [devAddr=1] [devID=003-000-000-0001-0001] [password=123456]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace XNetServerStub
{
    public class XNetServer
    {
        const int AreaLength = 65536;
        const int MaxPort = 9;

        readonly ushort _netAddr, _devAddr;
        readonly byte[] _devId, _password;
        TcpListener _listener;

        readonly HashSet<int> _openPorts = new HashSet<int>();
        readonly Dictionary<int, byte[]> _configs = new Dictionary<int, byte[]>();
        readonly Dictionary<int, short[]> _areas = new Dictionary<int, short[]>();
        readonly Dictionary<int, byte[]> _streams = new Dictionary<int, byte[]>();
        readonly Dictionary<int, int> _streamPos = new Dictionary<int, int>();

        public XNetServer(ushort netAddr, ushort devAddr, string devId, string password)
        {
            _netAddr = netAddr;
            _devAddr = devAddr;
            // type(2) serial(1) model(1) days(2, hex) num(2) and two zero bytes, big-endian
            var p = devId.Split('-');
            var id = new List<byte>();
            Add(id, ushort.Parse(p[0]), 2);
            Add(id, byte.Parse(p[1]), 1);
            Add(id, byte.Parse(p[2]), 1);
            Add(id, Convert.ToUInt16(p[3], 16), 2);
            Add(id, ushort.Parse(p[4]), 2);
            Add(id, 0, 2);
            _devId = id.ToArray();
            _password = Encoding.ASCII.GetBytes(password);
            Array.Resize(ref _password, 8);
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 2323;
            var server = new XNetServer(
                args.Length > 1 ? ushort.Parse(args[1]) : (ushort)0,
                args.Length > 2 ? ushort.Parse(args[2]) : (ushort)1,
                args.Length > 3 ? args[3] : "003-000-000-0001-0001",
                args.Length > 4 ? args[4] : "123456");
            Console.WriteLine("XNet server stand-in on 127.0.0.1:" + server.Start(port));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Listens on 127.0.0.1 (port 0 picks a free one) and returns the port.</summary>
        public int Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var client = _listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            _listener.Stop();
        }

        static bool ReadExact(NetworkStream s, byte[] buf)
        {
            for (int got = 0, n; got < buf.Length; got += n)
                if ((n = s.Read(buf, got, buf.Length - got)) == 0) return false;
            return true;
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (var s = client.GetStream())
            {
                try
                {
                    var head = new byte[2];
                    while (ReadExact(s, head))
                    {
                        var req = new Request(new byte[head[0] << 8 | head[1]]);
                        if (!ReadExact(s, req.Buf) || req.Buf[0] == 0x80) return;
                        var data = new List<byte>();
                        byte code;
                        lock (this) code = Handle(req, data);
                        var reply = new List<byte> { (byte)((data.Count + 1) >> 8), (byte)(data.Count + 1), code };
                        reply.AddRange(data);
                        s.Write(reply.ToArray(), 0, reply.Count);
                    }
                }
                catch (System.IO.IOException) { }
            }
        }

        class Request
        {
            public readonly byte[] Buf;
            int _pos;
            public Request(byte[] buf) { Buf = buf; }
            public byte Byte() { return Buf[_pos++]; }
            public int Int(int size)
            {
                int v = 0;
                for (int i = 0; i < size; i++) v = v << 8 | Buf[_pos++];
                return v;
            }
            public byte[] Bytes(int n)
            {
                var b = new byte[n];
                Array.Copy(Buf, _pos, b, 0, n);
                _pos += n;
                return b;
            }
            public byte[] Rest() { return Bytes(Buf.Length - _pos); }
        }

        static void Add(List<byte> o, int v, int size)
        {
            for (int i = size - 1; i >= 0; i--) o.Add((byte)(v >> (8 * i)));
        }

        byte Handle(Request r, List<byte> o)
        {
            byte cmd = r.Byte();
            if (cmd < 0x80 && (cmd & 0x20) != 0)
            {
                // remote frame: the device ID stands before the addresses
                cmd &= 0xDF;
                r.Bytes(10);
            }
            if (cmd >= 0x01 && cmd <= 0x03) r.Int(4);

            switch (cmd)
            {
                case 0x81:
                {
                    int port = r.Byte();
                    if (port < 1 || port > MaxPort) return 0x01;
                    _openPorts.Add(port);
                    return 0;
                }
                case 0x82:
                {
                    int port = r.Byte();
                    if (port < 1 || port > MaxPort) return 0x01;
                    return (byte)(_openPorts.Remove(port) ? 0 : 0x03);
                }
                case 0x00:
                case 0x07:
                {
                    int port = r.Byte();
                    if (port > MaxPort) return 0x02;
                    if (port > 0 && !_openPorts.Contains(port)) return 0x03;
                    bool found = cmd == 0x00
                        ? r.Byte() == 3 && r.Byte() == 0 && r.Byte() == 0
                        : r.Bytes(10).SequenceEqual(_devId);
                    if (!found) return 0x04;
                    o.AddRange(new byte[] { 3, 0, 0 });
                    Add(o, _netAddr, 2);
                    Add(o, _devAddr, 2);
                    o.Add((byte)port);
                    return 0;
                }
                case 0x05:
                {
                    if (!r.Bytes(10).SequenceEqual(_devId)) return 0x23;
                    r.Bytes(32 + 8);
                    return (byte)(r.Bytes(8).SequenceEqual(_password) ? 0 : 0x13);
                }
                case 0x01:
                {
                    bool write = r.Byte() == 1;
                    int type = r.Byte();
                    int key = type << 8 | (type == 1 ? r.Byte() : 0);
                    byte[] block;
                    if (write) _configs[key] = r.Rest();
                    else if (_configs.TryGetValue(key, out block)) o.AddRange(block);
                    return 0;
                }
                case 0x02:
                    return BitWord(r, o);
                case 0x03:
                    return Stream(r, o);
            }
            return 0xC8;
        }

        byte BitWord(Request r, List<byte> o)
        {
            bool write = r.Byte() == 0x81;
            int area = r.Byte(), addr = r.Int(3), count = r.Int(2);
            if (!(area >= 1 && area <= 20 || area >= 128 && area <= 145 && area != 132)) return 0x01;
            if (addr + count > AreaLength) return 0x05;
            short[] mem;
            if (!_areas.TryGetValue(area, out mem)) _areas[area] = mem = new short[AreaLength];

            if (area < 0x80)
            {
                // a flag byte (the bit offset of the first bit), then bits packed low bit first
                if (write)
                {
                    int flag = r.Byte();
                    var bits = r.Rest();
                    for (int i = 0; i < count; i++)
                        mem[addr + i] = (short)((bits[(flag + i) / 8] >> ((flag + i) % 8)) & 1);
                }
                else
                {
                    var bits = new byte[(count + 7) / 8];
                    for (int i = 0; i < count; i++)
                        bits[i / 8] |= (byte)(mem[addr + i] << (i % 8));
                    o.Add(0);
                    o.AddRange(bits);
                }
            }
            else
            {
                // words little-endian
                for (int i = 0; i < count; i++)
                {
                    if (write) mem[addr + i] = (short)(r.Byte() | r.Byte() << 8);
                    else o.AddRange(new[] { (byte)mem[addr + i], (byte)(mem[addr + i] >> 8) });
                }
            }
            return 0;
        }

        byte Stream(Request r, List<byte> o)
        {
            byte sub = r.Byte();
            if (r.Byte() != 1) return 0x01;
            int no = r.Int(3);
            byte[] data;
            if (sub == 0x02)
            {
                r.Int(4);
                r.Int(4);
                _streams[no] = new byte[r.Int(4)];
                _streamPos[no] = 0;
                return 0;
            }
            if (!_streams.TryGetValue(no, out data)) return 0x02;
            switch (sub)
            {
                case 0x01:
                    Add(o, data.Length, 4);
                    return 0;
                case 0x13:
                {
                    int offset = r.Int(4);
                    int len = Math.Min(r.Int(4), data.Length - offset);
                    o.AddRange(data.Skip(offset).Take(len));
                    _streamPos[no] = offset + len;
                    return 0;
                }
                case 0x14:
                {
                    int offset = r.Int(4);
                    var part = r.Bytes(r.Int(4));
                    Array.Copy(part, 0, data, offset, part.Length);
                    _streamPos[no] = offset + part.Length;
                    return 0;
                }
                case 0x21:
                case 0x80:
                    Add(o, _streamPos[no], 4);
                    return 0;
            }
            return 0xC8;
        }
    }
}

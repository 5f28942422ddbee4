/*
 * Reads bytes received from an IComm back out of a fixed buffer as raw bytes, 16-bit values and
 * ints, in big-endian order unless ToSmallEndian is called. Recv grows Size by what arrived, each
 * Read call moves a cursor forward, and Reset puts both back to zero.
 */
using System;

namespace XNetSocketClient
{
    class BufReader
    {
        byte[] _buf;
        int _offset;
        int _size;
        bool _isSmallEnd;
        public void ToBigEndian()
        {
            _isSmallEnd = false;
        }
        public void ToSmallEndian()
        {
            _isSmallEnd = true;
        }
        public BufReader(byte[] buf)
        {
            _buf = buf;
            _offset = 0;
            _size = 0;
        }
        public int Size { get { return _size; } }
        public byte[] buf { get { return _buf; } }

        public void Reset()
        {
            _offset = 0;
            _size = 0;
        }

        public bool Recv(IComm comm, int size)
        {
            // Receives into the buffer at the current read position and adds what arrived to Size;
            // returns true only if all size bytes came.
            int realRead = comm.Recv(_buf, _offset, size);
            _size += realRead;
            return realRead == size;
        }
        public int ReadBuf(byte[] dest)
        {
            // Copies whichever is smaller, the unread bytes or dest's length; e.g. 10 unread bytes
            // into a 4-byte dest copies 4 and leaves 6.
            int leftSize = _size - _offset;
            leftSize = dest.Length >= leftSize ? leftSize : dest.Length;
            Array.Copy(_buf, _offset, dest, 0, leftSize);
            _offset += leftSize;
            return leftSize;
        }
        public int ReadBuf(ArraySlice<byte> dest)
        {
            int leftSize = _size - _offset;
            leftSize = dest.Length >= leftSize ? leftSize : dest.Length;
            dest.Assign(_buf, _offset, leftSize);
            _offset += leftSize;
            return leftSize;
        }
        public byte ReadByte()
        {
            return _buf[_offset++];
        }
        public ushort ReadUInt16()
        {
            ushort val;
            if (_isSmallEnd)
            {
                // Bytes 0x12, 0x34 read as 0x3412 here and as 0x1234 in big-endian mode.
                val = (ushort)((_buf[_offset + 1] << 8) | _buf[_offset]);
            }
            else
            {
                val = (ushort)(_buf[_offset] << 8 | _buf[_offset + 1]);
            }
            _offset += 2;
            return val;
        }
        public int ReadInt()
        {
            return ReadInt(4);
        }
        public unsafe int ReadInt(int validSize)
        {
            int val = 0;
            // Fills the low validSize bytes of a zeroed int through its in-memory bytes, so the
            // upper bytes stay zero with no sign extension; on a little-endian host, big-endian
            // mode with validSize 2 turns 0x01, 0x02 into 0x0102.
            byte* p = (byte*)&val;
            if (_isSmallEnd)
            {
                for (int i = 0; i < validSize; i++)
                {
                    p[i] = _buf[_offset + i];
                }
            }
            else
            {
                for (int i = 0; i < validSize; i++)
                {
                    p[validSize - 1 - i] = _buf[_offset + i];
                }
            }
            _offset += validSize;
            return val;
        }
        public override string ToString()
        {
            return XNetHelper.ToString(buf, Size);
        }
    }
}

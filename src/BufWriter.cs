/*
 * Builds an outgoing message in a fixed buffer and sends it through an IComm. Every write goes at
 * the cursor and sets Size to the new cursor, so Size is the length that Send passes on;
 * big-endian order is used unless ToSmallEndian is called. ReserveBytes skips space that
 * WriteToOffset can fill in later without moving the cursor.
 */
using System;

namespace XNetSocketClient
{
    class BufWriter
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
        public BufWriter(byte[] buf)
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
        public void WriteToOffset(int offset, ushort val)
        {
            int oldOffset = _offset;
            int oldSize = _size;

            // Setting _size to offset lets the ushort write run, and both fields are then
            // restored, so patching data already written changes neither the cursor nor the
            // message length.
            _offset = offset;
            _size = _offset;
            Write(val);

            _offset = oldOffset;
            _size = oldSize;
        }
        public void ReserveBytes(int size)
        {
            // Reserved bytes keep whatever the buffer already holds until they are written; throws
            // IndexOutOfRangeException when the space would reach the buffer end.
            if (!(_size + size < _buf.Length))
            {
                throw new IndexOutOfRangeException();
            }
            _offset += size;
            _size = _offset;
        }
        public unsafe void Write(byte* val, int size)
        {
            // Checks for room before the native copy, which itself does no bounds checks.
            if (!(_size + size <= _buf.Length))
            {
                throw new IndexOutOfRangeException();
            }
            fixed (byte* _buf_ = _buf)
            {
                Win32.memcpy(_buf_ + _offset, val, size);
            }
            _offset += size;
            _size = _offset;
        }
        public void Write(byte[] val)
        {
            Array.Copy(val, 0, _buf, _offset, val.Length);
            _offset += val.Length;
            _size = _offset;
        }
        public void Write(ArraySlice<byte> val)
        {
            val.CopyTo(_buf, _offset);
            _offset += val.Length;
            _size = _offset;
        }
        public unsafe void Write(short[] val, int index, int length)
        {
            // Small-endian mode copies the shorts' raw memory in one block, which is low byte
            // first on a little-endian host; big-endian mode writes each value through the ushort
            // path.
            if (_isSmallEnd)
            {
                fixed (short* p = val)
                {
                    Write((byte*)(p + index), length * 2);
                }
            }
            else
            {
                for (int i = index; i < index + length; i++)
                {
                    Write((ushort)val[i]);
                }
            }
        }
        public void Write(short[] val)
        {
            Write(val, 0, val.Length);
        }
        public void Write(byte val)
        {
            _buf[_offset] = val;
            _offset++;
            _size = _offset;
        }
        public unsafe void Write(int val, int validSize)
        {
            // Writes the low validSize bytes of val; e.g. 0x012345 with validSize 3 gives 01 23 45
            // in big-endian mode and 45 23 01 in small-endian mode on a little-endian host.
            byte* p = (byte*)&val;
            if (_isSmallEnd)
            {
                for (int i = 0; i < validSize; i++)
                {
                    _buf[_offset + i] = p[i];
                }
            }
            else
            {
                for (int i = 0; i < validSize; i++)
                {
                    _buf[_offset + i] = p[validSize - 1 - i];
                }
            }
            _offset += validSize;
            _size = _offset;
        }
        public void Write(int val)
        {
            Write(val, 4);
        }
        public void Write(ushort val)
        {
            if (_isSmallEnd)
            {
                _buf[_offset + 1] = (byte)(val >> 8);
                _buf[_offset + 0] = (byte)(val & 0xff);
            }
            else
            {
                _buf[_offset + 0] = (byte)(val >> 8);
                _buf[_offset + 1] = (byte)(val & 0xff);
            }
            _offset += 2;
            _size = _offset;
        }

        public void Send(IComm comm)
        {
            comm.Send(buf, 0, Size);
        }


        public override string ToString()
        {
            return XNetHelper.ToString(buf, Size);
        }
    }

}

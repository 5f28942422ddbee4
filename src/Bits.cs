/*
 * Reads and writes single bits and bit fields, either in one int (BitInt) or across a byte array
 * seen as a bit string (Bits), where bit n is bit n % 8 of byte n / 8, low bit first. The static
 * helpers convert between that packed form and one element per bit holding 0 or 1. The array
 * versions pin the array with fixed and call the pointer versions, which check no bounds.
 */
using System;

namespace XNetSocketClient
{
    unsafe struct BitInt
    {
        int _value;
        public BitInt(int value)
        {
            _value = value;
        }
        /// <summary>
        /// The setter writes the changed bit back into _value.
        /// </summary>
        public int this[int offset]
        {
            get
            {
                return GetBits(_value, offset, 1);
            }
            set
            {
                _value = SetBits(_value, offset, 1, value);
            }
        }
        /// <summary>
        /// Returns the changed value without storing it; _value changes only through the indexer
        /// setter.
        /// </summary>
        public int SetBits(int offset, int len, int data)
        {
            return SetBits(_value, offset, len, data);
        }
        public int GetBits(int offset, int len)
        {
            return GetBits(_value, offset, len);
        }
        /// <summary>
        /// Bit i of data goes to bit offset + i, one bit per step; e.g. SetBits(0, 4, 2, 3) sets
        /// bits 4 and 5 and returns 48.
        /// </summary>
        public static int SetBits(int value, int offset, int len, int data)
        {
            for (int i = 0; i < len; i++)
            {
                int val = (data >> i) & 0x1;
                if (val == 0)
                    value &= ~(1 << (offset + i));
                else
                    value |= (1 << (offset + i));
            }
            return value;
        }
        public static int GetBits(int value, int offset, int len)
        {
            // Shifts the field down and masks len bits, so GetBits(48, 4, 2) gives 3.
            return (value >> offset) & ((1 << len) - 1);
        }
    }

    unsafe class Bits
    {
        byte[] _buf;
        int _count;
        public Bits(byte[] buf, int count)
        {
            _buf = buf;
            _count = count;
        }
        /// <summary>
        /// Checks against the bit count given to the constructor, not the array length, so that
        /// count must fit in the buffer.
        /// </summary>
        public int this[int index]
        {
            get
            {
                if (index < 0 || index >= _count)
                    throw new IndexOutOfRangeException();
                return GetBit(_buf, index);
            }
            set
            {
                if (index < 0 || index >= _count)
                    throw new IndexOutOfRangeException();
                SetBit(_buf, index, value);
            }
        }

        static unsafe int GetBit(byte[] buf, int offset)
        {
            fixed (byte* p = buf)
            {
                return GetBit(p, offset);
            }
        }
        static unsafe void SetBit(byte[] buf, int offset, int val)
        {
            fixed (byte* p = buf)
            {
                SetBit(p, offset, val);
            }
        }

        static unsafe int GetBit(byte* buf, int offset)
        {
            int byteIndex = offset / 8;
            int bitIndex = offset % 8;
            return (buf[byteIndex] >> bitIndex) & 0x1;
        }
        static unsafe void SetBit(byte* buf, int offset, int val)
        {
            int byteIndex = offset / 8;
            int bitIndex = offset % 8;
            // Any non-zero value counts as 1.
            val = val == 0 ? 0 : 1;
            if (val == 0)
                buf[byteIndex] = (byte)(buf[byteIndex] & ~(1 << bitIndex));
            else
                buf[byteIndex] = (byte)(buf[byteIndex] | (1 << bitIndex));
        }
        /// <summary>
        /// Unpacks length bits into length bytes of 0 or 1; dest must hold length bytes.
        /// </summary>
        public static unsafe void ToBytes(IntPtr src, IntPtr dest, int length)
        {
            byte* p1 = (byte*)src.ToPointer();
            byte* p2 = (byte*)dest.ToPointer();
            for (int i = 0; i < length; i++)
            {
                p2[i] = (byte)GetBit(p1, i);
            }
        }
        public static unsafe void ToShorts(IntPtr src, byte bitOffset, IntPtr dest, int length)
        {
            byte* p1 = (byte*)src.ToPointer();
            short* p2 = (short*)dest.ToPointer();
            for (int i = 0; i < length; i++)
            {
                p2[i] = (byte)GetBit(p1, bitOffset + i);
            }
        }
        /// <summary>
        /// Packs length bytes into bits; bits of dest past length keep their old values.
        /// </summary>
        public static unsafe void ToBits(IntPtr src, IntPtr dest, int length)
        {
            byte* p1 = (byte*)src.ToPointer();
            byte* p2 = (byte*)dest.ToPointer();
            for (int i = 0; i < length; i++)
            {
                SetBit(p2, i, p1[i]);
            }
        }
        public static unsafe byte[] ToBits(byte[] src)
        {
            // Rounds up to whole bytes: 10 inputs need 2 bytes, and the 6 unused high bits of the
            // last byte stay zero from the new array.
            int destCount = src.Length / 8;
            if (src.Length % 8 != 0)
            {
                destCount++;//长度不够8位的加1
            }
            byte[] dest = new byte[destCount];
            fixed (byte* p = dest)
            {
                for (int i = 0; i < src.Length; i++)
                {
                    SetBit(p, i, src[i]);
                }
            }
            return dest;
        }
        public static unsafe byte[] ToBits(short[] src, byte bitOffset)
        {
            // The first bitOffset bits stay zero; e.g. bitOffset 3 with 6 values gives len 9, so 2
            // bytes.
            int len = bitOffset + src.Length;

            int destCount = len / 8;
            if (len % 8 != 0) destCount++;
            byte[] dest = new byte[destCount];
            fixed (byte* p = dest)
            {
                for (int i = 0; i < src.Length; i++)
                {
                    SetBit(p, bitOffset + i, src[i]);
                }
            }
            return dest;
        }
    }
}

// Stand-in for BKSystem.IO.BitStream (bit-level stream library, absent here): values written and read bit by bit, Position counted in bits.
using System;
using System.Collections.Generic;
using System.IO;

namespace BKSystem.IO
{
    /// <summary>
    /// Stores bits in a growing byte list, filling each byte from its most significant bit, with
    /// Position and Length counted in bits. Writes overwrite at Position and extend Length when
    /// they run past it. A read asking for more bits than remain consumes nothing, returns 0 and
    /// sets the out value to zero.
    /// </summary>
    public class BitStream
    {
        private readonly List<byte> _bytes = new List<byte>();
        private long _length;
        private long _position;

        public BitStream()
        {
        }

        public BitStream(Stream stream)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            _bytes.AddRange(buffer.ToArray());
            _length = _bytes.Count * 8L;
        }

        public long Length
        {
            get { return _length; }
        }

        public long Position
        {
            get { return _position; }
            set
            {
                if (value < 0 || value > _length)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }
                _position = value;
            }
        }

        public void Write(bool value) { WriteBits(value ? 1UL : 0UL, 1); }
        public void Write(byte value) { WriteBits(value, 8); }
        public void Write(short value) { WriteBits((ushort)value, 16); }
        public void Write(int value) { WriteBits((uint)value, 32); }
        public void Write(float value) { WriteBits((uint)BitConverter.SingleToInt32Bits(value), 32); }

        public void Write(byte[] bits)
        {
            foreach (var b in bits)
            {
                WriteBits(b, 8);
            }
        }

        public int Read(out bool value) { return ReadBits(1, out var v) ? Set(out value, v != 0, 1) : Set(out value, false, 0); }
        public int Read(out byte value) { return ReadBits(8, out var v) ? Set(out value, (byte)v, 8) : Set(out value, (byte)0, 0); }
        public int Read(out short value) { return ReadBits(16, out var v) ? Set(out value, (short)(ushort)v, 16) : Set(out value, (short)0, 0); }
        public int Read(out int value) { return ReadBits(32, out var v) ? Set(out value, (int)(uint)v, 32) : Set(out value, 0, 0); }
        public int Read(out float value) { return ReadBits(32, out var v) ? Set(out value, BitConverter.Int32BitsToSingle((int)(uint)v), 32) : Set(out value, 0f, 0); }

        public int Read(byte[] bits)
        {
            int count = 0;
            while (count < bits.Length && ReadBits(8, out var v))
            {
                bits[count++] = (byte)v;
            }
            return count;
        }

        public byte[] ToByteArray()
        {
            return _bytes.ToArray();
        }

        private static int Set<T>(out T target, T value, int bitsRead)
        {
            target = value;
            return bitsRead;
        }

        private void WriteBits(ulong value, int count)
        {
            for (int i = count - 1; i >= 0; i--)
            {
                int byteIndex = (int)(_position >> 3);
                int bit = 7 - (int)(_position & 7);
                while (byteIndex >= _bytes.Count)
                {
                    _bytes.Add(0);
                }
                if (((value >> i) & 1UL) != 0)
                {
                    _bytes[byteIndex] = (byte)(_bytes[byteIndex] | (1 << bit));
                }
                else
                {
                    _bytes[byteIndex] = (byte)(_bytes[byteIndex] & ~(1 << bit));
                }
                _position++;
            }
            _length = Math.Max(_length, _position);
        }

        private bool ReadBits(int count, out ulong value)
        {
            value = 0;
            if (_position + count > _length)
            {
                return false;
            }
            for (int i = 0; i < count; i++)
            {
                int bit = 7 - (int)(_position & 7);
                value = (value << 1) | (ulong)((_bytes[(int)(_position >> 3)] >> bit) & 1);
                _position++;
            }
            return true;
        }
    }
}

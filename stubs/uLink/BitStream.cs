// Stand-in for uLink.BitStream (uLink networking library, absent here): byte buffer with typed writes and reads.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace uLink
{
    // Values are written untyped (little endian); readers read by the expected type. A BitStream written into
    // another stream (or passed as an RPC argument) is appended raw, and reading a BitStream takes the rest.
    public class BitStream
    {
        internal byte[] buffer;
        internal int length;
        internal int readPosition;
        /// <summary>
        /// Only stored here: no type tags are written or checked, unlike a type-safe uLink stream,
        /// which tags each value and checks it on read.
        /// </summary>
        public bool isTypeSafe;

        public BitStream(bool isTypeSafe)
        {
            buffer = new byte[64];
            this.isTypeSafe = isTypeSafe;
        }

        public BitStream(byte[] data, bool isTypeSafe)
        {
            buffer = data ?? new byte[0];
            length = buffer.Length;
            this.isTypeSafe = isTypeSafe;
        }

        internal BitStream(byte[] data, int offset, int count)
        {
            buffer = new byte[count];
            Buffer.BlockCopy(data, offset, buffer, 0, count);
            length = count;
        }

        public byte[] _data
        {
            get
            {
                byte[] copy = new byte[length];
                Buffer.BlockCopy(buffer, 0, copy, 0, length);
                return copy;
            }
        }

        public bool isEOF => readPosition >= length;
        public int bytesRemaining => length - readPosition;

        public void Reset()
        {
            readPosition = 0;
        }

        public void Clear()
        {
            length = 0;
            readPosition = 0;
        }

        private Span<byte> Grow(int count)
        {
            if (length + count > buffer.Length)
            {
                Array.Resize(ref buffer, Math.Max(buffer.Length * 2, length + count));
            }
            Span<byte> span = buffer.AsSpan(length, count);
            length += count;
            return span;
        }

        private ReadOnlySpan<byte> Take(int count)
        {
            if (readPosition + count > length)
            {
                throw new System.IO.EndOfStreamException("uLink.BitStream: read past end (" + count + " bytes wanted, " + bytesRemaining + " left)");
            }
            ReadOnlySpan<byte> span = buffer.AsSpan(readPosition, count);
            readPosition += count;
            return span;
        }

        internal void WriteRaw(byte[] data, int offset, int count)
        {
            data.AsSpan(offset, count).CopyTo(Grow(count));
        }

        public BitStream ReadRemaining()
        {
            BitStream rest = new BitStream(buffer, readPosition, length - readPosition);
            readPosition = length;
            return rest;
        }

        public void WriteBoolean(bool value) => Grow(1)[0] = value ? (byte)1 : (byte)0;
        public void WriteByte(byte value) => Grow(1)[0] = value;
        public void WriteSByte(sbyte value) => Grow(1)[0] = (byte)value;
        public void WriteChar(char value) => BinaryPrimitives.WriteUInt16LittleEndian(Grow(2), value);
        public void WriteInt16(short value) => BinaryPrimitives.WriteInt16LittleEndian(Grow(2), value);
        public void WriteUInt16(ushort value) => BinaryPrimitives.WriteUInt16LittleEndian(Grow(2), value);
        public void WriteInt32(int value) => BinaryPrimitives.WriteInt32LittleEndian(Grow(4), value);
        public void WriteUInt32(uint value) => BinaryPrimitives.WriteUInt32LittleEndian(Grow(4), value);
        public void WriteInt64(long value) => BinaryPrimitives.WriteInt64LittleEndian(Grow(8), value);
        public void WriteUInt64(ulong value) => BinaryPrimitives.WriteUInt64LittleEndian(Grow(8), value);
        public void WriteSingle(float value) => BinaryPrimitives.WriteSingleLittleEndian(Grow(4), value);
        public void WriteDouble(double value) => BinaryPrimitives.WriteDoubleLittleEndian(Grow(8), value);

        public void WriteString(string value)
        {
            if (value == null)
            {
                WriteInt32(-1);
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            WriteInt32(bytes.Length);
            WriteRaw(bytes, 0, bytes.Length);
        }

        public void WriteBytes(byte[] value)
        {
            if (value == null)
            {
                WriteInt32(-1);
                return;
            }
            WriteInt32(value.Length);
            WriteRaw(value, 0, value.Length);
        }

        public void WriteVector2(Vector2 v)
        {
            WriteSingle(v.x);
            WriteSingle(v.y);
        }

        public void WriteVector3(Vector3 v)
        {
            WriteSingle(v.x);
            WriteSingle(v.y);
            WriteSingle(v.z);
        }

        public void WriteVector4(Vector4 v)
        {
            WriteSingle(v.x);
            WriteSingle(v.y);
            WriteSingle(v.z);
            WriteSingle(v.w);
        }

        public void WriteQuaternion(Quaternion q)
        {
            WriteSingle(q.x);
            WriteSingle(q.y);
            WriteSingle(q.z);
            WriteSingle(q.w);
        }

        public void WriteColor(Color c)
        {
            WriteSingle(c.r);
            WriteSingle(c.g);
            WriteSingle(c.b);
            WriteSingle(c.a);
        }

        public void WriteNetworkViewID(NetworkViewID id) => WriteInt32(id.id);
        public void WriteNetworkPlayer(NetworkPlayer player) => WriteInt32(player.id);

        public void WriteBitStream(BitStream stream)
        {
            if (stream != null)
            {
                WriteRaw(stream.buffer, 0, stream.length);
            }
        }

        public bool ReadBoolean() => Take(1)[0] != 0;
        public byte ReadByte() => Take(1)[0];
        public sbyte ReadSByte() => (sbyte)Take(1)[0];
        public char ReadChar() => (char)BinaryPrimitives.ReadUInt16LittleEndian(Take(2));
        public short ReadInt16() => BinaryPrimitives.ReadInt16LittleEndian(Take(2));
        public ushort ReadUInt16() => BinaryPrimitives.ReadUInt16LittleEndian(Take(2));
        public int ReadInt32() => BinaryPrimitives.ReadInt32LittleEndian(Take(4));
        public uint ReadUInt32() => BinaryPrimitives.ReadUInt32LittleEndian(Take(4));
        public long ReadInt64() => BinaryPrimitives.ReadInt64LittleEndian(Take(8));
        public ulong ReadUInt64() => BinaryPrimitives.ReadUInt64LittleEndian(Take(8));
        public float ReadSingle() => BinaryPrimitives.ReadSingleLittleEndian(Take(4));
        public double ReadDouble() => BinaryPrimitives.ReadDoubleLittleEndian(Take(8));

        public string ReadString()
        {
            int count = ReadInt32();
            return count < 0 ? null : Encoding.UTF8.GetString(Take(count));
        }

        public byte[] ReadBytes()
        {
            int count = ReadInt32();
            return count < 0 ? null : Take(count).ToArray();
        }

        public Vector2 ReadVector2() => new Vector2(ReadSingle(), ReadSingle());
        public Vector3 ReadVector3() => new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
        public Vector4 ReadVector4() => new Vector4(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        public Quaternion ReadQuaternion() => new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        public Color ReadColor() => new Color(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        public NetworkViewID ReadNetworkViewID() => new NetworkViewID(ReadInt32(), NetworkPlayer.server);
        public NetworkPlayer ReadNetworkPlayer() => new NetworkPlayer(ReadInt32());

        // A null of unknown type is written like a null string or array (length -1).
        public void Write<T>(T value, params object[] codecOptions)
        {
            if (value == null && typeof(T) == typeof(object))
            {
                WriteInt32(-1);
                return;
            }
            WriteObject(value == null ? typeof(T) : value.GetType(), value);
        }

        public T Read<T>(params object[] codecOptions)
        {
            return (T)ReadObject(typeof(T));
        }

        public void WriteObject(Type type, object value)
        {
            if (type.IsEnum)
            {
                type = Enum.GetUnderlyingType(type);
                value = Convert.ChangeType(value, type);
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: WriteBoolean((bool)value); return;
                case TypeCode.Byte: WriteByte((byte)value); return;
                case TypeCode.SByte: WriteSByte((sbyte)value); return;
                case TypeCode.Char: WriteChar((char)value); return;
                case TypeCode.Int16: WriteInt16((short)value); return;
                case TypeCode.UInt16: WriteUInt16((ushort)value); return;
                case TypeCode.Int32: WriteInt32((int)value); return;
                case TypeCode.UInt32: WriteUInt32((uint)value); return;
                case TypeCode.Int64: WriteInt64((long)value); return;
                case TypeCode.UInt64: WriteUInt64((ulong)value); return;
                case TypeCode.Single: WriteSingle((float)value); return;
                case TypeCode.Double: WriteDouble((double)value); return;
                case TypeCode.String: WriteString((string)value); return;
            }
            if (type == typeof(byte[])) WriteBytes((byte[])value);
            else if (typeof(BitStream).IsAssignableFrom(type)) WriteBitStream((BitStream)value);
            else if (type == typeof(Vector3)) WriteVector3((Vector3)value);
            else if (type == typeof(Quaternion)) WriteQuaternion((Quaternion)value);
            else if (type == typeof(Vector2)) WriteVector2((Vector2)value);
            else if (type == typeof(Vector4)) WriteVector4((Vector4)value);
            else if (type == typeof(Color)) WriteColor((Color)value);
            else if (type == typeof(NetworkViewID)) WriteNetworkViewID((NetworkViewID)value);
            else if (type == typeof(NetworkPlayer)) WriteNetworkPlayer((NetworkPlayer)value);
            else if (type == typeof(Version)) WriteString(value?.ToString());
            else if (type.IsArray)
            {
                Array array = (Array)value;
                WriteInt32(array == null ? -1 : array.Length);
                Type element = type.GetElementType();
                for (int i = 0; array != null && i < array.Length; i++)
                {
                    object item = array.GetValue(i);
                    WriteObject(item == null || element.IsValueType ? element : item.GetType(), item);
                }
            }
            else
            {
                Codec(type).write.Invoke(value, new object[] { this });
            }
        }

        public object ReadObject(Type type)
        {
            if (type.IsEnum)
            {
                return Enum.ToObject(type, ReadObject(Enum.GetUnderlyingType(type)));
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return ReadBoolean();
                case TypeCode.Byte: return ReadByte();
                case TypeCode.SByte: return ReadSByte();
                case TypeCode.Char: return ReadChar();
                case TypeCode.Int16: return ReadInt16();
                case TypeCode.UInt16: return ReadUInt16();
                case TypeCode.Int32: return ReadInt32();
                case TypeCode.UInt32: return ReadUInt32();
                case TypeCode.Int64: return ReadInt64();
                case TypeCode.UInt64: return ReadUInt64();
                case TypeCode.Single: return ReadSingle();
                case TypeCode.Double: return ReadDouble();
                case TypeCode.String: return ReadString();
            }
            if (type == typeof(byte[])) return ReadBytes();
            if (type == typeof(BitStream)) return ReadRemaining();
            if (type == typeof(Vector3)) return ReadVector3();
            if (type == typeof(Quaternion)) return ReadQuaternion();
            if (type == typeof(Vector2)) return ReadVector2();
            if (type == typeof(Vector4)) return ReadVector4();
            if (type == typeof(Color)) return ReadColor();
            if (type == typeof(NetworkViewID)) return ReadNetworkViewID();
            if (type == typeof(NetworkPlayer)) return ReadNetworkPlayer();
            if (type == typeof(Version))
            {
                string text = ReadString();
                return text == null ? null : Version.Parse(text);
            }
            if (type.IsArray)
            {
                int count = ReadInt32();
                if (count < 0)
                {
                    return null;
                }
                Array array = Array.CreateInstance(type.GetElementType(), count);
                for (int i = 0; i < count; i++)
                {
                    array.SetValue(ReadObject(type.GetElementType()), i);
                }
                return array;
            }
            return Codec(type).read.Invoke(new object[] { this });
        }

        // Other types serialise themselves: an instance method Serialise/Serialize/WriteToStream(BitStream) and a constructor (BitStream).
        private static readonly Dictionary<Type, (MethodInfo write, ConstructorInfo read)> codecs = new Dictionary<Type, (MethodInfo, ConstructorInfo)>();

        private static (MethodInfo write, ConstructorInfo read) Codec(Type type)
        {
            lock (codecs)
            {
                if (!codecs.TryGetValue(type, out var codec))
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                    Type[] args = { typeof(BitStream) };
                    codec.write = type.GetMethod("Serialise", flags, null, args, null)
                        ?? type.GetMethod("Serialize", flags, null, args, null)
                        ?? type.GetMethod("WriteToStream", flags, null, args, null);
                    codec.read = type.GetConstructor(flags, null, args, null);
                    if (codec.write == null || codec.read == null)
                    {
                        throw new NotSupportedException("uLink.BitStream: no codec for type " + type.FullName);
                    }
                    codecs[type] = codec;
                }
                return codec;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ETModel
{
    /// <summary>
    /// Reads what BufferWriter writes, in the same order. GetInstance gives a pooled reader over the
    /// bytes; dispose it to give it back.
    /// </summary>
    public class BufferReader : IDisposable
    {
        private static readonly Stack<BufferReader> s_Idle = new Stack<BufferReader>();

        private MemoryStream m_Stream;

        public BufferReader(byte[] bytes)
        {
            this.m_Stream = new MemoryStream(bytes, false);
        }

        public static BufferReader GetInstance(byte[] bytes)
        {
            lock (s_Idle)
            {
                if (s_Idle.Count > 0)
                {
                    BufferReader reader = s_Idle.Pop();
                    reader.m_Stream = new MemoryStream(bytes, false);
                    return reader;
                }
            }

            return new BufferReader(bytes);
        }

        public void Dispose()
        {
            this.m_Stream = null;
            lock (s_Idle)
            {
                if (s_Idle.Count < Pools.PoolSize)
                {
                    s_Idle.Push(this);
                }
            }
        }

        public bool IsEnd => this.m_Stream.Position >= this.m_Stream.Length;

        public Stream GetStream()
        {
            return this.m_Stream;
        }

        public byte ReadByte()
        {
            int value = this.m_Stream.ReadByte();
            if (value < 0)
            {
                throw new EndOfStreamException();
            }

            return (byte) value;
        }

        public byte[] ReadBytes(int count)
        {
            byte[] bytes = new byte[count];
            this.m_Stream.ReadExactly(bytes);
            return bytes;
        }

        public bool ReadBool()
        {
            return this.ReadByte() != 0;
        }

        public sbyte ReadInt8()
        {
            return (sbyte) this.ReadByte();
        }

        public short ReadInt16()
        {
            Span<byte> bytes = stackalloc byte[2];
            this.m_Stream.ReadExactly(bytes);
            return System.Buffers.Binary.BinaryPrimitives.ReadInt16LittleEndian(bytes);
        }

        public long ReadInt64()
        {
            Span<byte> bytes = stackalloc byte[8];
            this.m_Stream.ReadExactly(bytes);
            return System.Buffers.Binary.BinaryPrimitives.ReadInt64LittleEndian(bytes);
        }

        public Fix64 ReadFixed64()
        {
            return Fix64.New(this.ReadInt64());
        }

        public float ReadFloat()
        {
            Span<byte> bytes = stackalloc byte[4];
            this.m_Stream.ReadExactly(bytes);
            return System.Buffers.Binary.BinaryPrimitives.ReadSingleLittleEndian(bytes);
        }

        public double ReadDouble()
        {
            return BitConverter.Int64BitsToDouble(this.ReadInt64());
        }

        public int ReadVarLenInt32()
        {
            uint value = (uint) this.ReadVarLenUInt64();
            return (int) (value >> 1) ^ -(int) (value & 1);
        }

        public long ReadVarLenInt64()
        {
            ulong value = this.ReadVarLenUInt64();
            return (long) (value >> 1) ^ -(long) (value & 1);
        }

        public ulong ReadVarLenUInt64()
        {
            ulong value = 0;
            for (int shift = 0; shift < 64; shift += 7)
            {
                byte b = this.ReadByte();
                value |= (ulong) (b & 0x7f) << shift;
                if (b < 0x80)
                {
                    return value;
                }
            }

            throw new InvalidDataException("variable-length integer too long");
        }

        public string ReadString()
        {
            int count = (int) this.ReadVarLenUInt64() - 1;
            if (count < 0)
            {
                return null;
            }

            Span<byte> bytes = count <= 256 ? stackalloc byte[count] : new byte[count];
            this.m_Stream.ReadExactly(bytes);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}

using System;
using System.IO;
using System.Text;

namespace ETModel
{
    /// <summary>
    /// Writes the binary wire forms: zigzag variable-length integers, fixed little-endian integers,
    /// one-byte bools and length-prefixed UTF-8 strings. GetStream gives the same buffer as a Stream
    /// for protobuf-net.
    /// </summary>
    public class BufferWriter
    {
        [ThreadStatic]
        private static BufferWriter s_Current;

        private readonly MemoryStream m_Stream = new MemoryStream(256);

        /// <summary>
        /// The thread's shared writer, emptied on each fetch: copy the result out with ToArray before
        /// the next fetch.
        /// </summary>
        public static BufferWriter Current
        {
            get
            {
                s_Current ??= new BufferWriter();
                s_Current.m_Stream.SetLength(0);
                return s_Current;
            }
        }

        public int Length => (int) this.m_Stream.Length;

        public Stream GetStream()
        {
            return this.m_Stream;
        }

        public byte[] ToArray()
        {
            return this.m_Stream.ToArray();
        }

        public void WriteByte(byte value)
        {
            this.m_Stream.WriteByte(value);
        }

        public void WriteBytes(ReadOnlySpan<byte> bytes)
        {
            this.m_Stream.Write(bytes);
        }

        public void WriteBool(bool value)
        {
            this.m_Stream.WriteByte(value ? (byte) 1 : (byte) 0);
        }

        public void WriteInt8(int value)
        {
            this.m_Stream.WriteByte((byte) value);
        }

        public void WriteInt16(int value)
        {
            Span<byte> bytes = stackalloc byte[2];
            System.Buffers.Binary.BinaryPrimitives.WriteInt16LittleEndian(bytes, (short) value);
            this.m_Stream.Write(bytes);
        }

        public void WriteInt64(long value)
        {
            Span<byte> bytes = stackalloc byte[8];
            System.Buffers.Binary.BinaryPrimitives.WriteInt64LittleEndian(bytes, value);
            this.m_Stream.Write(bytes);
        }

        /// <summary>
        /// The raw value, fixed 8 bytes, so it comes back exactly.
        /// </summary>
        public void WriteFixed64(Fix64 value)
        {
            this.WriteInt64(value.internal_value);
        }

        public void WriteFloat(float value)
        {
            Span<byte> bytes = stackalloc byte[4];
            System.Buffers.Binary.BinaryPrimitives.WriteSingleLittleEndian(bytes, value);
            this.m_Stream.Write(bytes);
        }

        public void WriteDouble(double value)
        {
            this.WriteInt64(BitConverter.DoubleToInt64Bits(value));
        }

        public void WriteVarLenInt32(int value)
        {
            this.WriteVarLenUInt64((uint) ((value << 1) ^ (value >> 31)));
        }

        public void WriteVarLenInt64(long value)
        {
            this.WriteVarLenUInt64((ulong) ((value << 1) ^ (value >> 63)));
        }

        public void WriteVarLenUInt64(ulong value)
        {
            while (value >= 0x80)
            {
                this.m_Stream.WriteByte((byte) (value | 0x80));
                value >>= 7;
            }

            this.m_Stream.WriteByte((byte) value);
        }

        /// <summary>
        /// Byte length + 1, then UTF-8; 0 stands for null, so null and "" both come back as written.
        /// </summary>
        public void WriteString(string value)
        {
            if (value == null)
            {
                this.WriteVarLenUInt64(0);
                return;
            }

            int count = Encoding.UTF8.GetByteCount(value);
            this.WriteVarLenUInt64((ulong) count + 1);
            Span<byte> bytes = count <= 256 ? stackalloc byte[count] : new byte[count];
            Encoding.UTF8.GetBytes(value, bytes);
            this.m_Stream.Write(bytes);
        }
    }
}

/*
 * Encodes primitive values onto a stream in BitConverter's machine byte order, with no padding and
 * no type tags, so each value takes exactly its size. Strings and byte arrays get a 4-byte length
 * prefix, which WELSAVOStreamReader reads first.
 */
using System;
using System.IO;
using System.Text;

namespace MelmeNix
{
    public class WELSAVOStreamWriter
    {
        private readonly Stream _stream;

        public WELSAVOStreamWriter(Stream stream)
        {
            _stream = stream;
        }

        public void WriteString(string value)
        {
            // "AB" gives 4 bytes of UTF-16, written as the prefix 4 followed by those bytes. An
            // empty string writes only the prefix 0.
            var data = Encoding.Unicode.GetBytes(value);
            this.WriteInt(data.Length);
            _stream.Write(data, 0, data.Length);
        }

        public void WriteInt(int value)
        {
            var data = BitConverter.GetBytes(value);
            _stream.Write(data, 0, 4);
        }

        public void WriteShort(short value)
        {
            var data = BitConverter.GetBytes(value);
            _stream.Write(data, 0, 2);
        }

        public void WriteLong(long value)
        {
            var data = BitConverter.GetBytes(value);
            _stream.Write(data, 0, 8);
        }

        public void WriteFloat(float value)
        {
            var data = BitConverter.GetBytes(value);
            _stream.Write(data, 0, 4);
        }

        public void WriteDouble(double value)
        {
            var data = BitConverter.GetBytes(value);
            _stream.Write(data, 0, 8);
        }

        public void WriteBool(bool value)
        {
            var data = BitConverter.GetBytes(value);
            // BitConverter yields one byte for a bool: 1 for true and 0 for false.
            _stream.Write(data, 0, 1);
        }

        public void WriteByte(byte value)
        {
            _stream.WriteByte(value);
        }

        public void WriteBytes(byte[] value)
        {
            this.WriteInt(value.Length);
            _stream.Write(value, 0, value.Length);
        }

        /// <summary>
        /// Packs the longs into raw bytes in memory order. [1, 2] becomes 16 bytes, so the prefix
        /// is the byte count 16, not the element count.
        /// </summary>
        public void WriteLongs(long[] value)
        {
            var data = new byte[value.Length * 8];
            Buffer.BlockCopy(value, 0, data, 0, data.Length);

            this.WriteBytes(data);
        }
    }
}

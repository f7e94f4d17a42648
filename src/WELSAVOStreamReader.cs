/*
 * Decodes primitive values from a stream one field at a time. Each field's bytes are taken from
 * BufferManagerForWELSAVOStreamReader.Shared, and the block is Closed once the value is built.
 * Strings and byte blocks are prefixed by a 4-byte length read through ReadInt, and a length of 0
 * comes back as null. Callers must read fields in the same order and with the same types as they
 * were written.
 */
using System;
using System.IO;
using System.Text;

namespace MelmeNix
{
    /// <summary>
    /// Reads the layout WELSAVOStreamWriter writes, using BitConverter's machine byte order. Each
    /// field is read whole; a stream that ends first throws EndOfStreamException.
    /// </summary>
    internal class WELSAVOStreamReader
    {
        private readonly Stream _stream;

        public WELSAVOStreamReader(Stream stream)
        {
            _stream = stream;
        }

        public string ReadString()
        {
            // The prefix is a byte count, not a character count. "AB" is preceded by 4, then 4
            // bytes follow, since UTF-16 here uses two bytes per character.
            var length = this.ReadInt();
            if (length == 0)
            {
                // The writer gives an empty string a length of 0 as well, so an empty string reads
                // back as null.
                return null;
            }
            else
            {
                var blockBuffer = BufferManagerForWELSAVOStreamReader.Shared.Get(length, BufferValueType.String);
                _stream.ReadExactly(blockBuffer.Buffer, 0, length);

                var value = Encoding.Unicode.GetString(blockBuffer.Buffer, 0, blockBuffer.Size);
                // The decoded string no longer needs the block, so Close is called on it before
                // returning.
                blockBuffer.Close();
                return value;
            }

        }

        public int ReadInt()
        {
            var length = 4;
            var blockBuffer = BufferManagerForWELSAVOStreamReader.Shared.Get(length, BufferValueType.Int);
            _stream.ReadExactly(blockBuffer.Buffer, 0, length);

            var value = BitConverter.ToInt32(blockBuffer.Buffer, 0);
            blockBuffer.Close();
            return value;
        }

        public short ReadShort()
        {
            var length = 2;
            var blockBuffer = BufferManagerForWELSAVOStreamReader.Shared.Get(length, BufferValueType.Short);
            _stream.ReadExactly(blockBuffer.Buffer, 0, length);

            var value = BitConverter.ToInt16(blockBuffer.Buffer, 0);
            blockBuffer.Close();
            return value;
        }

        public long ReadLong()
        {
            var length = 8;
            var blockBuffer = BufferManagerForWELSAVOStreamReader.Shared.Get(length, BufferValueType.Long);
            _stream.ReadExactly(blockBuffer.Buffer, 0, length);

            var value = BitConverter.ToInt64(blockBuffer.Buffer, 0);
            blockBuffer.Close();
            return value;
        }

        public float ReadFloat()
        {
            var length = 4;
            var blockBuffer = BufferManagerForWELSAVOStreamReader.Shared.Get(length, BufferValueType.Float);
            _stream.ReadExactly(blockBuffer.Buffer, 0, length);

            var value = BitConverter.ToSingle(blockBuffer.Buffer, 0);
            blockBuffer.Close();
            return value;
        }

        public double ReadDouble()
        {
            var length = 8;
            var blockBuffer = BufferManagerForWELSAVOStreamReader.Shared.Get(length, BufferValueType.Double);
            _stream.ReadExactly(blockBuffer.Buffer, 0, length);

            var value = BitConverter.ToDouble(blockBuffer.Buffer, 0);
            blockBuffer.Close();
            return value;
        }

        public bool ReadBool()
        {
            var length = 1;
            var blockBuffer = BufferManagerForWELSAVOStreamReader.Shared.Get(length, BufferValueType.Bool);
            _stream.ReadExactly(blockBuffer.Buffer, 0, length);

            // Any nonzero byte reads as true.
            var value = BitConverter.ToBoolean(blockBuffer.Buffer, 0);
            blockBuffer.Close();
            return value;
        }

        public byte ReadByte()
        {
            // Bypasses the buffer pool. At end of stream, Stream.ReadByte returns -1, which this
            // cast turns into 255 instead of throwing.
            return (byte)_stream.ReadByte();
        }

        /// <summary>
        /// Unlike the other readers, this leaves the block open and returns it, so calling Close
        /// falls to the caller. A zero length returns null.
        /// </summary>
        public BlockBuffer ReadBytes()
        {
            var length = this.ReadInt();
            if (length == 0)
            {
                return null;
            }

            var blockBuffer = BufferManagerForWELSAVOStreamReader.Shared.Get(length, BufferValueType.Bytes);
            _stream.ReadExactly(blockBuffer.Buffer, 0, length);

            return blockBuffer;
        }
    }
}

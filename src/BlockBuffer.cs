/*
 * Holds a byte array with a value-type tag and its length, and hands itself to a shared manager
 * when closed. The Buffer setter copies new bytes into the held array, resizing it when needed,
 * instead of swapping the reference.
 */
using System;

namespace MelmeNix
{
    class BlockBuffer
    {
        public BufferValueType ValueType { get; private set; }
        public int Size { get; private set; }
        public bool InPool { get; set; } = false;
        public byte[] Buffer
        {
            get => _buffer;
            set
            {
                // The first assignment to an empty holder takes the given array by reference;
                // later assignments reuse the held array.
                if (_buffer == null)
                {
                    _buffer = value;
                }
                else if (value != null)
                {
                    // New contents are copied in, resizing first if the length changed; a null
                    // array is ignored and keeps the old bytes.
                    Array.Resize(ref _buffer, value.Length);
                    Size = value.Length;
                    System.Buffer.BlockCopy(value, 0, _buffer, 0, value.Length);
                }
            }
        }
        private byte[] _buffer;
        public BlockBuffer(byte[] buffer, BufferValueType bufferValueType)
        {
            ValueType = bufferValueType;
            _buffer = buffer;
            Size = buffer.Length;
        }

        public void Close()
        {
            // Instances already marked InPool are not passed to Put again.
            if (!InPool)
            {
                BufferManagerForWELSAVOStreamReader.Shared.Put(this);
            }
        }
    }
}

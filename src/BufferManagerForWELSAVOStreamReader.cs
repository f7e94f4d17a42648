/*
 * Keeps one process-wide pool of BlockBuffer objects so byte arrays can be reused rather than
 * allocated again. Get returns a pooled buffer whose size and value type both match, or allocates
 * a new one; Put returns a buffer to the pool. All list access is locked on the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace MelmeNix
{
    internal class BufferManagerForWELSAVOStreamReader
    {
        private static BufferManagerForWELSAVOStreamReader _shared;

        public static BufferManagerForWELSAVOStreamReader Shared
        {
            get
            {
                return _shared ?? (_shared = new BufferManagerForWELSAVOStreamReader());
            }
        }
        private readonly List<BlockBuffer> _bufferList = new List<BlockBuffer>();

        public BlockBuffer Get(int bufferSize, BufferValueType valueType)
        {
            lock (this)
            {
                // Only an exact match counts: a pooled 4096-byte buffer is not reused for a
                // 4000-byte request, which gets a new array.
                var mBuffer = _bufferList.FirstOrDefault(l => l.Size == bufferSize && valueType == l.ValueType);
                if (mBuffer != null)
                {
                    _bufferList.Remove(mBuffer);
                    mBuffer.InPool = false;
                    return mBuffer;
                }

                mBuffer = new BlockBuffer(new byte[bufferSize], valueType);
                return mBuffer;
            }
        }

        public void Put(BlockBuffer blockBuffer)
        {
            lock (this)
            {
                _bufferList.Add(blockBuffer);
                blockBuffer.InPool = true;
            }

        }

        public void Clear()
        {
            lock (this)
            {
                // Buffers of any other value type stay pooled.
                _bufferList.RemoveAll(b => b.ValueType == BufferValueType.Image || b.ValueType == BufferValueType.Bytes);
            }
        }
    }
}

/*
 * Owns an unmanaged buffer for one frame, either four bytes per pixel or I420. For example, a
 * 640x480 frame takes 1,228,800 bytes as RGB and 460,800 bytes as I420. Clone copies into a fresh
 * buffer, and only Dispose frees the memory.
 */
using System;
using System.Runtime.InteropServices;

namespace MelmeNix.LiveVideo
{
    public class WELSAVOImageFrameData : ICloneable, IDisposable
    {
        public int Width { get; private set; }
        public int Height { get; private set; }
        public nint Data { get; set; }

        public int Size => IsI420Mode ? Width * Height * 3 / 2 : Width * Height * 4; // 计算大小

        public bool IsI420Mode { get; private set; }  // I420是一种用于图像压缩的视频编码格式，它是一种YUV格式，其中Y表示亮度，U和V表示位于两个2x2网格上的颜色分量。

        /// <summary>
        /// 默认是RGB格式
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public WELSAVOImageFrameData(int width, int height, bool isI420Mode = false) // I420是一种用于图像压缩的视频编码格式，它是一种YUV格式，其中Y表示亮度，U和V表示位于两个2x2网格上的颜色分量。
        {
            Width = width;
            Height = height;
            IsI420Mode = isI420Mode;
            Data = Marshal.AllocHGlobal(Size);
        }

        public void Resize(int width, int height)
        {
            // The buffer is reallocated only when the size really changes, and the old contents
            // are discarded. The I420 flag keeps its value.
            if (Width != width || Height != height)
            {
                Width = width;
                Height = height;
                Marshal.FreeHGlobal(Data);
                Data = Marshal.AllocHGlobal(Size);
            }
        }

        public object Clone()
        {
            var imageFrameData = new WELSAVOImageFrameData(Width, Height, IsI420Mode);
            unsafe
            {
                // Copies exactly Size bytes, so Data must point at a buffer at least that large.
                Buffer.MemoryCopy(Data.ToPointer(), imageFrameData.Data.ToPointer(), Size, Size);
            }
            return imageFrameData;
        }

        public void Dispose()
        {
            // The zero check makes repeated calls harmless. Width and Height drop to 0, so Size
            // reads 0 afterwards.
            if (Data != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(Data);
                Data = IntPtr.Zero;
                Width = 0;
                Height = 0;
            }
        }
    }
}

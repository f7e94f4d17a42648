/*
 * Immutable event payload describing one captured frame: a window handle, its width and height,
 * and a native pointer to the frame data, all set once in the constructor.
 */
using System;

namespace MelmeNix
{
    public class WELSAVOCaptureDataEventArgs : EventArgs
    {
        public IntPtr WindowHandle { get; }
        public Int32 Width { get; }
        public Int32 Height { get; }
        public IntPtr Data { get; }

        public WELSAVOCaptureDataEventArgs(IntPtr windowHandle, Int32 width, Int32 height, IntPtr data)
        {
            WindowHandle = windowHandle;
            Width = width;
            Height = height;
            Data = data;
        }
    }
}

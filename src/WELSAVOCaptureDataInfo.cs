/*
 * Serializable holder of a frame's width, height and raw bytes.
 */
using System;

namespace MelmeNix
{
    [Serializable]
    public class WELSAVOCaptureDataInfo
    {      
        public Int32 Width { get; set; }

        public Int32 Height { get; set; }

        public byte[] Data { get; set; }
    }
}

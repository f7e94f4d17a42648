/*
 * Carries one encoded image with its index and pixel size. ImageData keeps the caller's array
 * reference, and Visuals starts as an empty list that callers may replace.
 */
using MelmeNix.Vid.Visuals;
using System;
using System.Collections.Generic;

namespace MelmeNix.Vid
{
    public class WELSAVOAlsarenImage
    {
        public int Index { get; }
        public int Width { get; }
        public int Height { get; }
        public byte[] ImageData { get; }

        public IList<WELSAVOAlsarenVisual> Visuals { get; set; }

        public WELSAVOAlsarenImage(int index, int width, int height, byte[] image)
        {
            Index = index;
            Width = width;
            Height = height;
            ImageData = image;
            Visuals = new List<WELSAVOAlsarenVisual>();
        }
    }
}

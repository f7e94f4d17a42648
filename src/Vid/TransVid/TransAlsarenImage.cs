/*
 * Describes one transfer-form image by index, size and length, plus its visuals. The four numbers
 * are fixed at construction and stored unchecked, while the three visual lists start empty and are
 * not kept in step with each other.
 */
using System.Collections.Generic;

namespace MelmeNix.Vid.TransVid {
    public class TransAlsarenImage {
        public int Index { get; }
        public int Width { get; }
        public int Height { get; }
        public int Length { get; }
        public IList<TransAlsarenVisual> Visuals { get; set; }
        public IList<TransAlsaren2DVisual> V2DVisuals { get; set; }
        public IList<TransAlsaren3DVisual> V3DVisuals { get; set; }

        public TransAlsarenImage(int index, int width, int height, int length) {
            Index = index;
            Width = width;
            Height = height;
            Length = length;
            this.Visuals = new List<TransAlsarenVisual>();
            this.V2DVisuals = new List<TransAlsaren2DVisual>();
            this.V3DVisuals = new List<TransAlsaren3DVisual>();
        }
    }
}

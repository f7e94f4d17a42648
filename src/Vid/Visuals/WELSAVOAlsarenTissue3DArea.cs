/*
 * Immutable 3D tissue area made of a bounds rectangle, a CmPerPixel scale, a global offset point
 * and an area indicator. Nothing checks the scale, so zero or negative values are kept.
 */
namespace MelmeNix.Vid.Visuals {
    public class WELSAVOAlsarenTissue3DArea {
        public WELSAVOAlsarenRect Bounds { get; }
        public double CmPerPixel { get; }
        public WELSAVOAlsarenPoint GlobalOffset { get; }
        public WELSAVOAlsarenAreaIndicator Indicator { get; }

        public WELSAVOAlsarenTissue3DArea(WELSAVOAlsarenRect bounds, double cmPerPixel, WELSAVOAlsarenPoint globalOffset, WELSAVOAlsarenAreaIndicator indicator) {
            this.Indicator = indicator;
            this.GlobalOffset = globalOffset;
            this.CmPerPixel = cmPerPixel;
            this.Bounds = bounds;
        }
    }
}

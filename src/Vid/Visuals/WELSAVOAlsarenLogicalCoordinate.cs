/*
 * Immutable description of an area's logical frame: a region rectangle, a unit for each axis, and
 * horizontal and vertical flip flags. The constructor stores every value as given, with no checks.
 */
namespace MelmeNix.Vid.Visuals {
    public class WELSAVOAlsarenLogicalCoordinate {
        public bool IsFlipHorizontal { get; }
        public bool IsFlipVertical { get; }
        public WELSAVOAlsarenRect Region { get; }
        public WELSAVOAlsarenUnit XUnit { get; }
        public WELSAVOAlsarenUnit YUnit { get; }
        public WELSAVOAlsarenLogicalCoordinate(bool isFlipHorizontal, bool isFlipVertical, WELSAVOAlsarenRect region, WELSAVOAlsarenUnit xUnit, WELSAVOAlsarenUnit yUnit) {
            this.YUnit = yUnit;
            this.XUnit = xUnit;
            this.Region = region;
            this.IsFlipVertical = isFlipVertical;
            this.IsFlipHorizontal = isFlipHorizontal;
        }
    }
}

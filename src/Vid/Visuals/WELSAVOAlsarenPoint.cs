/*
 * Immutable pair of double X and Y values, stored as given.
 */
namespace MelmeNix.Vid.Visuals {
    public class WELSAVOAlsarenPoint {
        public double X { get; }
        public double Y { get; }
        public WELSAVOAlsarenPoint(double x, double y) {
            this.X = x;
            this.Y = y;
        }
    }
}

namespace MelmeNix.Vid.Visuals {
    /// <summary>
    /// Immutable rectangle in double precision: top-left corner and size.
    /// </summary>
    public class WELSAVOAlsarenRect {
        public double X { get; }
        public double Y { get; }
        public double Width { get; }
        public double Height { get; }
        public WELSAVOAlsarenRect(double x, double y, double width, double height) {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }
    }
}

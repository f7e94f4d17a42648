namespace MelmeNix.Consultation
{
    /// <summary>
    /// Whether the soft keyboard is shown, and the bounds of the control it is opened for.
    /// </summary>
    public class WELSAVOControlPositionInfo
    {
        public bool IsShow { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }
}

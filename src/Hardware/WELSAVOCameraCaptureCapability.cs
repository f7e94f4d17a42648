/*
 * Immutable value holding one width, height and frame rate combination for a video capture device.
 * The constructor fixes the three values, and after that they can only be read.
 */
namespace MelmeNix.Hardware
{
    /// <summary>
    /// Represents a video capture device resolution.
    /// </summary>
    public class WELSAVOCameraCaptureCapability
    {
        #region Constructors

        public WELSAVOCameraCaptureCapability(int width, int height, int framerate)
        {
            this.Width = width;
            this.Height = height;
            this.Framerate = framerate;
        }

        #endregion Constructors

        #region Public Properties

        public int Width { get; }
        public int Height { get; }
        public int Framerate { get; }

        #endregion Public Properties
    }
}

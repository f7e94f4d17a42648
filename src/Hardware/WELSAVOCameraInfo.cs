namespace MelmeNix.Hardware
{
    using System.Collections.Generic;

    /// <summary>
    /// Represents a video capture device.
    /// </summary>
    public class WELSAVOCameraInfo
    {
        #region Constructors

        public WELSAVOCameraInfo(string id, string name, List<string> hardwareId, IReadOnlyList<WELSAVOCameraCaptureCapability> capabilities)
        {
            this.Id = id;
            this.Name = name;
            this.HardwareId = hardwareId;
            this.Capabilities = capabilities;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets the device id.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Gets the device name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the hardware id.
        /// </summary>
        public List<string> HardwareId { get; }

        /// <summary>
        /// Resolution and frame-rate combinations the device can capture.
        /// </summary>
        public IReadOnlyList<WELSAVOCameraCaptureCapability> Capabilities { get; }

        #endregion Public Properties
    }
}

/*
 * Plain settings data with public getters and setters, which WELSAVOSettings extends and stores as
 * JSON. It carries the feature toggles that the proxy reads on logon and in UpdateFeatures, server
 * and device login details, and nested live and consultation device choices.
 */
using System.Collections.Generic;
using MelmeNix.Connect;
using MelmeNix.Hardware;

namespace MelmeNix
{
    public class WELSAVOSettingInfo
    {
        public bool WELSAVOEnabled { get; set; }

        public bool IsConnected { get; set; }

        /// <summary>
        /// Null on a fresh instance; only the nested configurations get default objects.
        /// </summary>
        public List<WELSAVOServerInfo> Servers { get; set; }

        public WELSAVOServerInfo CurrentServer { get; set; }

        public string DeviceAccount { get; set; }

        public string DevicePassword { get; set; }

        public bool LorvizoEnabled { get; set; }

        public bool LiveVideoEnabled { get; set; }

        public bool AfterSalesEnabled { get; set; }

        public bool TeachingEnabled { get; set; }

        public bool CameraEnabled { get; set; }

        public bool CameraPreviewEnabled { get; set; }

        public LiveConfiguration LiveConfiguration { get; set; }

        public bool vStationEnabled { get; set; }

        public WELSAVOServerInfo vStationServer { get; set; }

        public ConsultationConfiguration ConsultationConfiguration { get; set; }

        public bool ConsultationEnabled { get; set; }

        /// <summary>
        /// Lorvizo and consultation default to on and the other features to off. The nested
        /// configurations are never null on a fresh instance.
        /// </summary>
        public WELSAVOSettingInfo()
        {
            this.LiveConfiguration = new LiveConfiguration();
            this.ConsultationConfiguration = new ConsultationConfiguration();
            this.LorvizoEnabled = true;
            this.ConsultationEnabled = true;
        }
    }

    /// <summary>
    /// Starts muted. The camera and mic choices are null until set.
    /// </summary>
    public class LiveConfiguration
    {
        public WELSAVOCameraInfo LiveCameraInfo { get; set; }

        public WELSAVOMicInfo LiveMicInfo { get; set; }

        public bool IsMute { get; set; }

        public LiveConfiguration()
        {
            this.IsMute = true;
        }
    }

    /// <summary>
    /// All three devices are null until chosen; the proxy passes them to the hardware detector in
    /// UpdateHardwareInfo.
    /// </summary>
    public class ConsultationConfiguration
    {
        public WELSAVOMicInfo ConsultationMicInfo { get; set; }

        public WELSAVOCameraInfo ConsultationCameraInfo { get; set; }

        public WELSAVOSpeakerInfo ConsultationSpeakerInfo { get; set; }
    }
}

using System.Collections.Generic;

namespace MelmeNix.LiveVideo
{
    /// <summary>
    /// Settings bundle for the Sonopost device: preview switch, active channel, available video
    /// devices, detection config and microphone.
    /// </summary>
    public class CameraSettingForSonopost
    {
        public bool CameraPreviewEnabled { get; set; }
        public WELSAVOLiveChannelCategory CurrentLiveChannelCategory { get; set; }
        public IEnumerable<WELSAVOVideoDeviceInfo> VideoDeviceInfoList { get; set; }
        public WELSAVORainbowImageDetectConfig RainbowImageDetectConfig { get; set; }
        public WELSAVOMicDeviceInfo MicDeviceInfo { get; set; }

        public CameraSettingForSonopost(bool cameraPreviewEnabled,
            WELSAVOLiveChannelCategory currentLiveChannelCategory,
            IEnumerable<WELSAVOVideoDeviceInfo> videoDeviceInfoList,
            WELSAVORainbowImageDetectConfig rainbowImageDetectConfig,
            WELSAVOMicDeviceInfo micInfo)
        {
            CameraPreviewEnabled = cameraPreviewEnabled;
            CurrentLiveChannelCategory = currentLiveChannelCategory;
            // The sequence is stored as given and may be lazily evaluated.
            VideoDeviceInfoList = videoDeviceInfoList;
            RainbowImageDetectConfig = rainbowImageDetectConfig;
            MicDeviceInfo = micInfo;
        }
    }
}

/*
 * Bundles a preview flag, the current live channel category, a collection of camera infos, a
 * rainbow image detection configuration and one microphone info into one mutable settings object.
 */
using MelmeNix.Hardware;
using System.Collections.Generic;

namespace MelmeNix.LiveVideo
{
    public class CameraSettingForSonopost
    {
        public bool CameraPreviewEnabled { get; set; }
        public WELSAVOLiveChannelCategory CurrentLiveChannelCategory { get; set; }
        public IEnumerable<WELSAVOCameraInfo> VideoDeviceInfoList { get; set; }
        public WELSAVORainbowImageDetectConfig RainbowImageDetectConfig { get; set; }
        public WELSAVOMicInfo MicDeviceInfo { get; set; }

        /// <summary>
        /// The device collection is stored by reference and not copied. Later changes to the
        /// caller's collection show through VideoDeviceInfoList, and a lazy query is re-run on each
        /// enumeration. The micInfo argument ends up in MicDeviceInfo.
        /// </summary>
        public CameraSettingForSonopost(bool cameraPreviewEnabled,
            WELSAVOLiveChannelCategory currentLiveChannelCategory,
            IEnumerable<WELSAVOCameraInfo> videoDeviceInfoList,
            WELSAVORainbowImageDetectConfig rainbowImageDetectConfig,
            WELSAVOMicInfo micInfo)
        {
            CameraPreviewEnabled = cameraPreviewEnabled;
            CurrentLiveChannelCategory = currentLiveChannelCategory;
            VideoDeviceInfoList = videoDeviceInfoList;
            RainbowImageDetectConfig = rainbowImageDetectConfig;
            MicDeviceInfo = micInfo;
        }
    }
}

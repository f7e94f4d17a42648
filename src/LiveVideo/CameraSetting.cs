/*
 * Carries the camera and microphone choices plus the live, camera-live, preview and mute flags in
 * one mutable object, which the live-video classes pass unchanged to the remote service's
 * ChangeCameraSetting.
 */
using MelmeNix.Hardware;

namespace MelmeNix.LiveVideo
{
    public class CameraSetting
    {
        public bool LiveVideoEnabled { get; set; }
        public bool CameraLiveEnabled { get; set; }
        public WELSAVOCameraInfo CameraSource { get; set; }
        public WELSAVOMicInfo MicSource { get; set; }
        public bool CameraPreviewEnabled { get; set; }
        public bool IsMute { get; set; }
        /// <summary>
        /// Each argument goes to the property of the same name, with no checks, so null sources are
        /// stored as given.
        /// </summary>
        public CameraSetting(bool liveVideoEnabled, bool cameraLiveEnabled,
            WELSAVOCameraInfo cameraSource, WELSAVOMicInfo micSource, bool cameraPreviewEnabled, bool isMute)
        {
            LiveVideoEnabled = liveVideoEnabled;
            CameraLiveEnabled = cameraLiveEnabled;
            CameraSource = cameraSource;
            MicSource = micSource;
            CameraPreviewEnabled = cameraPreviewEnabled;
            IsMute = isMute;
        }
    }
}

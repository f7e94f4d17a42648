/*
 * Client-facing live video interface: preview camera frames and live notifications arrive through
 * events, and captured ultrasound frames are fed in through CapturedUSImageData.
 */
using System;
namespace MelmeNix.LiveVideo
{

    public interface IFISLiveVideo : IDisposable
    {
        event EventHandler<WELSAVOVideoFrameData> PreviewCameraCaptured;
        event EventHandler<WELSAVOLiveNotificationArgs> LiveNotification;

        /// <summary>
        /// Start Speed Test
        /// </summary>
        /// <returns></returns>
        bool StartSpeedTest();

        void ChangeCameraSetting(CameraSetting cameraSetting);

        void CapturedUSImageData(WELSAVOVideoFrameData welsavoVideoFrameData);
    }
}

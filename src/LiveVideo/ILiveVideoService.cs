/*
 * Declares the live video service: camera settings, a speed test, ultrasound frame size reporting,
 * brand and model lookup for a recommended resolution, and image capture and video recording whose
 * results arrive as strings through CaptureImageGenerated and RecordVideoGenerated.
 */
using System;
using System.Collections.Generic;
namespace MelmeNix.LiveVideo
{
    public interface ILiveVideoService : IService
    {
        event EventHandler<WELSAVOImageFrameData> PreviewCameraCaptured;
        void ChangeCameraSetting(CameraSetting cameraSetting);
        void ChangeCameraSettingForSonopost(CameraSettingForSonopost cameraSetting);
        /// <summary>
        /// Start Speed Test
        /// </summary>
        /// <returns></returns>
        bool StartSpeedTest();

        /// <summary>
        /// Only length, width and height are passed, not the frame bytes, unlike
        /// IFISLiveVideo.CapturedUSImageData.
        /// </summary>
        void CapturedUSImageData(int length, int width, int height);

        List<string> GetBrandList();
        List<string> GetModelList(string brand);
        WELSAVODeviceRecommandResolution GetRecommandResolution(string brand, string model);
        event EventHandler<string> CaptureImageGenerated;
        event EventHandler<string> RecordVideoGenerated;
        void CaptureCurrentImage();
        void StartRecordVideo();
        void StopRecordVideo(bool isTimeOut);
        void ChangeRealTimeCaptureSetting(bool isStart);
        void ReUploadRestVid();
    }
}

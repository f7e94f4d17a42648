/*
 * Declares device discovery and testing: callers list cameras, microphones and speakers, then pass
 * the returned info objects to the test, volume, mute and preview calls. Volume readings come back
 * as uint through MicVolumeUpdated and SpeakerVolumeUpdated, and preview frames arrive through
 * CameraPreviewImageReceived.
 */
using System;
using System.Collections.Generic;

using MelmeNix.LiveVideo;

namespace MelmeNix.Hardware
{
    public interface IFISHardwareDetector
    {
        event EventHandler<uint> MicVolumeUpdated;
        event EventHandler<uint> SpeakerVolumeUpdated;
        /// <summary>
        /// NOTE: It will also fire UI thread.
        /// </summary>
        event EventHandler<WELSAVOVideoFrameData> CameraPreviewImageReceived;

        IEnumerable<WELSAVOCameraInfo> GetCameraList();
        IEnumerable<WELSAVOMicInfo> GetMicList();
        IEnumerable<WELSAVOSpeakerInfo> GetSpeakerList();

        /// <summary>
        /// The microphone test takes a speaker as well as a microphone.
        /// </summary>
        void StartMicTest(WELSAVOMicInfo micInfo, WELSAVOSpeakerInfo speakerInfo);
        void StopMicTest();
        void SetMicVolume(WELSAVOMicInfo micInfo, uint volume);

        void StartSpeakerTest(WELSAVOSpeakerInfo speakerInfo, string audioFilePath);
        void StopSpeakerTest();
        void SetSpeakerVolume(WELSAVOSpeakerInfo speakerInfo, uint volume);
        void SetSpeakerMute(WELSAVOSpeakerInfo speakerInfo, bool isMute);
        void SetMicMute(WELSAVOMicInfo micInfo, bool isMute);

        void StartCameraPreview(WELSAVOCameraInfo cameraInfo);
        void StopCamerPreview();
    }
}

/*
 * Service-side hardware contract that names devices by string id, while IFISHardwareDetector
 * passes info objects. Callers list cameras, microphones and speakers, run and stop mic, speaker
 * and camera tests, and set volume and mute per device id. The SetCurrent...ForConsultation calls
 * take info objects and record a current camera, mic and speaker for consultation. Members tagged
 * ForFlutter take no device id and, except for GetCurrentHardwareInfo, return a result object.
 */
using System;
using System.Collections.Generic;

using MelmeNix.LiveVideo;

namespace MelmeNix.Hardware
{
    public interface IHardwareService : IService
    {
        event EventHandler<uint> MicVolumeUpdated;
        event EventHandler<uint> SpeakerVolumeUpdated;
        /// <summary>
        /// NOTE: It will also fire UI thread.
        /// </summary>
        event EventHandler<WELSAVOVideoFrameData> CameraPreviewImageReceived;

        /// <summary>
        /// Get all camera list 
        /// </summary>
        /// <returns>All camera </returns>
        IEnumerable<WELSAVOCameraInfo> GetCameraList();
        /// <summary>
        /// get all microphone list
        /// </summary>
        /// <returns></returns>
        IEnumerable<WELSAVOMicInfo> GetMicList();
        /// <summary>
        /// get all Speaker list
        /// </summary>
        /// <returns></returns>
        IEnumerable<WELSAVOSpeakerInfo> GetSpeakerList();

        /// <summary>
        /// The mic test needs both a mic id and a speaker id, just as the detector's version needs
        /// both info objects.
        /// </summary>
        void StartMicTest(string micId, string speakerId);
        void StopMicTest();
        void SetMicVolume(string micId, uint volume);

        /// <summary>
        /// 播放音频设备，目前只适用Windows
        /// </summary>
        /// <param name="speakerId">听筒设备Id</param>
        /// <param name="audioFilePath">播放音频的地址</param>
        void StartSpeakerTest(string speakerId, string audioFilePath);
        void StopSpeakerTest();
        void SetSpeakerVolume(string speakerId, uint volume);
        void SetSpeakerMute(string speakerId, bool isMute);
        void SetMicMute(string micId, bool isMute);

        void StartCameraPreview(string cameraId);
        void StopCamerPreview();
        /// <summary>
        /// These setters take info objects rather than ids, unlike the test and volume calls above.
        /// </summary>
        void SetCurrentCameraDeviceForConsultation(WELSAVOCameraInfo cameraInfo);
        void SetCurrentMicDeviceForConsultation(WELSAVOMicInfo micInfo);
        void SetCurrentSpeakerDeviceForConsultation(WELSAVOSpeakerInfo speakerInfo);

        // ForFlutter
        [WELSAVOAttribute("ForFlutter")]
        WELSAVOHardwareInfo GetCurrentHardwareInfo();
        /// <summary>
        /// Volume is a uint as in SetMicVolume, but no device id is given.
        /// </summary>
        [WELSAVOAttribute("ForFlutter")]
        MelmeNix.Consultation.WELSAVOResultInfoDTO SetCurrentMicVolume(uint volume);
        [WELSAVOAttribute("ForFlutter")]
        MelmeNix.Consultation.WELSAVOResultInfoDTO SetCurrentSpeakerVolume(uint volume);
        [WELSAVOAttribute("ForFlutter")]
        MelmeNix.Consultation.WELSAVOResultInfoDTO SetCurrentSpeakerMute(bool isMute);
        [WELSAVOAttribute("ForFlutter")]
        MelmeNix.Consultation.WELSAVOResultInfoDTO SetCurrentMicMute(bool isMute);
    }
}

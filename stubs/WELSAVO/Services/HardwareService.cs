using MelmeNix;
using MelmeNix.AfterSales;
using MelmeNix.Connect;
using MelmeNix.Consultation;
using MelmeNix.Hardware;
using MelmeNix.LiveVideo;
using MelmeNix.Log;
using MelmeNix.Lorvizo;
using MelmeNix.Teaching;
using MelmeNix.Test;
using MelmeNix.Translator;
using MelmeNix.Upgrade;
using MelmeNix.Vid;
using MelmeNix.Vid.TransVid;
using MelmeNix.vStation;

namespace WELSAVOStandIn.Services
{
    /// <summary>The helper's HardwareService (not yet served: every call fails).</summary>
    public class HardwareService : IHardwareService
    {
        public event EventHandler<uint> MicVolumeUpdated { add { } remove { } }

        public event EventHandler<uint> SpeakerVolumeUpdated { add { } remove { } }

        public event EventHandler<WELSAVOVideoFrameData> CameraPreviewImageReceived { add { } remove { } }

        public IEnumerable<WELSAVOCameraInfo> GetCameraList() => throw new NotSupportedException();

        public IEnumerable<WELSAVOMicInfo> GetMicList() => throw new NotSupportedException();

        public IEnumerable<WELSAVOSpeakerInfo> GetSpeakerList() => throw new NotSupportedException();

        public void StartMicTest(string micId, string speakerId) => throw new NotSupportedException();

        public void StopMicTest() => throw new NotSupportedException();

        public void SetMicVolume(string micId, uint volume) => throw new NotSupportedException();

        public void StartSpeakerTest(string speakerId, string audioFilePath) => throw new NotSupportedException();

        public void StopSpeakerTest() => throw new NotSupportedException();

        public void SetSpeakerVolume(string speakerId, uint volume) => throw new NotSupportedException();

        public void SetSpeakerMute(string speakerId, bool isMute) => throw new NotSupportedException();

        public void SetMicMute(string micId, bool isMute) => throw new NotSupportedException();

        public void StartCameraPreview(string cameraId) => throw new NotSupportedException();

        public void StopCamerPreview() => throw new NotSupportedException();

        public void SetCurrentCameraDeviceForConsultation(WELSAVOCameraInfo cameraInfo) => throw new NotSupportedException();

        public void SetCurrentMicDeviceForConsultation(WELSAVOMicInfo micInfo) => throw new NotSupportedException();

        public void SetCurrentSpeakerDeviceForConsultation(WELSAVOSpeakerInfo speakerInfo) => throw new NotSupportedException();

        public WELSAVOHardwareInfo GetCurrentHardwareInfo() => throw new NotSupportedException();

        public MelmeNix.Consultation.WELSAVOResultInfoDTO SetCurrentMicVolume(uint volume) => throw new NotSupportedException();

        public MelmeNix.Consultation.WELSAVOResultInfoDTO SetCurrentSpeakerVolume(uint volume) => throw new NotSupportedException();

        public MelmeNix.Consultation.WELSAVOResultInfoDTO SetCurrentSpeakerMute(bool isMute) => throw new NotSupportedException();

        public MelmeNix.Consultation.WELSAVOResultInfoDTO SetCurrentMicMute(bool isMute) => throw new NotSupportedException();
    }
}

// Stand-in for the helper process WELSAVO.exe, written for this project: its HardwareService.
using MelmeNix;
using MelmeNix.Hardware;
using MelmeNix.LiveVideo;
using MelmeNix.Notification;

namespace WELSAVOStandIn.Services
{
    /// <summary>
    /// The devices of the data file. Volume and mute change the table and are reported as the level
    /// heard (0 while muted): 900 for a mic, 901 for a speaker; a mic or speaker test reports it too.
    /// </summary>
    public class HardwareService : IHardwareService
    {
        private readonly object _locker = new();
        private readonly CameraPreview _preview = new(WELSAVONotificationType.WELSAVOHardwareCameraImageSizeChange,
            () => FrameChannel.OpenSender(WELSAVOConsts.PipeForHardwareCameraPreview, WELSAVOConsts.ImageTransferFolderForHardwareCameraPreview, WELSAVOConsts.ImageTransferFolderForHardware));

        private static StandInHardware Devices => Host.Data.Hardware;

        public event EventHandler<uint> MicVolumeUpdated { add { } remove { } }

        public event EventHandler<uint> SpeakerVolumeUpdated { add { } remove { } }

        public event EventHandler<WELSAVOVideoFrameData> CameraPreviewImageReceived { add { } remove { } }

        public IEnumerable<WELSAVOCameraInfo> GetCameraList() => Devices.Cameras;

        public IEnumerable<WELSAVOMicInfo> GetMicList()
        {
            lock (_locker) return Devices.Mics.Select(m => new WELSAVOMicInfo(m.Id, m.Name, m.HardwareId, m.Volume, m.IsMute)).ToList();
        }

        public IEnumerable<WELSAVOSpeakerInfo> GetSpeakerList()
        {
            lock (_locker) return Devices.Speakers.Select(s => new WELSAVOSpeakerInfo(s.Id, s.Name, s.HardwareId, s.Volume, s.IsMute)).ToList();
        }

        public void StartMicTest(string micId, string speakerId)
        {
            lock (_locker)
            {
                var speaker = Speaker(speakerId);
                var mic = Mic(micId);
                Host.Log($"Mic test: {mic.Name} on {speaker.Name}");
                Report(mic);
            }
        }

        public void StopMicTest() => Host.Log("Mic test stopped");

        public void SetMicVolume(string micId, uint volume)
        {
            lock (_locker)
            {
                var mic = Mic(micId);
                mic.Volume = volume;
                Report(mic);
            }
        }

        public void StartSpeakerTest(string speakerId, string audioFilePath)
        {
            lock (_locker)
            {
                var speaker = Speaker(speakerId);
                if (!File.Exists(audioFilePath))
                {
                    throw new FileNotFoundException($"No audio file {audioFilePath}");
                }
                Host.Log($"Speaker test: {audioFilePath} on {speaker.Name}");
                Report(speaker);
            }
        }

        public void StopSpeakerTest() => Host.Log("Speaker test stopped");

        public void SetSpeakerVolume(string speakerId, uint volume)
        {
            lock (_locker)
            {
                var speaker = Speaker(speakerId);
                speaker.Volume = volume;
                Report(speaker);
            }
        }

        public void SetSpeakerMute(string speakerId, bool isMute)
        {
            lock (_locker)
            {
                var speaker = Speaker(speakerId);
                speaker.IsMute = isMute;
                Report(speaker);
            }
        }

        public void SetMicMute(string micId, bool isMute)
        {
            lock (_locker)
            {
                var mic = Mic(micId);
                mic.IsMute = isMute;
                Report(mic);
            }
        }

        public void StartCameraPreview(string cameraId) => _preview.Start(cameraId);

        public void StopCamerPreview() => _preview.Stop();

        public void SetCurrentCameraDeviceForConsultation(WELSAVOCameraInfo cameraInfo) => Host.Record("ConsultationCamera", cameraInfo);

        public void SetCurrentMicDeviceForConsultation(WELSAVOMicInfo micInfo) => Host.Record("ConsultationMic", micInfo);

        public void SetCurrentSpeakerDeviceForConsultation(WELSAVOSpeakerInfo speakerInfo) => Host.Record("ConsultationSpeaker", speakerInfo);

        public WELSAVOHardwareInfo GetCurrentHardwareInfo() => throw new NotSupportedException();

        public MelmeNix.Consultation.WELSAVOResultInfoDTO SetCurrentMicVolume(uint volume) => throw new NotSupportedException();

        public MelmeNix.Consultation.WELSAVOResultInfoDTO SetCurrentSpeakerVolume(uint volume) => throw new NotSupportedException();

        public MelmeNix.Consultation.WELSAVOResultInfoDTO SetCurrentSpeakerMute(bool isMute) => throw new NotSupportedException();

        public MelmeNix.Consultation.WELSAVOResultInfoDTO SetCurrentMicMute(bool isMute) => throw new NotSupportedException();

        private static WELSAVOMicInfo Mic(string micId) => Devices.Mics.FirstOrDefault(m => m.Id == micId) ?? throw new ArgumentException($"No mic {micId}");

        private static WELSAVOSpeakerInfo Speaker(string speakerId) => Devices.Speakers.FirstOrDefault(s => s.Id == speakerId) ?? throw new ArgumentException($"No speaker {speakerId}");

        private static void Report(WELSAVOMicInfo mic) => Host.Notify(WELSAVONotificationType.WELSAVOHardwareMicVolumeChanged, mic.IsMute ? 0u : mic.Volume);

        private static void Report(WELSAVOSpeakerInfo speaker) => Host.Notify(WELSAVONotificationType.WELSAVOHardwareSpeakerVolumeChanged, speaker.IsMute ? 0u : speaker.Volume);
    }
}

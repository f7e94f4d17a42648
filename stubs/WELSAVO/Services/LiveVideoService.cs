// Stand-in for the helper process WELSAVO.exe, written for this project: its LiveVideoService.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using MelmeNix;
using MelmeNix.LiveVideo;
using MelmeNix.Notification;

namespace WELSAVOStandIn.Services
{
    /// <summary>
    /// The live state (500, at the machine's screen size), the live camera preview (501, then
    /// frames), and the ultrasound frames the host streams while live, each kept as "LiveVideoUSImage".
    /// </summary>
    public class LiveVideoService : ILiveVideoService
    {
        private readonly object _locker = new();
        private readonly CameraPreview _preview = new(WELSAVONotificationType.WELSAVOLiveVideoCameraImageSizeChange,
            () => FrameChannel.OpenSender(WELSAVOConsts.PipeForLiveVideoCameraPreviewImage, WELSAVOConsts.ImageTransferFolderForLiveVideoCameraPreviewImage, WELSAVOConsts.ImageTransferFolderForLiveVideo));
        private BlockingCollection<byte[]> _ultrasoundFrames;
        private IDisposable _ultrasoundReceiver;
        private bool _isLive;

        public LiveVideoService()
        {
            Instance = this;
        }

        internal static LiveVideoService Instance { get; private set; }

        public event EventHandler<WELSAVOImageFrameData> PreviewCameraCaptured { add { } remove { } }

        public void ChangeCameraSetting(CameraSetting cameraSetting)
        {
            lock (_locker)
            {
                if (cameraSetting.LiveVideoEnabled != _isLive)
                {
                    _isLive = cameraSetting.LiveVideoEnabled;
                    if (_isLive && _ultrasoundFrames == null)
                    {
                        _ultrasoundFrames = new BlockingCollection<byte[]>();
                        _ultrasoundReceiver = FrameChannel.OpenReceiver(WELSAVOConsts.PipeForLiveVideoUltrasoundImage, WELSAVOConsts.ImageTransferFolderForLiveVideoUltrasoundImage, WELSAVOConsts.ImageTransferFolderForLiveVideo, _ultrasoundFrames.Add);
                    }
                    Host.Notify(WELSAVONotificationType.WELSAVOLiveVideoLiveNotification, new WELSAVOLiveNotificationArgs(_isLive, Host.MachineInfo.USScreenWidth, Host.MachineInfo.USScreenHeight));
                }
            }
            if (cameraSetting.CameraPreviewEnabled)
            {
                _preview.Start(cameraSetting.CameraSource?.Id);
            }
            else
            {
                _preview.Stop();
            }
        }

        /// <summary>The device left Logon: live ends and both channels close, as the library's ends do.</summary>
        internal void CloseChannels()
        {
            lock (_locker)
            {
                _isLive = false;
                _ultrasoundReceiver?.Dispose();
                _ultrasoundReceiver = null;
                _ultrasoundFrames = null;
            }
            _preview.Close();
        }

        public void ChangeCameraSettingForSonopost(CameraSettingForSonopost cameraSetting) => throw new NotSupportedException();

        /// <summary>A speed test measures the live upload, so it starts only while live.</summary>
        public bool StartSpeedTest()
        {
            lock (_locker) return _isLive;
        }

        /// <summary>Takes the frame the host has just put on the ultrasound channel; it must have the length told.</summary>
        public void CapturedUSImageData(int length, int width, int height)
        {
            var frames = _ultrasoundFrames ?? throw new InvalidOperationException("Not live: the ultrasound channel is closed");
            if (!frames.TryTake(out var frame, 2000) || frame.Length != length)
            {
                throw new InvalidDataException($"No ultrasound frame of {length} bytes on the channel");
            }
            Host.Record("LiveVideoUSImage", new { Width = width, Height = height, frame.Length, Sha256 = Convert.ToHexString(SHA256.HashData(frame)) });
        }

        public List<string> GetBrandList() => throw new NotSupportedException();

        public List<string> GetModelList(string brand) => throw new NotSupportedException();

        public WELSAVODeviceRecommandResolution GetRecommandResolution(string brand, string model) => throw new NotSupportedException();

        public event EventHandler<string> CaptureImageGenerated { add { } remove { } }

        public event EventHandler<string> RecordVideoGenerated { add { } remove { } }

        public void CaptureCurrentImage() => throw new NotSupportedException();

        public void StartRecordVideo() => throw new NotSupportedException();

        public void StopRecordVideo(bool isTimeOut) => throw new NotSupportedException();

        public void ChangeRealTimeCaptureSetting(bool isStart) => throw new NotSupportedException();

        public void ReUploadRestVid() => throw new NotSupportedException();
    }
}

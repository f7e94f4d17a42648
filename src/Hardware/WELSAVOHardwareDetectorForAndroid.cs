/*
 * Android hardware detector that forwards camera, microphone and speaker control calls to an
 * IHardwareService proxy from WELSAVOJsonRpcClient and turns incoming data back into events. Each
 * control call is a thin wrapper: it passes the device Id, or the whole info object for the
 * consultation setters, to the service and logs any exception through
 * WELSAVO.WELSAVOLogInfoNotificated instead of throwing. Camera preview frames arrive as raw byte
 * arrays from a FileTransferReader, while their width and height arrive separately as
 * WELSAVONotificationPool notifications. Both paths meet in the one shared
 * _cameraPreviewVideoFrameData object, so a frame is published only once a size notification has
 * set dimensions that match its length. Dispose detaches the pool and reader handlers and releases
 * the reader.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace MelmeNix.Hardware
{
    internal class WELSAVOHardwareDetectorForAndroid : IFISHardwareDetector
    {
        /// <summary>
        /// Raised with the volume parsed from a WELSAVOHardwareMicVolumeChanged notification; the
        /// value is passed on as parsed, with no range check.
        /// </summary>
        public event EventHandler<uint> MicVolumeUpdated;
        /// <summary>
        /// Raised for WELSAVOHardwareSpeakerVolumeChanged notifications whose payload parses as a
        /// uint.
        /// </summary>
        public event EventHandler<uint> SpeakerVolumeUpdated;
        /// <summary>
        /// Raised once per accepted preview frame. Every raise passes the same
        /// _cameraPreviewVideoFrameData instance, with only its Data and dimensions changed between
        /// frames, so a subscriber that keeps the reference will see later frames through it.
        /// </summary>
        public event EventHandler<LiveVideo.WELSAVOVideoFrameData> CameraPreviewImageReceived;

        private readonly IHardwareService _hardwareService;
        /// <summary>
        /// Single frame object reused for all previews. It starts at 0 by 0 with null Data, and
        /// only camera size notifications change its Width and Height, which then decide which byte
        /// arrays count as whole frames.
        /// </summary>
        private readonly LiveVideo.WELSAVOVideoFrameData _cameraPreviewVideoFrameData;
        /// <summary>
        /// Source of raw preview bytes; Dispose sets it to null, so it must not be used after
        /// disposal.
        /// </summary>
        private FileTransferReader _cameraPreviewImageFileReader;
        /// <summary>
        /// Lets Dispose run its cleanup once; later calls do nothing.
        /// </summary>
        private bool _disposed;

        public WELSAVOHardwareDetectorForAndroid()
        {
            // The service proxy is fetched once here and shared by every control method.
            _hardwareService = WELSAVOJsonRpcClient.GetService<IHardwareService>();
            _cameraPreviewVideoFrameData = new LiveVideo.WELSAVOVideoFrameData(0, 0, null);

            // Subscribing to the pool singleton keeps this instance reachable from the pool until
            // Dispose unsubscribes.
            Notification.WELSAVONotificationPool.Instance.NotificationReceived += OnNotificationReceived;

            // The folder argument is null-conditional, so if WELSAVO.UltrasoundMachineInfo is null
            // the reader receives a null folder.
            _cameraPreviewImageFileReader = new FileTransferReader("CameraPreviewImageTransferFolderForHardware", "HardwareImageForTransferFolder", WELSAVO.UltrasoundMachineInfo?.WELSAVOFolder);
            _cameraPreviewImageFileReader.LogMsgThrow += OnLogMsgThrow;
            _cameraPreviewImageFileReader.DataReceived += OnDataReceived;
            // Both reader handlers are attached before continuous reading starts, so data or log
            // messages from the first read already have a subscriber.
            _cameraPreviewImageFileReader.StartContinuousRead();
        }

        /// <summary>
        /// Forwards the reader's own log messages unchanged to the global WELSAVO log event, with a
        /// null sender.
        /// </summary>
        private void OnLogMsgThrow(object sender, WELSAVOLogEventArgs e)
        {
            WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, e);
        }

        /// <summary>
        /// Validates one chunk of preview bytes from the file reader and publishes it as a frame.
        /// </summary>
        private void OnDataReceived(object sender, byte[] e)
        {
            // A null chunk is dropped silently, without logging.
            if (e == null)
            {
                return;
            }

            // Only a FileTransferReader sender is handled; any other sender is ignored without
            // logging.
            if (sender is FileTransferReader reader)
            {
                try
                {
                    // Dispatch on the reader's name; a name other than the single case below
                    // matches nothing and the bytes are dropped.
                    switch (reader.Name)
                    {
                        case "CameraPreviewImageTransferFolderForHardware":
                            // A frame must hold exactly 4 bytes per pixel: at 640 by 480 that is
                            // 640 * 480 * 4 = 1,228,800 bytes, and any other length is dropped.
                            // Before the first size notification both dimensions are 0, so every
                            // non-empty chunk is rejected.
                            if (e.Length != (_cameraPreviewVideoFrameData.Width * _cameraPreviewVideoFrameData.Height * 4))
                            {
                                return;
                            }
                            // Data is swapped on the shared frame object right before the raise,
                            // so subscribers read the new bytes through the instance they are
                            // given.
                            _cameraPreviewVideoFrameData.Data = e;
                            CameraPreviewImageReceived?.Invoke(this, _cameraPreviewVideoFrameData);
                            break;
                    }
                }
                catch (Exception exception)
                {
                    // Exceptions, including those thrown by CameraPreviewImageReceived
                    // subscribers, are logged as errors carrying this type and method name plus
                    // the reader name, and are not rethrown to the reader.
                    WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null,
                                                      new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                                                      $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{reader.Name} OnDataReceived Error:{exception}"));
                }
            }
        }

        /// <summary>
        /// Returns the service's camera list. On any failure it logs the error and returns an empty
        /// list, so callers get no exception from here.
        /// </summary>
        public IEnumerable<WELSAVOCameraInfo> GetCameraList()
        {
            try
            {
                return _hardwareService.GetCameraList();
            }
            catch (System.Exception exception)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null,
                                                  new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                                                  $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{exception}"));
                // A new empty list on each failure, not a shared instance.
                return new List<WELSAVOCameraInfo>();
            }
        }

        /// <summary>
        /// Follows the GetCameraList pattern for microphones: the service result on success, a
        /// logged error and an empty list on failure.
        /// </summary>
        public IEnumerable<WELSAVOMicInfo> GetMicList()
        {
            try
            {
                return _hardwareService.GetMicList();
            }
            catch (System.Exception exception)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null,
                                                  new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                                                  $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{exception}"));
                return new List<WELSAVOMicInfo>();
            }
        }

        /// <summary>
        /// Follows the same pattern for speakers: the service result, or a logged error and an
        /// empty list.
        /// </summary>
        public IEnumerable<WELSAVOSpeakerInfo> GetSpeakerList()
        {
            try
            {
                return _hardwareService.GetSpeakerList();
            }
            catch (System.Exception exception)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null,
                                                  new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                                                  $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{exception}"));
                return new List<WELSAVOSpeakerInfo>();
            }
        }

        /// <summary>
        /// Sends only the two device Ids, so a null info becomes a null Id in the request. Failures
        /// are logged and swallowed, so the caller cannot tell whether the test started.
        /// </summary>
        public void StartMicTest(WELSAVOMicInfo micInfo, WELSAVOSpeakerInfo speakerInfo)
        {
            try
            {
                _hardwareService.StartMicTest(micInfo?.Id, speakerInfo?.Id);
            }
            catch (System.Exception exception)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null,
                                                  new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                                                  $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{exception}"));
            }
        }

        /// <summary>
        /// Failures are logged, not thrown.
        /// </summary>
        public void StopMicTest()
        {
            try
            {
                _hardwareService.StopMicTest();
            }
            catch (System.Exception exception)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null,
                                                  new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                                                  $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{exception}"));
            }
        }

        /// <summary>
        /// The volume is forwarded as given; the 0 to 100 range noted on WELSAVOMicInfo.Volume is
        /// not checked here.
        /// </summary>
        public void SetMicVolume(WELSAVOMicInfo micInfo, uint volume)
        {
            try
            {
                _hardwareService.SetMicVolume(micInfo?.Id, volume);
            }
            catch (System.Exception exception)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null,
                                                  new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                                                  $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{exception}"));
            }
        }

        /// <summary>
        /// audioFilePath is forwarded as given, with no check here that the file exists.
        /// </summary>
        public void StartSpeakerTest(WELSAVOSpeakerInfo speakerInfo, string audioFilePath)
        {
            try
            {
                _hardwareService.StartSpeakerTest(speakerInfo?.Id, audioFilePath);
            }
            catch (System.Exception exception)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null,
                                                  new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                                                  $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{exception}"));
            }
        }

        public void StopSpeakerTest()
        {
            try
            {
                _hardwareService.StopSpeakerTest();
            }
            catch (System.Exception exception)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null,
                                                  new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                                                  $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{exception}"));
            }
        }

        /// <summary>
        /// Like SetMicVolume, this passes the speaker Id and the raw volume, and errors are only
        /// logged.
        /// </summary>
        public void SetSpeakerVolume(WELSAVOSpeakerInfo speakerInfo, uint volume)
        {
            try
            {
                _hardwareService.SetSpeakerVolume(speakerInfo?.Id, volume);
            }
            catch (System.Exception exception)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null,
                                                  new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                                                  $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{exception}"));
            }
        }

        /// <summary>
        /// Sends the mute flag for the speaker Id; a null speakerInfo sends a null Id.
        /// </summary>
        public void SetSpeakerMute(WELSAVOSpeakerInfo speakerInfo, bool isMute)
        {
            try
            {
                _hardwareService.SetSpeakerMute(speakerInfo?.Id, isMute);
            }
            catch (System.Exception exception)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null,
                                                  new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                                                  $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{exception}"));
            }
        }

        /// <summary>
        /// Sends the mute flag for the microphone Id; a null micInfo sends a null Id.
        /// </summary>
        public void SetMicMute(WELSAVOMicInfo micInfo, bool isMute)
        {
            try
            {
                _hardwareService.SetMicMute(micInfo?.Id, isMute);
            }
            catch (System.Exception exception)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null,
                                                  new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                                                  $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{exception}"));
            }
        }

        /// <summary>
        /// Routes pool notifications of the three hardware types to the handlers below; every other
        /// notification type is ignored.
        /// </summary>
        private void OnNotificationReceived(object sender, Notification.WELSAVONotificationArgs e)
        {
            switch (e.NotificationType)
            {
                case Notification.WELSAVONotificationType.WELSAVOHardwareMicVolumeChanged:

                    // Params is turned into text and parsed, so a payload of 75 or "75" yields 75,
                    // while "-1", "abc" or a value above uint.MaxValue fails TryParse and is
                    // dropped without an event.
                    if (uint.TryParse(e.Params.ToString(), out uint micVolume))
                    {
                        HandleWELSAVOHardwareMicVolumeChanged(micVolume);
                    }
                    break;

                case Notification.WELSAVONotificationType.WELSAVOHardwareSpeakerVolumeChanged:

                    // Uses the same text parsing as the microphone case; an unparsable payload
                    // raises nothing.
                    if (uint.TryParse(e.Params.ToString(), out uint speakerVolume))
                    {
                        HandleWELSAVOHardwareSpeakerVolumeChanged(speakerVolume);
                    }
                    break;

                case Notification.WELSAVONotificationType.WELSAVOHardwareCameraImageSizeChange:
                    // A size change is only applied when Params is already an WELSAVOImageSize. A
                    // differently shaped payload is ignored, and the frame size stays unchanged.
                    if (e.Params is LiveVideo.WELSAVOImageSize imageSize)
                    {
                        HandleWELSAVOHardwareCameraImageSizeChange(imageSize);
                    }
                    break;
            }
        }

        /// <summary>
        /// Raises MicVolumeUpdated with this detector as sender.
        /// </summary>
        void HandleWELSAVOHardwareMicVolumeChanged(uint micVolume)
        {
            MicVolumeUpdated?.Invoke(this, micVolume);
        }

        void HandleWELSAVOHardwareSpeakerVolumeChanged(uint speakerVolume)
        {
            // Raises SpeakerVolumeUpdated with this detector as sender.
            SpeakerVolumeUpdated?.Invoke(this, speakerVolume);
        }

        /// <summary>
        /// Updates the shared frame dimensions, which the next OnDataReceived call uses to check
        /// frame length.
        /// </summary>
        void HandleWELSAVOHardwareCameraImageSizeChange(LiveVideo.WELSAVOImageSize imageSize)
        {
            // Writes only when a dimension differs. Subscribers holding the shared frame object
            // see the new Width and Height at once.
            if (_cameraPreviewVideoFrameData.Width != imageSize.Width || _cameraPreviewVideoFrameData.Height != imageSize.Height)
            {
                _cameraPreviewVideoFrameData.Width = imageSize.Width;
                _cameraPreviewVideoFrameData.Height = imageSize.Height;
            }
        }

        /// <summary>
        /// Starts preview on the camera with this Id. The frames arrive later through the file
        /// reader and CameraPreviewImageReceived, not as a return value.
        /// </summary>
        public void StartCameraPreview(WELSAVOCameraInfo cameraInfo)
        {
            try
            {
                _hardwareService.StartCameraPreview(cameraInfo?.Id);
            }
            catch (System.Exception exception)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null,
                                                  new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                                                  $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{exception}"));
            }
        }

        /// <summary>
        /// Stops preview on the service side only; the file reader keeps reading until Dispose.
        /// </summary>
        public void StopCamerPreview()
        {
            try
            {
                _hardwareService.StopCamerPreview();
            }
            catch (System.Exception exception)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null,
                                                  new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                                                  $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{exception}"));
            }
        }

        /// <summary>
        /// Teardown that runs once. Handlers are removed before the reader is disposed, so nothing
        /// the reader raises during or after its disposal reaches this instance.
        /// </summary>
        internal void Dispose()
        {
            if (!_disposed)
            {
                Notification.WELSAVONotificationPool.Instance.NotificationReceived -= OnNotificationReceived;

                _cameraPreviewImageFileReader.DataReceived -= OnDataReceived;
                _cameraPreviewImageFileReader.LogMsgThrow -= OnLogMsgThrow;
                _cameraPreviewImageFileReader.Dispose();
                // Clearing the field lets the reader be collected; the _disposed flag stops a
                // second call from dereferencing the null.
                _cameraPreviewImageFileReader = null;

                _disposed = true;
            }
        }

        /// <summary>
        /// Passes the whole camera info object, not just its Id, to the service.
        /// </summary>
        public void SetCurrentCameraDeviceForConsultation(WELSAVOCameraInfo cameraInfo)
        {
            try
            {
                _hardwareService.SetCurrentCameraDeviceForConsultation(cameraInfo);
            }
            catch (System.Exception exception)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null,
                                                  new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                                                  $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{exception}"));
            }
        }

        /// <summary>
        /// Passes the whole microphone info object to the service; failures are logged only.
        /// </summary>
        public void SetCurrentMicDeviceForConsultation(WELSAVOMicInfo micInfo)
        {
            try
            {
                _hardwareService.SetCurrentMicDeviceForConsultation(micInfo);
            }
            catch (System.Exception exception)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null,
                                                  new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                                                  $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{exception}"));
            }
        }

        /// <summary>
        /// Passes the whole speaker info object to the service; failures are logged only.
        /// </summary>
        public void SetCurrentSpeakerDeviceForConsultation(WELSAVOSpeakerInfo speakerInfo)
        {
            try
            {
                _hardwareService.SetCurrentSpeakerDeviceForConsultation(speakerInfo);
            }
            catch (System.Exception exception)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null,
                                                  new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                                                  $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{exception}"));
            }
        }
    }
}

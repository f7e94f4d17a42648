/*
 * Windows hardware detector with the same control wrappers over an IHardwareService proxy, where
 * each call is forwarded with the device Id or info object and any exception is logged through
 * WELSAVO.WELSAVOLogInfoNotificated instead of thrown. Preview frames arrive as raw byte arrays
 * from a PipeServer named "PipeForHardwareCameraPreview", and frame dimensions arrive separately
 * as WELSAVONotificationPool notifications. Both meet in the shared _cameraPreviewVideoFrameData
 * object, so a frame is published only once a size notification has set dimensions that match its
 * length. Dispose unsubscribes from the pool and tears down the pipe server.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace MelmeNix.Hardware
{
    internal class WELSAVOHardwareDetectorForWindows : IFISHardwareDetector
    {
        /// <summary>
        /// Raised with the volume parsed from a WELSAVOHardwareMicVolumeChanged notification; no
        /// range check is applied.
        /// </summary>
        public event EventHandler<uint> MicVolumeUpdated;
        /// <summary>
        /// Raised for WELSAVOHardwareSpeakerVolumeChanged notifications whose payload parses as a
        /// uint.
        /// </summary>
        public event EventHandler<uint> SpeakerVolumeUpdated;
        /// <summary>
        /// Raised once per accepted pipe frame, always with the same shared frame instance, so a
        /// subscriber that keeps the reference will see later Data and dimensions.
        /// </summary>
        public event EventHandler<LiveVideo.WELSAVOVideoFrameData> CameraPreviewImageReceived;

        private readonly IHardwareService _hardwareService;
        /// <summary>
        /// One frame object reused for every preview. It starts at 0 by 0 with null Data, and its
        /// dimensions change only through camera size notifications.
        /// </summary>
        private readonly LiveVideo.WELSAVOVideoFrameData _cameraPreviewVideoFrameData;
        /// <summary>
        /// Source of raw preview bytes; Dispose sets it to null, so it must not be used afterwards.
        /// </summary>
        private PipeServer _cameraPreviewImagePipeServer;
        /// <summary>
        /// Lets Dispose run its cleanup once; repeat calls do nothing.
        /// </summary>
        private bool _disposed;

        public WELSAVOHardwareDetectorForWindows()
        {
            // The service proxy is fetched once and shared by every control method.
            _hardwareService = WELSAVOJsonRpcClient.GetService<IHardwareService>();
            _cameraPreviewVideoFrameData = new LiveVideo.WELSAVOVideoFrameData(0, 0, null);

            _cameraPreviewImagePipeServer = new PipeServer("PipeForHardwareCameraPreview");
            _cameraPreviewImagePipeServer.LogMsgThrow += OnLogMsgThrow;
            _cameraPreviewImagePipeServer.DataReceived += OnHardwareCameraPreviewImagePipeServerDataReceived;
            // The pipe handlers are attached before StartAndReceive, so the first data received
            // already has a subscriber.
            _cameraPreviewImagePipeServer.StartAndReceive();

            // Frames that arrive before any size notification fail the length check, because the
            // dimensions are still 0 by 0.
            Notification.WELSAVONotificationPool.Instance.NotificationReceived += OnNotificationReceived;
        }

        /// <summary>
        /// Returns the service's camera list, or logs the error and returns an empty list, so
        /// callers never see an exception from here.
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
                // A fresh empty list on each failure.
                return new List<WELSAVOCameraInfo>();
            }
        }

        /// <summary>
        /// Returns the service's microphone list, or a logged error and an empty list.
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
        /// Returns the service's speaker list, or a logged error and an empty list.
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
        /// Sends only the two Ids, so a null info object becomes a null Id. Errors are logged and
        /// swallowed, so the caller gets no signal that the test failed to start.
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
        /// The volume is forwarded unchanged; nothing here enforces the 0 to 100 range noted on
        /// WELSAVOMicInfo.Volume.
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
        /// audioFilePath is forwarded as given, with no existence check here.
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
        /// Passes the speaker Id and the raw volume; errors are logged only.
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
        /// The whole dispatch is wrapped in try/catch, so a null Params or an exception from a
        /// subscriber is logged rather than thrown back to the notification pool.
        /// </summary>
        private void OnNotificationReceived(object sender, Notification.WELSAVONotificationArgs e)
        {
            try
            {
                switch (e.NotificationType)
                {
                    case Notification.WELSAVONotificationType.WELSAVOHardwareMicVolumeChanged:

                        // Params is converted to text and parsed: 75 or "75" gives 75, while "-1",
                        // "abc" or anything above uint.MaxValue fails and raises nothing.
                        if (uint.TryParse(e.Params.ToString(), out uint micVolume))
                        {
                            HandleWELSAVOHardwareMicVolumeChanged(micVolume);
                        }
                        break;

                    case Notification.WELSAVONotificationType.WELSAVOHardwareSpeakerVolumeChanged:

                        // Uses the same parsing as the microphone case; an unparsable payload
                        // raises no event.
                        if (uint.TryParse(e.Params.ToString(), out uint speakerVolume))
                        {
                            HandleWELSAVOHardwareSpeakerVolumeChanged(speakerVolume);
                        }
                        break;

                    case Notification.WELSAVONotificationType.WELSAVOHardwareCameraImageSizeChange:
                        // Only a typed WELSAVOImageSize payload changes the frame size. Any other
                        // payload is ignored.
                        if (e.Params is LiveVideo.WELSAVOImageSize imageSize)
                        {
                            HandleWELSAVOHardwareCameraImageSizeChange(imageSize);
                        }
                        break;
                }
            }
            catch (System.Exception exception)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null,
                                                   new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                                                   $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{exception}"));
            }
        }

        void HandleWELSAVOHardwareMicVolumeChanged(uint micVolume)
        {
            // Raises MicVolumeUpdated with this detector as sender.
            MicVolumeUpdated?.Invoke(this, micVolume);
        }

        void HandleWELSAVOHardwareSpeakerVolumeChanged(uint speakerVolume)
        {
            // Raises SpeakerVolumeUpdated with this detector as sender.
            SpeakerVolumeUpdated?.Invoke(this, speakerVolume);
        }

        /// <summary>
        /// Sets the dimensions that OnHardwareCameraPreviewImagePipeServerDataReceived compares
        /// each frame length against.
        /// </summary>
        void HandleWELSAVOHardwareCameraImageSizeChange(LiveVideo.WELSAVOImageSize imageSize)
        {
            // Writes only on an actual change. The object is shared, so subscribers holding it see
            // the new size at once.
            if (_cameraPreviewVideoFrameData.Width != imageSize.Width || _cameraPreviewVideoFrameData.Height != imageSize.Height)
            {
                _cameraPreviewVideoFrameData.Width = imageSize.Width;
                _cameraPreviewVideoFrameData.Height = imageSize.Height;
            }
        }

        /// <summary>
        /// Teardown that runs once, guarded by _disposed. The pool and DataReceived handlers are
        /// removed first, so no notification or frame reaches this instance during the teardown.
        /// </summary>
        internal void Dispose()
        {
            if (!_disposed)
            {
                Notification.WELSAVONotificationPool.Instance.NotificationReceived -= OnNotificationReceived;

                _cameraPreviewImagePipeServer.DataReceived -= OnHardwareCameraPreviewImagePipeServerDataReceived;
                // The pipe is disposed before LogMsgThrow is detached, so log messages raised
                // during disposal still reach WELSAVO.WELSAVOLogInfoNotificated.
                _cameraPreviewImagePipeServer.Dispose();
                _cameraPreviewImagePipeServer.LogMsgThrow -= OnLogMsgThrow;
                // Clearing the field lets the pipe server be collected; the _disposed flag stops a
                // second call from touching the null.
                _cameraPreviewImagePipeServer = null;

                _disposed = true;
            }
        }

        /// <summary>
        /// Forwards the pipe server's log messages unchanged to the global WELSAVO log event, with
        /// a null sender.
        /// </summary>
        private void OnLogMsgThrow(object sender, WELSAVOLogEventArgs e)
        {
            WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, e);
        }

        /// <summary>
        /// Starts preview on the camera with this Id. Frames come back later over the pipe and
        /// through CameraPreviewImageReceived, not from this call.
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
        /// Stops preview on the service side only; the pipe server keeps listening until Dispose.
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

        /// <summary>
        /// Validates one chunk of bytes from the pipe and publishes it as a preview frame. There is
        /// no sender or name check, since this handler is attached only to the camera preview pipe.
        /// </summary>
        private void OnHardwareCameraPreviewImagePipeServerDataReceived(object sender, byte[] e)
        {
            try
            {
                // A null chunk is dropped silently.
                if (e == null)
                {
                    return;
                }

                // The length must equal Width * Height * 4 bytes: at 1280 by 720 that is 3,686,400
                // bytes, and any other length is dropped. At the initial 0 by 0 size every
                // non-empty chunk is rejected.
                if (e.Length != (_cameraPreviewVideoFrameData.Width * _cameraPreviewVideoFrameData.Height * 4))
                {
                    return;
                }
                // Data is replaced on the shared frame object just before the raise, so
                // subscribers read the new bytes through the instance they receive.
                _cameraPreviewVideoFrameData.Data = e;
                CameraPreviewImageReceived?.Invoke(this, _cameraPreviewVideoFrameData);
            }
            catch (System.Exception exception)
            {
                // Errors, including those thrown by CameraPreviewImageReceived subscribers, are
                // logged with this type and method name and are not passed back to the pipe
                // server.
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null,
                                                   new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                                                   $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{exception}"));
            }
        }
    }
}

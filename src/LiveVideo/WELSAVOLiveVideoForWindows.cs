/*
 * Relays live-video data between this process and a JSON-RPC service, with the frame bytes carried
 * over pipes. Ultrasound frames go out through a PipeClient and are then announced to the service
 * by byte length and size. Camera-preview bytes come in through a PipeServer that starts receiving
 * in the constructor. Pool notifications set the expected preview size, and incoming payloads must
 * match it before PreviewCameraCaptured fires. Live-state notifications are forwarded as
 * LiveNotification.
 */
using System;
using MelmeNix.Notification;

namespace MelmeNix.LiveVideo
{
    class WELSAVOLiveVideoForWindows : IFISLiveVideo, IDisposable
    {
        private readonly ILiveVideoService _liveVideoService;

        //为了解决本地摄像仪数据读取的问题
        private readonly WELSAVOVideoFrameData _cameraPreviewVideoFrameData;

        private PipeServer _pipeServer;
        private PipeClient _pipeClient;
        private bool _disposed = false;

        public event EventHandler<WELSAVOVideoFrameData> PreviewCameraCaptured;

        public event EventHandler<WELSAVOLiveNotificationArgs> LiveNotification;

        public WELSAVOLiveVideoForWindows()
        {
            _liveVideoService = WELSAVOJsonRpcClient.GetService<ILiveVideoService>();
            // Reused for every preview delivery. Only size notifications change its Width and
            // Height, which OnDataReceived uses to judge payload length.
            _cameraPreviewVideoFrameData = new WELSAVOVideoFrameData(0, 0, null);
            // Dispose must remove this handler, since the singleton pool would otherwise keep the
            // instance alive.
            WELSAVONotificationPool.Instance.NotificationReceived += OnNotificationReceived;
            _pipeServer = new PipeServer("PipeForLiveVideoCameraPreviewImage");//基于管道的服务器
            _pipeServer.LogMsgThrow += OnLogMsgThrow;//log监测。
            _pipeServer.DataReceived += OnDataReceived;//数据接听
            // Receiving starts before the caller can attach to PreviewCameraCaptured, so early
            // payloads go nowhere through the null-conditional invoke.
            _pipeServer.StartAndReceive();//起始接听

            _pipeClient = new PipeClient("PipeForLiveVideoUltrasoundImage");//基于管道的客户端
            _pipeClient.LogMsgThrow += OnLogMsgThrow;
            _pipeClient.Start();
        }

        /// <summary>
        /// Logs any exception and returns false, so false covers both a refusal from the service
        /// and a failed call.
        /// </summary>
        public bool StartSpeedTest()
        {
            try
            {
                return _liveVideoService.StartSpeedTest();
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }
            return false;
        }

        /// <summary>
        /// Errors are logged and swallowed, so callers cannot tell whether the settings reached the
        /// service.
        /// </summary>
        public void ChangeCameraSetting(CameraSetting cameraSetting)
        {
            try
            {
                _liveVideoService.ChangeCameraSetting(cameraSetting);
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }
        }

        public void CapturedUSImageData(WELSAVOVideoFrameData welsavoVideoFrameData)
        {
            try
            {
                // After Dispose the client is null, and this guard keeps the service from hearing
                // about frames that no pipe carried.
                if (_disposed)
                {
                    return;
                }

                if (welsavoVideoFrameData == null)
                {
                    return;
                }
                // Sending comes first, so the service is told the length, width and height of
                // bytes already handed to the pipe.
                _pipeClient?.SendBytes(welsavoVideoFrameData.Data);
                _liveVideoService.CapturedUSImageData(welsavoVideoFrameData.Data.Length, welsavoVideoFrameData.Width, welsavoVideoFrameData.Height);
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }

        }

        /// <summary>
        /// Runs once. Each pipe is disposed and its field nulled, so together with _disposed
        /// nothing later touches a released pipe.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                WELSAVONotificationPool.Instance.NotificationReceived -= OnNotificationReceived;

                _pipeServer.DataReceived -= OnDataReceived;
                _pipeServer.Dispose();//关闭资源
                _pipeServer.LogMsgThrow -= OnLogMsgThrow;

                _pipeServer = null;

                _pipeClient.Dispose();//关闭资源
                _pipeClient.LogMsgThrow -= OnLogMsgThrow;
                _pipeClient = null;

                _disposed = true;
            }
        }

        private void OnDataReceived(object sender, byte[] e)
        {
            try
            {
                if (e == null)
                {
                    return;
                }

                // Payloads must be exactly Width x Height x 4 bytes, which at 1280x720 is
                // 3,686,400. A payload of any other length, such as one still sized for the
                // previous resolution, is dropped.
                if (e.Length != _cameraPreviewVideoFrameData.Width * _cameraPreviewVideoFrameData.Height * 4)
                {
                    return;
                }

                // The same object is passed on every raise with only Data replaced, so handlers
                // that hold it will see newer frames.
                _cameraPreviewVideoFrameData.Data = e;
                PreviewCameraCaptured?.Invoke(this, _cameraPreviewVideoFrameData);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        private void OnLogMsgThrow(object sender, WELSAVOLogEventArgs e)
        {
            WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, e);
        }

        private void OnNotificationReceived(object sender, WELSAVONotificationArgs e)
        {
            // Handler exceptions are logged here instead of propagating into the pool's
            // NotificationReceived raise.
            try
            {
                switch (e.NotificationType)
                {
                    case WELSAVONotificationType.WELSAVOLiveVideoLiveNotification:
                        if (e.Params is WELSAVOLiveNotificationArgs welsavoLiveNotificationArgs)
                        {
                            HandleWELSAVOLiveVideoLiveNotification(welsavoLiveNotificationArgs);
                        }
                        break;
                    // A Params object of another type is skipped without logging.
                    case WELSAVONotificationType.WELSAVOLiveVideoCameraImageSizeChange:
                        if (e.Params is WELSAVOImageSize imageSize)
                        {
                            HandleWELSAVOLiveVideoCameraImageSizeChange(imageSize);
                        }
                        break;
                }
            }
            catch
            (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        private void HandleWELSAVOLiveVideoLiveNotification(WELSAVOLiveNotificationArgs welsavoLiveNotificationArgs)
        {
            LiveNotification?.Invoke(this, welsavoLiveNotificationArgs);

        }

        private void HandleWELSAVOLiveVideoCameraImageSizeChange(WELSAVOImageSize imageSize)
        {
            // Only the expected size moves. Data keeps the last accepted bytes until a frame of
            // the new size arrives.
            if (_cameraPreviewVideoFrameData.Width != imageSize.Width || _cameraPreviewVideoFrameData.Height != imageSize.Height)
            {
                _cameraPreviewVideoFrameData.Width = imageSize.Width;
                _cameraPreviewVideoFrameData.Height = imageSize.Height;
            }
        }
    }
}

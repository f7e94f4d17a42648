/*
 * Relays live-video data between this process and a JSON-RPC service, moving frame bytes through
 * folder-based file transfer. Ultrasound frames are written by a FileTransferWriter and then
 * announced to the service with their length and size. Camera-preview bytes arrive through a
 * FileTransferReader that reads continuously from construction on. Pool notifications set the
 * expected preview size, and incoming payloads must match it before PreviewCameraCaptured is
 * raised. Live-state notifications are passed on as LiveNotification.
 */
using System;
using MelmeNix.Helper;
using MelmeNix.Notification;

namespace MelmeNix.LiveVideo
{
    class WELSAVOLiveVideoForAndroid : IFISLiveVideo, IDisposable
    {
        private readonly ILiveVideoService _liveVideoService;

        //为了解决本地摄像仪数据读取的问题
        private readonly WELSAVOVideoFrameData _cameraPreviewVideoFrameData;

        private FileTransferWriter _fileWriterForLiveVideoUltrasoundImage;
        private FileTransferReader _fileReaderForLiveVideoCameraPreviewImage;

        public event EventHandler<WELSAVOVideoFrameData> PreviewCameraCaptured;

        public event EventHandler<WELSAVOLiveNotificationArgs> LiveNotification;
        private bool _disposed = false;

        public WELSAVOLiveVideoForAndroid()
        {
            _liveVideoService = WELSAVOJsonRpcClient.GetService<ILiveVideoService>();
            // One preview frame object is reused for every delivery. Its Width and Height change
            // only through size notifications and decide which payloads OnDataReceived accepts.
            _cameraPreviewVideoFrameData = new WELSAVOVideoFrameData(0, 0, null);

            // The pool is a singleton, so this subscription keeps the instance reachable until
            // Dispose removes it.
            WELSAVONotificationPool.Instance.NotificationReceived += OnNotificationReceived;

            // Writer and reader share the second folder name and take the machine's WELSAVO
            // folder. That folder is passed as null when UltrasoundMachineInfo is unset.
            _fileWriterForLiveVideoUltrasoundImage = new FileTransferWriter("UltrasoundImageImageTransferFolderForLiveVideo", "LiveVideoImageTransferFolder", WELSAVO.UltrasoundMachineInfo?.WELSAVOFolder);
            _fileWriterForLiveVideoUltrasoundImage.LogMsgThrow += OnLogMsgThrow;

            _fileReaderForLiveVideoCameraPreviewImage = new FileTransferReader("CameraPreviewImageImageTransferFolderForLiveVideo", "LiveVideoImageTransferFolder", WELSAVO.UltrasoundMachineInfo?.WELSAVOFolder);
            _fileReaderForLiveVideoCameraPreviewImage.LogMsgThrow += OnLogMsgThrow;
            _fileReaderForLiveVideoCameraPreviewImage.DataReceived += OnDataReceived;
            // Reading begins inside the constructor, so payloads that arrive before a
            // PreviewCameraCaptured handler is attached reach no one.
            _fileReaderForLiveVideoCameraPreviewImage.StartContinuousRead();
        }

        /// <summary>
        /// Returns the service's answer. Any exception is logged and becomes false, so a refusal
        /// and a failed call look the same to the caller.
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
        /// Failures are only logged, so the caller gets no sign that the new settings were not
        /// applied.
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
                // Dispose nulls the writer, so without this guard the service could still be told
                // about a frame that was never written.
                if (_disposed)
                {
                    return;
                }
                if (welsavoVideoFrameData == null)
                {
                    return;
                }
                // The bytes are handed to the writer before the service hears their length, width
                // and height, so each announcement follows the data it describes.
                _fileWriterForLiveVideoUltrasoundImage?.WriteToFileContinuous(welsavoVideoFrameData.Data);//使用FileTransferWriter写入数据
                _liveVideoService.CapturedUSImageData(welsavoVideoFrameData.Data.Length, welsavoVideoFrameData.Width, welsavoVideoFrameData.Height);
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }
        }

        /// <summary>
        /// Runs once; later calls do nothing because _disposed is set at the end.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                WELSAVONotificationPool.Instance.NotificationReceived -= OnNotificationReceived;

                _fileWriterForLiveVideoUltrasoundImage.Dispose();
                _fileWriterForLiveVideoUltrasoundImage.LogMsgThrow -= OnLogMsgThrow;
                _fileWriterForLiveVideoUltrasoundImage = null;

                _fileReaderForLiveVideoCameraPreviewImage.DataReceived -= OnDataReceived;
                _fileReaderForLiveVideoCameraPreviewImage.Dispose();
                _fileReaderForLiveVideoCameraPreviewImage.LogMsgThrow -= OnLogMsgThrow;
                _fileReaderForLiveVideoCameraPreviewImage = null;
                _disposed = true;
            }
        }

        private void OnLogMsgThrow(object sender, WELSAVOLogEventArgs e)
        {
            WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, e);
        }

        private void OnDataReceived(object sender, byte[] e)
        {
            try
            {
                if (e == null)
                {
                    return;
                }

                // Accepts only Width x Height x 4 bytes. A 640x480 preview must be exactly
                // 1,228,800 bytes, and a payload of any other length, such as one sent just before
                // a size change lands, is dropped.
                if (e.Length != _cameraPreviewVideoFrameData.Width * _cameraPreviewVideoFrameData.Height * 4)
                {
                    return;
                }

                // Data is swapped on the shared object, so a handler that keeps the reference sees
                // later frames replace this one.
                _cameraPreviewVideoFrameData.Data = e;
                PreviewCameraCaptured?.Invoke(this, _cameraPreviewVideoFrameData);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// Other notification types are ignored, and so are payloads of the wrong type for their
        /// case.
        /// </summary>
        private void OnNotificationReceived(object sender, WELSAVONotificationArgs e)
        {
            switch (e.NotificationType)
            {
                case WELSAVONotificationType.WELSAVOLiveVideoLiveNotification:
                    if (e.Params is WELSAVOLiveNotificationArgs welsavoLiveNotificationArgs)
                    {
                        HandleWELSAVOLiveVideoLiveNotification(welsavoLiveNotificationArgs);
                    }
                    break;
                case WELSAVONotificationType.WELSAVOLiveVideoCameraImageSizeChange:
                    if (e.Params is WELSAVOImageSize imageSize)
                    {
                        HandleWELSAVOLiveVideoCameraImageSizeChange(imageSize);
                    }
                    break;
            }
        }
        private void HandleWELSAVOLiveVideoLiveNotification(WELSAVOLiveNotificationArgs welsavoLiveNotificationArgs)
        {
            LiveNotification?.Invoke(this, welsavoLiveNotificationArgs);
        }

        private void HandleWELSAVOLiveVideoCameraImageSizeChange(WELSAVOImageSize imageSize)
        {
            // Only the expected size changes. Data keeps the last accepted payload until a frame
            // matching the new size arrives.
            if (_cameraPreviewVideoFrameData.Width != imageSize.Width || _cameraPreviewVideoFrameData.Height != imageSize.Height)
            {
                _cameraPreviewVideoFrameData.Width = imageSize.Width;
                _cameraPreviewVideoFrameData.Height = imageSize.Height;
            }
        }
    }
}

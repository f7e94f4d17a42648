/*
 * Wraps the vStation service obtained from WELSAVOJsonRpcClient. It forwards station updates,
 * connection tests, uploads, loads and deletes to that service, and raises vStationVidDataChanged
 * when the shared notification pool reports a data change. UpdatevStation remembers the last
 * address, port and timeout and skips a call that repeats them. ClosevStation and a failed update
 * clear that memory, so the next update is sent. Service failures are logged through
 * WELSAVO.WELSAVOLogInfoNotificated instead of thrown, and the constructor's pool subscription
 * lasts until Dispose.
 */
using MelmeNix.Notification;
using MelmeNix.Lorvizo;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MelmeNix.vStation
{
    internal class FISvStation:IFISvStation
    {
        /// <summary>
        /// vStation值改变事件
        /// </summary>
        public event EventHandler<WELSAVOVidDataChangedEventArgs> vStationVidDataChanged;

        /// <summary>
        /// Fetched once in the constructor and used by every forwarding method.
        /// </summary>
        private readonly IVStationService _vStationService;
        /// <summary>
        /// Last settings sent, which UpdatevStation compares as a set of three, so a change to any
        /// one of them forwards the update.
        /// </summary>
        private string _ipAddress;
        private string _port;
        private int _timeOut;
        private bool _disposed;

        /// <summary>
        /// The pool is a singleton, so it keeps this instance reachable and calls its handler until
        /// Dispose unsubscribes.
        /// </summary>
        public FISvStation()
        {
            _vStationService = WELSAVOJsonRpcClient.GetService<IVStationService>();
            WELSAVONotificationPool.Instance.NotificationReceived += OnNotificationReceived;
        }

        /// <summary>
        /// 更新vStation
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="port"></param>
        /// <param name="timeOut"></param>
        public void UpdatevStation(string ipAddress, string port, int timeOut)
        {
            try
            {
                // Calling twice with the same three values sends only the first call. After
                // ClosevStation the cache holds null, null and 0, so an update with exactly those
                // values is skipped as well.
                if (_ipAddress == ipAddress &&
                    _port == port &&
                    _timeOut == timeOut)
                {
                    return;
                }
                else
                {
                    // The values are cached before the call. Clearing only the address in the
                    // catch is enough, since a skip needs all three values to match.
                    _ipAddress = ipAddress;
                    _port = port;
                    _timeOut = timeOut;

                    _vStationService.UpdatevStation(ipAddress, port, timeOut);
                }
                
            }
            catch (Exception e)
            {
                // Forgotten, so a retry with the same station is sent again.
                _ipAddress = null;
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }
        }


        #region 事件相关
        private void OnNotificationReceived(object sender, WELSAVONotificationArgs e)
        {
            try
            {
                // Only notifications of this type whose Params are WELSAVOVidDataChangedEventArgs
                // are relayed; any others are ignored without a log.
                if (e.NotificationType == WELSAVONotificationType.FISvStationVidDataChanged)
                {
                    if (e.Params is WELSAVOVidDataChangedEventArgs vidDataChangedEventArgs)
                    {
                        HandleFISvStationVidDataChanged(vidDataChangedEventArgs);
                    }
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        private void HandleFISvStationVidDataChanged(WELSAVOVidDataChangedEventArgs e)
        {
            // The event is raised on the thread that delivers the notification, and an exception
            // from a handler is caught and logged by OnNotificationReceived.
            vStationVidDataChanged?.Invoke(this, e);
        }
        #endregion

        /// <summary>
        /// 测试连接
        /// </summary>
        public bool TestConnection()
        {
            try
            {
                // A service exception is logged and counts as no connection, so the method returns
                // false.
                return _vStationService.TestConnection();
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }
            return false;
        }


        /// <summary>
        /// 上传文件到vStation
        /// </summary>
        /// <param name="filePathList"></param>
        public void UploadFiles(IEnumerable<string> filePathList)
        {
            try
            {
                _vStationService.UploadFiles(filePathList);
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }
        }


        /// <summary>
        /// Forwards to the separate reupload call of the service. As with UploadFiles, a failure is
        /// only logged, so the caller gets no sign of it.
        /// </summary>
        public void ReuploadFiles(IEnumerable<string> filePathList)
        {
            try
            {
                 _vStationService.ReuploadFiles(filePathList);
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }
        }


        /// <summary>
        /// 加载vStation数据
        /// </summary>
        public void LoadvStationDatas()
        {
            try
            {
                _vStationService.LoadvStationDatas();
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }
        }

        /// <summary>
        /// 删除vStation中的数据
        /// </summary>
        /// <param name="filePath"></param>
        public void DeletevStationData(string filePath)
        {
            try
            {
                _vStationService.DeletevStationData(filePath);
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }
        }

        /// <summary>
        /// 关闭vStation
        /// </summary>
        public void ClosevStation()
        {
            try
            {
                // The cache is cleared after disabling, so the next UpdatevStation is forwarded
                // even with the previous values. If DisablevStation throws, the cache is kept.
                _vStationService?.DisablevStation();
                _ipAddress = null;
                _port = null;
                _timeOut = 0;
            }
            catch (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }
        }
        
        /// <summary>
        /// It removes the pool subscription, once only, and does not disable the station. It is
        /// internal, so only code in this assembly can call it.
        /// </summary>
        internal void Dispose()
        {
            if (!_disposed)
            {
                WELSAVONotificationPool.Instance.NotificationReceived -= OnNotificationReceived;
                _disposed = true;
            }
        }
    }
}

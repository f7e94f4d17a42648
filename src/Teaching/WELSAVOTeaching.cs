/*
 * Wraps the teaching service from the JSON-RPC client for student account and capture-data calls,
 * and turns teaching notifications from the shared pool into events. Every public call catches any
 * exception and logs it through WELSAVO.WELSAVOLogInfoNotificated as an error naming the method,
 * returning Unknown or null where a value is expected. State notifications carry an integer that
 * is cast to WELSAVOStudentAccountState, cached and raised as StudentAccountStateChanged, while
 * capture notifications are raised as CaptureDataChanged. The constructor subscribes to the pool,
 * and Dispose unsubscribes after raising ForceLogout if the cached state is Connected.
 */
using MelmeNix.Notification;
using MelmeNix.Lorvizo;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MelmeNix.Teaching
{
    internal class WELSAVOTeaching : IFISTeaching, IDisposable
    {
        private readonly ITeachingService _teachingService;
        private bool _disposed;
        /// <summary>
        /// Last state raised by a notification or by Dispose, starting at Unknown; only Dispose
        /// reads it, and the value StudentLogin returns does not update it.
        /// </summary>
        private WELSAVOStudentAccountState _currentStudentAccountState;

        public event EventHandler<WELSAVOStudentAccountState> StudentAccountStateChanged;
        public event EventHandler<WELSAVOVidDataChangedEventArgs> CaptureDataChanged;

        public WELSAVOTeaching()
        {
            _teachingService = WELSAVOJsonRpcClient.GetService<ITeachingService>();
            _currentStudentAccountState = WELSAVOStudentAccountState.Unknown;
            // The pool singleton is also used by the test and upgrade wrappers, so the switch
            // below picks out only the teaching notification types.
            WELSAVONotificationPool.Instance.NotificationReceived += OnNotificationReceived;
        }
        public void UploadCaptureData(string filePath)
        {
            try
            {
                // Idle is always passed as the starting upload status; a failure is logged, not
                // rethrown, so the caller gets no signal.
                _teachingService.UploadCaptureData(filePath, Lorvizo.WELSAVOUploadStatus.Idle);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }
        public void ReUploadCaptureData(IEnumerable<string> captureDataFilePathList)
        {
            try
            {
                // The whole list goes in one service call, so a failure is logged once for all
                // paths together.
                _teachingService.ReUploadCaptureData(captureDataFilePathList);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }
        public WELSAVOStudentAccountState StudentLogin(string accountName, string password)
        {
            try
            {
                return _teachingService.StudentLogin(accountName, password);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            // Also the result after a logged failure, so callers cannot tell a failed call from
            // the service answering Unknown.
            return WELSAVOStudentAccountState.Unknown;
        }

        public void StudentLogOff()
        {
            try
            {
                _teachingService.StudentLogOff();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        public string GetUniqueCode()
        {
            try
            {
                return _teachingService.GetUniqueCode();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            // null here means the service call threw.
            return null;
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                // A still-connected session is ended locally by raising ForceLogout through the
                // normal state handler, which also updates the cached state, before the
                // subscription is removed.
                if (_currentStudentAccountState == WELSAVOStudentAccountState.Connected)
                {
                    HandleWELSAVOTeachingStudentAccountStateChanged((int)WELSAVOStudentAccountState.ForceLogout);
                }

                // The _disposed flag keeps repeated Dispose calls from unsubscribing twice or
                // raising ForceLogout again.
                WELSAVONotificationPool.Instance.NotificationReceived -= OnNotificationReceived;
                _disposed = true;
            }
        }
        private void OnNotificationReceived(object sender, WELSAVONotificationArgs e)
        {
            try
            {
                switch (e.NotificationType)
                {
                    case WELSAVONotificationType.WELSAVOTeachingStudentAccountStateChanged:

                        // Params is turned into text and parsed, so a boxed int and a numeric
                        // string both work; for example "2" becomes state value 2. Text that does
                        // not parse is dropped, and a null Params throws and is logged below.
                        if (int.TryParse(e.Params.ToString(), out int welsavoStudentAccountStateIntValue))
                        {
                            HandleWELSAVOTeachingStudentAccountStateChanged(welsavoStudentAccountStateIntValue);
                        }
                        break;
                    case WELSAVONotificationType.WELSAVOTeachingCaptureDataChanged:

                        // Only a WELSAVOVidDataChangedEventArgs payload is forwarded; any other
                        // payload, including null, is ignored without logging.
                        if (e.Params is WELSAVOVidDataChangedEventArgs welsavoCaptureDataChangedArgs)
                        {
                            HandleWELSAVOTeachingCaptureDataChanged(welsavoCaptureDataChangedArgs);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        private void HandleWELSAVOTeachingCaptureDataChanged(WELSAVOVidDataChangedEventArgs welsavoCaptureDataChangedArgs)
        {
            CaptureDataChanged?.Invoke(this, welsavoCaptureDataChangedArgs);
        }

        private void HandleWELSAVOTeachingStudentAccountStateChanged(int stateValue)
        {
            // The cast does no range check, so an integer with no matching enum name is still
            // cached and raised.
            WELSAVOStudentAccountState welsavoStudentAccountState = (WELSAVOStudentAccountState)stateValue;
            _currentStudentAccountState = welsavoStudentAccountState;

            StudentAccountStateChanged?.Invoke(this, welsavoStudentAccountState);
        }
        public void DeleteCaptureData(string filePath)
        {
            try
            {
                // Deletion is forwarded by path only; a failure is logged and not reported to the
                // caller.
                _teachingService.DeleteCaptureData(filePath);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }
        public WELSAVOStudentInfo GetCurrentStudentInfo()
        {
            try 
            {
                return _teachingService.GetCurrentStudentInfo();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            // null if the service call threw.
            return null;
        }
    }
}

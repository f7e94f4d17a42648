/*
 * Forwards device test commands to the test service from the JSON-RPC client and turns test
 * notifications from the shared pool into TestStatusChanged and TestFinished events. Every public
 * call catches any exception and logs it through WELSAVO.WELSAVOLogInfoNotificated as an error
 * naming the method, so callers never see a throw, and CreateFISVCloudService returns null
 * instead. The constructor subscribes to the pool and the internal Dispose unsubscribes; until
 * Dispose runs, the instance keeps receiving notifications.
 */
using MelmeNix.Notification;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MelmeNix.Test
{
    internal class WELSAVOTest : IFISTest
    {
        private readonly ITestService _testService;
        private bool _disposed;

        /// <summary>
        /// Raised with the result object taken straight from the notification payload.
        /// </summary>
        public event EventHandler<FISVCloudServiceTestResult> TestStatusChanged;
        public event EventHandler TestFinished;

        public WELSAVOTest()
        {
            // The service proxy is fetched once here, and every call below goes through this same
            // instance.
            _testService = WELSAVOJsonRpcClient.GetService<ITestService>();
            WELSAVONotificationPool.Instance.NotificationReceived += OnNotificationReceived;
        }


        /// <summary>
        /// The returned sequence comes straight from the service; null means the call threw.
        /// </summary>
        public IEnumerable<string> CreateFISVCloudService(string vCloudHost, int vCloudPort)
        {
            try
            {
                // Machine details are read from WELSAVO.UltrasoundMachineInfo at call time; if
                // that object is null, the NullReferenceException is caught and logged like a
                // service error.
                return _testService.CreateVCloudService(vCloudHost, vCloudPort, WELSAVO.UltrasoundMachineInfo.USSoftwareVersion, WELSAVO.UltrasoundMachineInfo.WELSAVOFolder, WELSAVO.UltrasoundMachineInfo.USScreenWidth, WELSAVO.UltrasoundMachineInfo.USScreenHeight, WELSAVO.UltrasoundMachineInfo.DeviceType);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return null;
        }

        private void OnNotificationReceived(object sender, WELSAVONotificationArgs e)
        {
            try
            {
                switch (e.NotificationType)
                {
                    case WELSAVONotificationType.WELSAVOTestStatusChanged:

                        // Params must already be a FISVCloudServiceTestResult object; anything
                        // else, including null, is skipped without logging.
                        if (e.Params is FISVCloudServiceTestResult testResult)
                        {
                            HandleWELSAVOTestStatusChanged(testResult);
                        }
                        break;
                    // No payload is read, so a finished notice raises TestFinished even when
                    // Params is null.
                    case WELSAVONotificationType.WELSAVOTestFinished:
                        HandleWELSAVOTestFinished();
                        break;
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        private void HandleWELSAVOTestStatusChanged(FISVCloudServiceTestResult welsavoVCloudServiceTestResult)
        {
            TestStatusChanged?.Invoke(this, welsavoVCloudServiceTestResult);
        }

        private void HandleWELSAVOTestFinished()
        {
            TestFinished?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Flags and account go to the service unchanged; the method returns nothing, so this class
        /// reports test progress only through its two events.
        /// </summary>
        public void Excute(bool lorvizoEnabled, bool liveVideoEnabled, string deviceAccount)
        {
            try
            {
                _testService.Excute(lorvizoEnabled, liveVideoEnabled, deviceAccount);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        public void SkipCurrentItemTest()
        {
            try
            {
                _testService.SkipCurrentItemTest();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        public void Retry()
        {
            try
            {
                _testService.Retry();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// Stopping and closing are separate service calls; StopTest does not call
        /// CloseVCloudService.
        /// </summary>
        public void StopTest()
        {
            try
            {
                _testService.StopTest();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        public void CloseFISVCloudService()
        {
            try
            {
                _testService.CloseVCloudService();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// Internal, so only code in this assembly can unsubscribe; the flag makes further calls do
        /// nothing.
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

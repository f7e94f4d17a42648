/*
 * Tracks which remote client is connected to the device and runs one after-sales task at a time in
 * response to server push notifications. The constructor gets the RPC service and subscribes to
 * the notification pool. A master-change notification updates ClientId and raises MasterChanged. A
 * maintenance request is handled on a thread-pool task: under a lock it disposes the current task,
 * picks the registered instance whose interface matches the request type, gives it the parameters,
 * initialises it, announces it and executes it. Dispose disposes the task, reports a disconnect if
 * a client was recorded, and removes the subscription.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MelmeNix.Notification;

namespace MelmeNix.AfterSales
{
    /// <summary>
    /// Fis售后类
    /// </summary>
    internal class WELSAVOAfterSales : IFISAfterSales, IDisposable
    {
        /// <summary>
        /// Each maintenance request runs on its own thread-pool task, so this lock makes requests
        /// take turns through the dispose, select, init and execute steps on CurrentTask.
        /// </summary>
        private readonly object _locker = new object();
        /// <summary>
        /// Obtained once in the constructor; in this class it is used only by ForceDisconnect.
        /// </summary>
        private readonly IAfterSalesService _afterSalesService;
        /// <summary>
        /// Lets Dispose run its body once; a second call neither raises MasterChanged again nor
        /// removes the handler again.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// 客户ID
        /// </summary>
        public string ClientId { get; private set; }

        /// <summary>
        /// 客户变更事件
        /// </summary>
        public event EventHandler<WELSAVOMasterInfo> MasterChanged;

        /// <summary>
        /// 当前任务改变事件
        /// </summary>
        public event EventHandler<WELSAVOAfterSalesTask> CurrentTaskChanged;

        /// <summary>
        /// 当前任务
        /// </summary>
        public WELSAVOAfterSalesTask CurrentTask { get; private set; }

        /// <summary>
        /// WELSAVOAfterSales
        /// </summary>
        public WELSAVOAfterSales()
        {
            _afterSalesService = WELSAVOJsonRpcClient.GetService<IAfterSalesService>();
            // The pool holds this handler until Dispose removes it, so notifications keep arriving
            // until then.
            WELSAVONotificationPool.Instance.NotificationReceived += OnNotificationReceived;
        }

        /// <summary>
        /// 处理态服务器推送通知事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNotificationReceived(object sender, WELSAVONotificationArgs e)
        {
            // Errors from master-change handling are logged here rather than reaching the code
            // that raised the notification.
            try
            {
                switch (e.NotificationType)
                {
                    case WELSAVONotificationType.WELSAVOAfterSalesMasterChanged:
                        HandleWELSAVOAfterSalesMasterChanged(e);
                        break;
                    //售后任务到达，创建task
                    case WELSAVONotificationType.WELSAVOAfterSalesRemoteMaintenanceRequestArrived:
                        // A request whose Params is not a WELSAVORemoteMaintenanceInfo is dropped
                        // without a log entry.
                        if (e.Params is WELSAVORemoteMaintenanceInfo welsavoRemoteMaintenanceInfo)
                        {
                            // Handling moves off the notifying thread, so a long Execute does not
                            // hold up other notifications, including the progress and cancel
                            // notifications the task listens for. The outer catch cannot see
                            // exceptions thrown in here, so this block has its own.
                            Task.Run(() =>
                            {
                                try
                                {
                                    HandleWELSAVOAfterSalesRemoteMaintenanceRequestArrived(welsavoRemoteMaintenanceInfo);
                                }
                                catch (Exception ex)
                                {
                                    WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"HandleWELSAVOAfterSalesRemoteMaintenanceRequestArrived Error：{ex}"));
                                }
                            });
                        }
                        break;
                    // Progress, transfer and cancel notifications are not handled here; each task
                    // instance receives them through its own subscription.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// 处理售后任务到达，创建task
        /// </summary>
        /// <param name="welsavoRemoteMaintenanceInfo"></param>
        private void HandleWELSAVOAfterSalesRemoteMaintenanceRequestArrived(WELSAVORemoteMaintenanceInfo welsavoRemoteMaintenanceInfo)
        {
            lock (_locker)
            {
                //取消之前的Task
                CurrentTask?.Dispose();

                // The previous task is disposed before selection. Instances are reused, so if the
                // same one is picked again, Dispose removes its handler and Init adds it back,
                // keeping one subscription. If AfterSalesCommands is null, FirstOrDefault throws
                // ArgumentNullException. That exception, or a failed cast when a matching instance
                // does not derive from WELSAVOAfterSalesTask, ends up in the catch inside
                // Task.Run.
                switch (welsavoRemoteMaintenanceInfo.RemoteMaintenanceType)
                {
                    case WELSAVORemoteMaintenanceType.GetLog:
                        // FirstOrDefault returns the first registered instance implementing the
                        // interface, or null if none does. The task then stays null and all steps
                        // after the switch except the change event are skipped.
                        CurrentTask = (WELSAVOAfterSalesTask)WELSAVOAfterSalesTaskLibrary.AfterSalesCommands.FirstOrDefault(x => x is IGetLogTask);
                        break;
                    case WELSAVORemoteMaintenanceType.PushPatch:
                        CurrentTask = (WELSAVOAfterSalesTask)WELSAVOAfterSalesTaskLibrary.AfterSalesCommands.FirstOrDefault(x => x is IPushPatchTask);
                        break;
                    case WELSAVORemoteMaintenanceType.RunExecuteApi:
                        CurrentTask = (WELSAVOAfterSalesTask)WELSAVOAfterSalesTaskLibrary.AfterSalesCommands.FirstOrDefault(x => x is IRunExecuteApiTask);
                        break;
                    case WELSAVORemoteMaintenanceType.ExecuteProbeApplication:
                        CurrentTask = (WELSAVOAfterSalesTask)WELSAVOAfterSalesTaskLibrary.AfterSalesCommands.FirstOrDefault(x => x is IExecuteProbeApplicationTask);
                        break;
                    case WELSAVORemoteMaintenanceType.GetDeviceScreenShot:
                        CurrentTask = (WELSAVOAfterSalesTask)WELSAVOAfterSalesTaskLibrary.AfterSalesCommands.FirstOrDefault(x => x is IGetDeviceScreenShotTask);
                        break;
                    case WELSAVORemoteMaintenanceType.ExecuteProbeApplicationSetting:
                        CurrentTask = (WELSAVOAfterSalesTask)WELSAVOAfterSalesTaskLibrary.AfterSalesCommands.FirstOrDefault(x => x is IExecuteProbeApplicationSettingTask);
                        break;
                    case WELSAVORemoteMaintenanceType.ExecuteSystemSetting:
                        CurrentTask = (WELSAVOAfterSalesTask)WELSAVOAfterSalesTaskLibrary.AfterSalesCommands.FirstOrDefault(x => x is IExecuteSystemSettingTask);
                        break;
                    case WELSAVORemoteMaintenanceType.ExecutePrinterSetting:
                        CurrentTask = (WELSAVOAfterSalesTask)WELSAVOAfterSalesTaskLibrary.AfterSalesCommands.FirstOrDefault(x => x is IExecutePrinterSettingTask);
                        break;
                    case WELSAVORemoteMaintenanceType.UpdateMonitorRGB:
                        CurrentTask = (WELSAVOAfterSalesTask)WELSAVOAfterSalesTaskLibrary.AfterSalesCommands.FirstOrDefault(x => x is IUpdateMonitorRGBTask);
                        break;
                    default:
                        // An unknown request type leaves no current task, but CurrentTaskChanged
                        // is still raised with null.
                        CurrentTask = null;
                        break;
                }
                // Parameters are set before Init; Init does not touch them.
                CurrentTask?.SetParameters(welsavoRemoteMaintenanceInfo.Parameters);
                CurrentTask?.Init();
                // The event is raised before execution so subscribers can attach to the task's
                // events first. ExcuteTask runs Execute on this thread while the lock is held, so
                // the next request waits until Execute returns.
                OnCurrentTaskChanged(CurrentTask);
                CurrentTask?.ExcuteTask();
            }
        }

        /// <summary>
        /// 处理售后客户端变更
        /// </summary>
        /// <param name="e"></param>
        private void HandleWELSAVOAfterSalesMasterChanged(WELSAVONotificationArgs e)
        {
            try
            {
                // A null payload means no client is connected. The running task is disposed, which
                // cancels it if it is still executing or transferring. A non-null payload of
                // another type changes nothing.
                if (e.Params == null)//无客户端连接当前设备
                {
                    //客户端断开连接,则取消当前的任务
                    CurrentTask?.Dispose();

                    ClientId = null;
                    MasterChanged?.Invoke(this, null);
                }
                else if (e.Params is WELSAVOMasterInfo masterInfo)
                {
                    // The client's UserId becomes ClientId.
                    ClientId = masterInfo.UserId;
                    MasterChanged?.Invoke(this, masterInfo);
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"WELSAVOAfterSales HandleWELSAVOAfterSalesMasterChanged Error:{ex}"));
            }
        }

        /// <summary>
        /// 触发当前任务变更
        /// </summary>
        /// <param name="currentTask"></param>
        private void OnCurrentTaskChanged(WELSAVOAfterSalesTask currentTask)
        {
            // Handlers run on the caller's thread; for maintenance requests that is inside the
            // lock.
            CurrentTaskChanged?.Invoke(this, currentTask);
        }

        /// <summary>
        /// 强行断开连接（仅在False Master情况下生效）
        /// </summary>
        public void ForceDisconnect()
        {
            try
            {
                // A failure is logged and not rethrown, so the caller cannot tell whether the
                // disconnect was sent.
                _afterSalesService.ForceDisconnect();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                CurrentTask?.Dispose();
                // MasterChanged is raised before ClientId is cleared, so handlers reading ClientId
                // still see the old id.
                if (ClientId != null)
                {
                    MasterChanged?.Invoke(this, null);
                    ClientId = null;
                }
                WELSAVONotificationPool.Instance.NotificationReceived -= OnNotificationReceived;
                _disposed = true;
            }
        }
    }
}

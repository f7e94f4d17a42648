/*
 * Base class for one remote-maintenance job. The host calls SetParameters, Init, then ExcuteTask,
 * and a subclass supplies Execute plus hooks for transfer progress, transfer results and
 * cancellation. Init creates a fresh cancellation source, subscribes to the notification pool and
 * resets state. From then on, server notifications for progress, cancellation, download and upload
 * progress, and transfer results are routed to UpdateProgressInfo, Cancel or the abstract hooks.
 * The upload and download helpers call the RPC service and use flags so that one upload and one
 * download run at a time. Dispose cancels work still in flight and unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using MelmeNix.Notification;

namespace MelmeNix.AfterSales
{
    /// <summary>
    /// 售后任务基类
    /// </summary>
    public abstract class WELSAVOAfterSalesTask : IFISAfterSalesTask, IDisposable
    {
        /// <summary>
        /// Backing field for Status; written only through the setter so that changes raise
        /// CommandStatusChanged.
        /// </summary>
        private AfterSalesCommandStatus _commandStatus;
        private double _progressPercent;
        /// <summary>
        /// Null until Init. A helper called before Init throws inside its try, and the error is
        /// logged.
        /// </summary>
        private IAfterSalesService _afterSalesService;
        /// <summary>
        /// Set when a download starts. It is cleared by the download result notification, by
        /// CancelDownload, or when starting the download throws. Dispose checks it.
        /// </summary>
        private bool _isDownloading;
        /// <summary>
        /// Upload counterpart of _isDownloading, cleared in the same three ways.
        /// </summary>
        private bool _isUploading;

        /// <summary>
        /// 当前是否正在执行
        /// </summary>
        protected bool IsExcuting { get; set; }

        /// <summary>
        /// CancellationTokenSource，取消会使Token随之取消
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; private set; }

        /// <summary>
        /// 请求信息
        /// </summary>
        public string RequestMessage { get; set; }

        /// <summary>
        /// 结果信息
        /// </summary>
        public string ResultMessage { get; set; }

        /// <summary>
        /// 是否需要重启
        /// </summary>
        public bool NeedRestart { get; set; }

        /// <summary>
        /// 重启信息
        /// </summary>
        public string RestartInfo { get; set; }

        /// <summary>
        /// 售后类型
        /// </summary>
        public WELSAVORemoteMaintenanceType Type { get; }

        /// <summary>
        /// 售后任务状态
        /// </summary>
        public AfterSalesCommandStatus Status 
        {
            get 
            {
                return _commandStatus;
            }
            set 
            {
                // The event fires only on a real change. Cancel, for example, moves through
                // Cancelling and then Cancelled and raises two events.
                if (_commandStatus != value)
                {
                    _commandStatus = value;
                    CommandStatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 进度
        /// </summary>
        public double ProgressPercent
        {
            get
            {
                return _progressPercent;
            }
            set
            {
                // A new value of 1 or more first sets Status to RequestSuccess, then raises
                // ProgressChanged, so status listeners hear of success before progress listeners.
                // Setting 0.5 raises only ProgressChanged.
                if (!Equals(_progressPercent, value))
                {
                    _progressPercent = value;
                    if (_progressPercent >= 1)
                    {
                        Status = AfterSalesCommandStatus.RequestSuccess;
                    }
                    ProgressChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 详细类型
        /// </summary>
        public WELSAVODetailType DetailType { get; private set; }

        /// <summary>
        /// 进度状态
        /// </summary>
        public WELSAVOProgressStatus ProgressStatus { get; private set; }

        /// <summary>
        /// 后台传递过来的参数
        /// </summary>
        public IEnumerable<WELSAVOAdditionParameter> WELSAVOAdditionParameters { get; private set; }

        /// <summary>
        /// 售后任务状态发生变化通知事件
        /// </summary>
        public event EventHandler CommandStatusChanged;
        
        /// <summary>
        /// 售后任务进度发生变化通知事件
        /// </summary>
        public event EventHandler ProgressChanged;

        /// <summary>
        /// WELSAVOAfterSalesTask
        /// </summary>
        /// <param name="type">售后类型</param>
        public WELSAVOAfterSalesTask(WELSAVORemoteMaintenanceType type)
        {
            // Type is fixed for the instance; everything else keeps default values until Init.
            Type = type;
        }

        /// <summary>
        /// 初始化Task
        /// </summary>
        internal void Init()
        {
            try
            {
                // A fresh source for each run, so a cancellation from an earlier run of this
                // reused instance does not carry over.
                CancellationTokenSource = new CancellationTokenSource();
                
                _afterSalesService = WELSAVOJsonRpcClient.GetService<IAfterSalesService>();
                // Pairs with the removal in Dispose; calling Init twice without Dispose in between
                // would register twice and handle every notification twice.
                WELSAVONotificationPool.Instance.NotificationReceived += OnNotificationReceived;

                RequestMessage = null;
                ResultMessage = null;
                _isDownloading = false;
                _isUploading = false;
                NeedRestart = false;
                RestartInfo = null;
                // Resetting to 0 raises ProgressChanged only if the previous run left a nonzero
                // value; the Status reset below likewise raises its event only on change.
                ProgressPercent = 0;
                ProgressStatus = WELSAVOProgressStatus.Progressing;
                DetailType = WELSAVODetailType.Success;
                Status = AfterSalesCommandStatus.None;
            }
            catch (Exception ex)
            {
                // A failure is only logged, so the task may be left partly initialised.
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"WELSAVOAfterSaleTask Init Error:{ex}"));
            }
        }

        /// <summary>
        /// 开始执行指令
        /// </summary>
        internal void ExcuteTask()
        {
            // The flag is set before Execute, so a Dispose during or after execution goes through
            // Cancel. In this class only Cancel clears it.
            IsExcuting = true;
            Execute();
        }

        /// <summary>
        /// 处理Master服务器的通知事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNotificationReceived(object sender, WELSAVONotificationArgs e)
        {
            // Runs on whatever thread raised the notification, which may differ from the thread
            // running Execute.
            try
            {
                switch (e.NotificationType)
                {
                    case WELSAVONotificationType.WELSAVOAfterSalesProcessChanged://售后进度改变
                        // A payload of another type is ignored.
                        if (e.Params is WELSAVOProcessInfo process)
                        {
                            HandleWELSAVOAfterSalesProcessChanged(process);
                        }
                        break;
                    // Progress payloads are parsed with the invariant culture, so "0.5" parses the
                    // same on any device locale. NumberStyles.Float allows a sign and an exponent
                    // but not thousands separators. A payload that does not parse is dropped
                    // silently.
                    case WELSAVONotificationType.WELSAVOAfterSalesDownloadProgressChanged://下载进度回报
                        // e.Params.ToString() throws when Params is null, and the outer catch only
                        // logs it.
                        if (double.TryParse(e.Params.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double downloadProgress))
                        {
                            OnDownloadProgressChanged(downloadProgress);
                        }
                        break;
                    case WELSAVONotificationType.WELSAVOAfterSalesUploadProgressChanged://上传进度回报
                        if (double.TryParse(e.Params.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double uploadProgress))
                        {
                            OnUploadProgressChanged(uploadProgress);
                        }
                        break;
                    case WELSAVONotificationType.WELSAVOAfterSalesDownloadResultRaised://下载文件结果
                        // Uses the current culture. An integer of 1 means success and any other
                        // integer means failure. A non-integer payload is ignored, so
                        // _isDownloading stays set.
                        if (int.TryParse(e.Params.ToString(), out int downloadResult))
                        {
                            HandleWELSAVOAfterSalesDownloadResultRaised(downloadResult);
                        }
                        break;
                    case WELSAVONotificationType.WELSAVOAfterSalesUploadResultRaised://上传文件结果
                        HandleWELSAVOAfterSalesUploadResultRaised(e);
                        break;
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：WELSAVOAfterSalesTask OnNotificationReceived Error:{ex}"));
            }
        }

        /// <summary>
        /// 处理售后进度改变
        /// </summary>
        /// <param name="welsavoProcessInfo"></param>
        private void HandleWELSAVOAfterSalesProcessChanged(WELSAVOProcessInfo welsavoProcessInfo)
        {
            // A server-side cancel calls Cancel with true so the subclass knows the server started
            // it; any other status just updates progress.
            if (welsavoProcessInfo.Status == WELSAVOProgressStatus.Canceled)
            {
                Cancel(true);
            }
            else
            {
                UpdateProgressInfo(welsavoProcessInfo);
            }
        }

        /// <summary>
        /// 处理下载文件结果
        /// </summary>
        /// <param name="downloadResult"></param>
        private void HandleWELSAVOAfterSalesDownloadResultRaised(int downloadResult)
        {
            // The flag is cleared before the hook so the hook can start another download.
            _isDownloading = false;
            OnDownloadResultRaised(downloadResult == 1);
        }

        /// <summary>
        /// 处理上传文件结果
        /// </summary>
        /// <param name="e"></param>
        private void HandleWELSAVOAfterSalesUploadResultRaised(WELSAVONotificationArgs e)
        {
            _isUploading = false;
            // An integer payload means failure with an empty token. Anything else counts as
            // success and its text is the file token: "-1" is a failure and "abc" succeeds with
            // token "abc". A null payload fails TryParse and so counts as success with a null
            // token.
            if (int.TryParse(e.Params?.ToString(), out int _))
            {
                OnUploadResultRaised(false, string.Empty);
            }
            else
            {
                OnUploadResultRaised(true, e.Params?.ToString());
            }
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="parameters"></param>
        public void SetParameters(IEnumerable<WELSAVOAdditionParameter> parameters)
        {
            try
            {
                // Stores the reference as given; it is read later by the subclass, and null is
                // accepted.
                WELSAVOAdditionParameters = parameters;
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="fromRemoteService">来自Master服务器的通知</param>
        public void Cancel(bool fromRemoteService)
        {
            try
            {
                // Order matters: Cancelling is announced, the token is cancelled so code watching
                // it in Execute can stop, transfers are stopped, the subclass hook runs, and only
                // then is Cancelled announced. CancellationTokenSource.Cancel runs registered
                // callbacks synchronously on this thread. If a step throws, the later steps are
                // skipped and the error is logged.
                Status = AfterSalesCommandStatus.Cancelling;
                CancellationTokenSource.Cancel();

                CancelDownload();
                CancelUpload();
                OnCancel(fromRemoteService);
                
                IsExcuting = false;
                Status = AfterSalesCommandStatus.Cancelled;
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// 执行
        /// </summary>
        public abstract void Execute();

        /// <summary>
        /// 下载进度发生变化
        /// </summary>
        /// <param name="downloadProgress">下载进度</param>
        protected abstract void OnDownloadProgressChanged(double downloadProgress);

        /// <summary>
        /// 上传进度发生变化
        /// </summary>
        /// <param name="uploadProgress">上传进度</param>
        protected abstract void OnUploadProgressChanged(double uploadProgress);

        /// <summary>
        /// 下载结果返回
        /// </summary>
        /// <param name="isSuccess">下载是否成功</param>
        protected abstract void OnDownloadResultRaised(bool isSuccess);

        /// <summary>
        /// 上传结果返回
        /// </summary>
        /// <param name="isSuccess">上传是否成功</param>
        /// <param name="fileToken">文件Token</param>
        protected abstract void OnUploadResultRaised(bool isSuccess, string fileToken);

        /// <summary>
        /// 取消售后流程时的响应
        /// </summary>
        ///  <param name="fromRemoteService">来自Master服务器的通知</param>
        protected abstract void OnCancel(bool fromRemoteService);

        /// <summary>
        /// 更新进度信息
        /// </summary>
        /// <param name="processInfo">进度信息</param>
        protected void UpdateProgressInfo(WELSAVOProcessInfo processInfo)
        {
            try
            {
                if (processInfo == null)
                {
                    return;
                }
                // DetailType and ProgressStatus are recorded for every status. Percent changes
                // only for Progressing, taking the server value, and Finished, forced to 1, which
                // marks success through the ProgressPercent setter. A Finished report with Percent
                // 0.9 therefore still yields 1; other statuses leave the percent unchanged.
                DetailType = processInfo.DetailType;
                ProgressStatus = processInfo.Status;

                switch (processInfo.Status)
                {
                    case WELSAVOProgressStatus.Progressing:
                        ProgressPercent = processInfo.Percent;
                        break;
                    case WELSAVOProgressStatus.Finished:
                        ProgressPercent = 1;
                        break;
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
        /// 上传文件
        /// </summary>
        /// <param name="filePath">要上传的文件路径</param>
        protected void UploadFile(string filePath)
        {
            try
            {
                // A second upload while one is running returns silently without starting anything.
                if (_isUploading)
                {
                    return;
                }
                _isUploading = true;
                _afterSalesService.UploadFile(filePath);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
                // Clearing the flag after a failed start lets a later call try again.
                _isUploading = false;
            }
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="fileToken">要下载的文件Token</param>
        /// <param name="filePath">下载存储路径</param>
        protected void DownloadFile(string fileToken, string filePath)
        {
            try
            {
                // DownloadFile and DownloadLargeFile share _isDownloading, so a download started
                // by either blocks both until its result arrives or it is cancelled.
                if (_isDownloading)
                {
                    return;
                }
                _isDownloading = true;
                
                _afterSalesService.DownloadFile(fileToken, filePath);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
                _isDownloading = false;
            }
        }

        /// <summary>
        /// 下载大文件
        /// </summary>
        /// <param name="fileTokenList">文件列表</param>
        /// <param name="filePath">下载存储路径</param>
        protected void DownloadLargeFile(List<string> fileTokenList, string filePath)
        {
            try
            {
                if (_isDownloading)
                {
                    return;
                }
                _isDownloading = true;

                _afterSalesService.DownloadLargeFile(fileTokenList, filePath);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
                _isDownloading = false;
            }
        }

        /// <summary>
        /// 取消上传
        /// </summary>
        protected void CancelUpload()
        {
            try
            {
                //取消上传的进度
                if (_isUploading)
                {
                    // The flag is cleared only after StopUpload returns; if StopUpload throws, the
                    // flag stays set.
                    _afterSalesService.StopUpload();
                    _isUploading = false;
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// 取消下载
        /// </summary>
        protected void CancelDownload()
        {
            try
            {
                //取消下载的进度
                if (_isDownloading)
                {
                    // As in CancelUpload, the flag stays set if StopDownload throws.
                    _afterSalesService.StopDownload();
                    _isDownloading = false;
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// 发送售后进度到服务器
        /// </summary>
        /// <param name="welsavoProcessResult">进度返回类</param>
        public void SendProcessResultToServer(WELSAVOProcessResult welsavoProcessResult)
        {
            try
            {
                // Failures are logged and not reported to the caller.
                _afterSalesService.SendProcessResultToServer(welsavoProcessResult);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }    
        }

        /// <summary>
        /// 发送售后结果到服务器
        /// </summary>
        /// <param name="welsavoRemoteMaintenanceResult">售后结果类</param>
        public void SendRemoteMaintenanceResultToServer(WELSAVORemoteMaintenanceResult welsavoRemoteMaintenanceResult)
        {
            try
            {
                // Failures are logged and not reported to the caller, as with progress results.
                _afterSalesService.SendRemoteMaintenanceResultToServer(welsavoRemoteMaintenanceResult);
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
            // Cancel runs with false, marking the cancel as local. IsExcuting stays true after
            // Execute returns unless Cancel or a subclass clears it, so a task that has run is
            // normally cancelled here.
            if (IsExcuting || _isUploading || _isDownloading)
            {
                Cancel(false);
            }
            // Runs even if Init never did; removing a handler that was never added has no effect.
            WELSAVONotificationPool.Instance.NotificationReceived -= OnNotificationReceived;
        }

    }
}

/*
 * Wraps a remote scan-data service reached through a JSON-RPC client proxy. Each public operation
 * forwards to that proxy inside a try/catch. On an exception it logs through
 * WELSAVO.WELSAVOLogInfoNotificated and returns a fallback (null, false or an empty list) instead
 * of throwing. The constructor subscribes to the shared notification pool, and scan-data-changed
 * notifications whose Params were already converted are re-raised as WELSAVOScanDataChanged until
 * Dispose unsubscribes. GetReportImages adds a one-call-at-a-time guard and, for older servers, a
 * polling retry.
 */
using System.Reflection;
using MelmeNix.Notification;

namespace MelmeNix.Lorvizo
{
    /// <summary>
    /// From construction until Dispose, the pool's event holds a reference to this instance and
    /// keeps calling it, so each instance no longer in use should be disposed.
    /// </summary>
    internal class WELSAVOLorvizo : IFISLorvizo, IDisposable
    {
        private readonly ILorvizoService _lorvizoService;

        public event EventHandler<WELSAVOVidDataChangedEventArgs>? WELSAVOScanDataChanged;

        public WELSAVOLorvizo()
        {
            // The proxy is fetched once and shared by every method below, and each method catches
            // whatever exception the proxy throws.
            _lorvizoService = WELSAVOJsonRpcClient.GetService<ILorvizoService>();
            // Handlers run only while a drain loop started by WELSAVONotificationPool.Initialize
            // is running, and they run on that loop's thread.
            WELSAVONotificationPool.Instance.NotificationReceived += OnNotificationReceived;
        }

        public string? UploadScanData(string? patientId, string? examId, string? workOrderId, string filePath, Vid.WELSAVOVidType welsavoVidType, string? description,
            WELSAVOPatientScanInfo? welsavoPatientInfo,
            WELSAVOMeasuredResults? welsavoMeasuredResults = null,
            WELSAVOCommentResults? welsavoCommentResult = null)
        {
            try
            {
                // The caller's arguments are forwarded with a fixed null after the patient info
                // and a fixed false at the end, so callers of this wrapper cannot set either
                // value.
                return _lorvizoService.UploadScanData(patientId, examId, workOrderId, filePath, welsavoVidType, description, welsavoPatientInfo, null, welsavoMeasuredResults, welsavoCommentResult, false);
            }
            catch (Exception ex)
            {
                // The log text names the declaring type and method through reflection and embeds
                // the full exception text; the null return cannot be told apart from a service
                // that itself returned null.
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod()!.DeclaringType!.Name}.{MethodBase.GetCurrentMethod()!.Name}, 错误信息：{ex}"));
                return null;
            }
        }
        
        public void ReUploadScanData(IEnumerable<string> welsavoVidDataFilePathList)
        {
            try
            {
                // Failures are only logged, and the caller gets no sign that the call did not
                // reach the service.
                _lorvizoService.ReUploadScanData(welsavoVidDataFilePathList);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod()!.DeclaringType!.Name}.{MethodBase.GetCurrentMethod()!.Name}, 错误信息：{ex}"));
            }
        }
        
        public void DeleteScanData(string filePath)
        {
            try
            {
                _lorvizoService.DeleteScanData(filePath);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod()!.DeclaringType!.Name}.{MethodBase.GetCurrentMethod()!.Name}, 错误信息：{ex}"));
            }
        }

        public IEnumerable<WELSAVOVidData>? LoadFailedScanDatas()
        {
            try
            {
                return _lorvizoService.LoadFailedScanDatas();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod()!.DeclaringType!.Name}.{MethodBase.GetCurrentMethod()!.Name}, 错误信息：{ex}"));
            }

            // Reached only after the catch block, so null means the call threw; a successful call
            // returns the service's value unchanged.
            return null;
        }
        
        public void ClearExamRecorderCache()
        {
            try
            {
                _lorvizoService.ClearExamRecorderCache();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod()!.DeclaringType!.Name}.{MethodBase.GetCurrentMethod()!.Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// Set only by GetReportImages for the length of one call; a call that finds it set returns
        /// null at once instead of waiting.
        /// </summary>
        private bool _isBusy;
        private bool _disposed;

        public void Dispose()
        {
            if (!_disposed)
            {
                // Only detaches from the pool and leaves the service proxy as it is; the flag
                // makes a second Dispose do nothing.
                WELSAVONotificationPool.Instance.NotificationReceived -= OnNotificationReceived;
                _disposed = true;
            }
        }

        /// <summary>
        /// Runs on the pool's background task, so WELSAVOScanDataChanged subscribers are raised off the
        /// caller's thread.
        /// </summary>
        private void OnNotificationReceived(object? sender, WELSAVONotificationArgs e)
        {
            try
            {
                if (e.NotificationType == WELSAVONotificationType.WELSAVOLorvizoScanDataChanged)
                {
                    // The type test also drops notifications whose Params stayed raw because
                    // WELSAVONotificationService could not convert them.
                    if (e.Params is WELSAVOVidDataChangedEventArgs welsavoScanDataChangedEventArgs)
                    {
                        HandleWELSAVOLorvizoScanDataChanged(welsavoScanDataChangedEventArgs);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from a WELSAVOScanDataChanged handler stops here and never reaches
                // the pool loop; because multicast invocation stops at the first handler that
                // throws, later handlers miss that notification.
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod()!.DeclaringType!.Name}.{MethodBase.GetCurrentMethod()!.Name}, 错误信息：{ex}"));
            }
        }

        private void HandleWELSAVOLorvizoScanDataChanged(WELSAVOVidDataChangedEventArgs welsavoScanDataChangedEventArgs)
        {
            WELSAVOScanDataChanged?.Invoke(this, welsavoScanDataChangedEventArgs);
        }

        public bool FinishvCloudExam(string examId)
        {
            try
            {
                // A return of false covers both a service answer of false and a thrown exception.
                return _lorvizoService.FinishvCloudExam(examId);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod()!.DeclaringType!.Name}.{MethodBase.GetCurrentMethod()!.Name}, 错误信息：{ex}"));
                return false;
            }
        }

        public List<FISvCloudExamInfo> GetvCloudExamList()
        {
            try
            {
                return _lorvizoService.GetvCloudExamList();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod()!.DeclaringType!.Name}.{MethodBase.GetCurrentMethod()!.Name}, 错误信息：{ex}"));
                // An empty list on failure lets callers enumerate without a null check, but it
                // looks the same as having no exams.
                return new List<FISvCloudExamInfo>();
            }
        }

        public bool UpdateExamPairInfo(List<WELSAVOExamPairInfo> examPairInfos)
        {
            try
            {
                // Null or empty input returns false before any remote call is made, the same value
                // a failed call returns.
                if (examPairInfos == null || examPairInfos.Count == 0)
                {
                    return false;
                }

                return _lorvizoService.UpdateExamPairInfo(examPairInfos);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod()!.DeclaringType!.Name}.{MethodBase.GetCurrentMethod()!.Name}, 错误信息：{ex}"));
                return false;
            }
        }

        public List<WELSAVOReportImageInfo>? GetReportImages(string patientId, string? examId)
        {
            // This check sits before the try, so the early return leaves the running call's flag
            // alone.
            if (_isBusy)
            {
                return null;
            }

            try
            {
                _isBusy = true;

                // On an older server an empty answer is asked again: up to 10 attempts with a 1500
                // ms sleep after each miss, the last one included, which blocks the calling thread
                // for about 10 × 1500 = 15000 ms before giving up.
                if (WELSAVO.IsConnectWithOldServer)
                {
                    const int failedCountMax = 10;
                    const int retryIntervalMs = 1500;

                    for (int i = 0; i < failedCountMax; i++)
                    {
                        var reportImages = _lorvizoService.GetReportImages(patientId, examId);

                        // Null and an empty list both count as a miss.
                        if (reportImages != null && reportImages.Any())
                        {
                            return reportImages;
                        }

                        Thread.Sleep(retryIntervalMs);
                    }
                }
                else
                {
                    var reportImages = _lorvizoService.GetReportImages(patientId, examId);

                    if (reportImages != null && reportImages.Any())
                    {
                        return reportImages;
                    }
                }

                // An empty list means every attempt came back empty, while null means another call
                // was running or an exception was logged.
                return new List<WELSAVOReportImageInfo>();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod()!.DeclaringType!.Name}.{MethodBase.GetCurrentMethod()!.Name}, 错误信息：{ex}"));
                return null;
            }
            finally
            {
                // Runs on every exit from the try, including the returns inside the loop, so the
                // guard is cleared after each real attempt.
                _isBusy = false;
            }
        }
    }

    public class WELSAVOReportImageInfo
    {
        /// <summary>
        /// Stores the given list reference itself, so later changes to that list show through
        /// ReportImages.
        /// </summary>
        public WELSAVOReportImageInfo(List<byte[]> reportImages, string? shareUrl)
        {
            ReportImages = reportImages;
            ShareUrl = shareUrl;
        }

        /// <summary>
        /// 报告
        /// list表示图片张数，byte[]表示图片数据
        /// </summary>
        public List<byte[]> ReportImages { get; set; }

        /// <summary>
        /// 分享链接
        /// </summary>
        public string? ShareUrl { get; set; }
    }

    public class FISvCloudExamInfo
    {
        public FISvCloudExamInfo(WELSAVOPatientScanInfo patientScanInfo, WELSAVOExamPairInfo examPairInfo, WELSAVORecordStatus? recordStatus)
        {
            PatientScanInfo = patientScanInfo;
            ExamPairInfo = examPairInfo;
            RecordStatus = recordStatus;
        }

        public WELSAVOPatientScanInfo? PatientScanInfo { get; set; }

        public WELSAVOExamPairInfo? ExamPairInfo { get; set; }

        public WELSAVORecordStatus? RecordStatus { get; set; }
    }

    public class WELSAVOVidDataChangedEventArgs
    {
        /// <summary>
        /// System.Text.Json builds this type through this constructor and matches each parameter to
        /// a property by name, ignoring case; renaming a parameter so it no longer matches its
        /// property makes that deserialization throw.
        /// </summary>
        public WELSAVOVidDataChangedEventArgs(WELSAVOVidDataChangeType changeType, WELSAVOVidData welsavoVidData)
        {
            ChangeType = changeType;
            WELSAVOVidData = welsavoVidData;
        }

        public WELSAVOVidDataChangeType ChangeType { get; }

        public WELSAVOVidData WELSAVOVidData { get; }
    }
}

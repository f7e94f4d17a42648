/*
 * Drives package download and upgrade through the upgrader service from the JSON-RPC client;
 * results arrive as pool notifications, not as return values. An upgrade, forced by notification
 * or started by UpgradetheLatestWELSAVOPackage, sets _isUpgrading, makes a new
 * CancellationTokenSource, clears old files and downloads the zip to _packagePath. A progress
 * notice of 2 then extracts the zip into _packageDirectoryPath and raises ReadyToUpgrade with the
 * folder for the current platform. A plain DownloadPackage call sets only _isDownloading and ends
 * with DownloadFinished or DownloadFailed. A notice of 2, 3 or 4 clears both flags, and Dispose
 * unsubscribes and cancels.
 */
using MelmeNix.Helper;
using MelmeNix.Notification;
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;

namespace MelmeNix.Upgrade
{
    internal class WELSAVOUpgrader : IFISUpgrader, IDisposable
    {
        private readonly IUpgraderService _upgraderService;
        /// <summary>
        /// Path given to the latest DownloadPackage call; checked for existence when a plain
        /// download, not an upgrade, completes.
        /// </summary>
        private string _downloadPackagePath;
        private string _packagePath;
        /// <summary>
        /// Only ever deleted, by ClearDownloadCache; this class never writes it.
        /// </summary>
        private string _tempPackagePath;
        /// <summary>
        /// Extraction target; UpgradeWELSAVOPackage expects a Windows or Android subfolder inside
        /// it, named after the WELSAVOPlatform value.
        /// </summary>
        private string _packageDirectoryPath;
        /// <summary>
        /// Replaced at the start of each upgrade and only polled through IsCancellationRequested.
        /// Its token is never handed to the service, so Cancel also calls StopDownload. It stays
        /// null until the first upgrade starts.
        /// </summary>
        private CancellationTokenSource _upgradeCTS;
        /// <summary>
        /// Together the two flags give the mode: _isDownloading alone means a plain DownloadPackage
        /// call, and both set means an upgrade's download.
        /// </summary>
        private bool _isUpgrading;
        private bool _isDownloading;
        private bool _disposed;

        /// <summary>
        /// Internal event carrying the extracted platform folder path, raised only after that
        /// folder has been checked to exist.
        /// </summary>
        internal event EventHandler<string> ReadyToUpgrade;
        public event EventHandler<double> DownloadProgressChanged;
        public event EventHandler<WELSAVOUpgradeResultType> ResultEventRaised;

        public WELSAVOUpgrader()
        {
            _upgraderService = WELSAVOJsonRpcClient.GetService<IUpgraderService>();
            WELSAVONotificationPool.Instance.NotificationReceived += OnNotificationReceived;
            // All three paths are built from WELSAVOFolder once, here, so a later change to that
            // folder does not reach this instance.
            _packagePath = Path.Combine(WELSAVO.UltrasoundMachineInfo.WELSAVOFolder, "WELSAVOPackage.zip");
            _tempPackagePath = Path.Combine(WELSAVO.UltrasoundMachineInfo.WELSAVOFolder, "WELSAVOPackage.zip.tmp");
            _packageDirectoryPath = Path.Combine(WELSAVO.UltrasoundMachineInfo.WELSAVOFolder, "WELSAVOPackage");
            _isUpgrading = false;
            _isDownloading = false;
        }

        private void OnNotificationReceived(object sender, WELSAVONotificationArgs e)
        {
            try
            {
                switch (e.NotificationType)
                {
                    case WELSAVONotificationType.WELSAVOUpgradeDownloadProgressChanged:

                        // Params is converted to text and parsed as a double; a value that does
                        // not parse is dropped, and a null Params throws and is logged below.
                        if (double.TryParse(e.Params.ToString(), out double progressValue))
                        {
                            HandleWELSAVOUpgradeDownloadProgressChanged(progressValue);
                        }
                        break;
                    case WELSAVONotificationType.WELSAVOUpgradeForceUpgrade:

                        if (e.Params is WELSAVOUpgradePatchInfo welsavoUpgradePatchInfo)
                        {
                            HandleWELSAVOUpgradeForceUpgrade(welsavoUpgradePatchInfo);
                        }
                        break;
                    // A remote upgrade skips download and extraction and goes straight to locating
                    // the platform folder under _packageDirectoryPath, whatever the flags say.
                    case WELSAVONotificationType.WELSAVOUpgradeSDK:
                        UpgradeWELSAVOPackage(true);
                        break;
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        private void HandleWELSAVOUpgradeDownloadProgressChanged(double progressValue)
        {

            // Values up to 1, for example 0.5, are forwarded as DownloadProgressChanged values; 2,
            // 3 and 4 are completion codes handled below, and any other value such as 1.5 is
            // ignored.
            if (progressValue <= 1)
            {
                DownloadProgressChanged?.Invoke(this, progressValue);
            }
            else if (progressValue == 2)
            {

                // Exactly 2 ends the download, and the outcome depends on which flags are set;
                // with neither flag set nothing is raised, but the finally block still clears
                // both.
                try
                {
                    // Plain download: success is judged only by whether the file at
                    // _downloadPackagePath now exists.
                    if (_isDownloading && !_isUpgrading)
                    {
                        if (File.Exists(_downloadPackagePath))
                        {
                            ResultEventRaised?.Invoke(this, WELSAVOUpgradeResultType.DownloadFinished);
                        }
                        else
                        {
                            ResultEventRaised?.Invoke(this, WELSAVOUpgradeResultType.DownloadFailed);
                        }
                    }
                    else if (_isDownloading && _isUpgrading)
                    {
                        // Upgrade download: a missing zip is reported as DownloadFailed, and the
                        // finally block ends the upgrade.
                        if (!File.Exists(_packagePath))
                        {
                            ResultEventRaised?.Invoke(this, WELSAVOUpgradeResultType.DownloadFailed);
                            return;
                        }

                        // Cancel may have been called while downloading; the downloaded files are
                        // removed and Cancelled is raised instead of extracting.
                        if (_upgradeCTS.IsCancellationRequested)
                        {
                            ClearDownloadCache();
                            ResultEventRaised?.Invoke(this, WELSAVOUpgradeResultType.Cancelled);
                            return;
                        }

                        // Runs inside this handler, before the finally clears the flags; its own
                        // failures raise UpgradeFailed rather than reaching the catch here.
                        UpgradeWELSAVOPackage(isRemoteUpgrade: false);
                    }
                }
                catch (Exception ex)
                {
                    WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：Upgrade Failed:{ex}"));
                }


                finally
                {
                    // Cleared whatever the outcome, so a new upgrade or download can start after
                    // any completion notice.
                    _isDownloading = false;
                    _isUpgrading = false;
                }
            }
            else if (progressValue == 3)
            {
                // Exactly 3 is reported as Cancelled; the cache is not cleared on this path.
                try
                {
                    ResultEventRaised?.Invoke(this, WELSAVOUpgradeResultType.Cancelled);
                }
                catch (Exception ex)
                {
                    WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：Upgrade Failed:{ex}"));
                }
                finally
                {
                    _isDownloading = false;
                    _isUpgrading = false;
                }
            }
            else if (progressValue == 4)
            {
                // Exactly 4 is reported as NoNeedDownload and ends the operation like the other
                // codes.
                try
                {
                    ResultEventRaised?.Invoke(this, WELSAVOUpgradeResultType.NoNeedDownload);
                }
                catch (Exception ex)
                {
                    WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：Upgrade Failed:{ex}"));
                }
                finally
                {
                    _isDownloading = false;
                    _isUpgrading = false;
                }
            }
        }

        private void UpgradeWELSAVOPackage(bool isRemoteUpgrade = false)
        {
            try
            {
                // Local upgrades unpack the zip first; remote ones expect _packageDirectoryPath to
                // be filled already.
                if (!isRemoteUpgrade)
                {
                    // The two-argument ExtractToDirectory throws when a file it would write
                    // already exists, which is why the upgrade paths call ClearDownloadCache
                    // before downloading. The zip is deleted only after extraction succeeds.
                    ZipFile.ExtractToDirectory(_packagePath, _packageDirectoryPath);
                    FileHelper.DeleteFile(_packagePath);

                    // A Cancel that arrived during extraction takes effect here, once extraction
                    // is done: everything is deleted and Cancelled is raised.
                    if (_upgradeCTS.IsCancellationRequested)
                    {
                        ClearDownloadCache();
                        ResultEventRaised?.Invoke(this, WELSAVOUpgradeResultType.Cancelled);
                        return;
                    }
                }

                // Only Windows and Android are handled; for any other platform the default case
                // returns without raising an event.
                switch (WELSAVO.Platform)
                {
                    case WELSAVOPlatform.Windows:
                        // The subfolder name is the enum's ToString, so for Windows it is
                        // "Windows" under _packageDirectoryPath.
                        string windowsUpgradePakageFolderPath = Path.Combine(_packageDirectoryPath, WELSAVOPlatform.Windows.ToString());
                        if (!Directory.Exists(windowsUpgradePakageFolderPath))
                        {
                            WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：Upgrade Failed:{windowsUpgradePakageFolderPath} is not exist"));
                            ResultEventRaised?.Invoke(this, WELSAVOUpgradeResultType.UpgradeFailed);
                            return;
                        }

                        ReadyToUpgrade?.Invoke(this, windowsUpgradePakageFolderPath);
                        break;
                    case WELSAVOPlatform.Android:

                        string androidUpgradePakageFolderPath = Path.Combine(_packageDirectoryPath, WELSAVOPlatform.Android.ToString());
                        if (!Directory.Exists(androidUpgradePakageFolderPath))
                        {
                            WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：Upgrade Failed:{androidUpgradePakageFolderPath} is not exist"));
                            ResultEventRaised?.Invoke(this, WELSAVOUpgradeResultType.UpgradeFailed);
                            return;
                        }

                        ReadyToUpgrade?.Invoke(this, androidUpgradePakageFolderPath);
                        break;
                    default:
                        return;
                }
            }
            catch (Exception ex)
            {
                // Any extraction or IO error is raised as UpgradeFailed before it is logged.
                ResultEventRaised?.Invoke(this, WELSAVOUpgradeResultType.UpgradeFailed);
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：Upgrade Failed:{ex}"));
            }
        }

        private void HandleWELSAVOUpgradeForceUpgrade(WELSAVOUpgradePatchInfo welsavoUpgradePatchInfo)
        {

            // A forced upgrade is ignored while another upgrade is running.
            if (_isUpgrading)
            {
                return;
            }

            _isUpgrading = true;
            _upgradeCTS = new CancellationTokenSource();
            // Removes the old zip, temp file and extracted folder so extraction later starts from
            // an empty target.
            ClearDownloadCache();
            DownloadPackage(welsavoUpgradePatchInfo.FileUrl, _packagePath);
        }
        public void UpgradetheLatestWELSAVOPackage()
        {
            try
            {
                if (_isUpgrading)
                {
                    return;
                }

                _isUpgrading = true;
                _upgradeCTS = new CancellationTokenSource();
                ClearDownloadCache();

                // A failed lookup also yields null, so both "no package" and a service error end
                // here without any result event.
                WELSAVOUpgradePatchInfo welsavoUpgradePatchInfo = GetLatestPackageInfo();

                if (welsavoUpgradePatchInfo == null)
                {
                    _isUpgrading = false;
                    return;
                }

                DownloadPackage(welsavoUpgradePatchInfo.FileUrl, _packagePath);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
                // Reset so a later attempt is not blocked by the _isUpgrading guard.
                _isUpgrading = false;
            }
        }
        private void ClearDownloadCache()
        {
            FileHelper.DeleteFile(_packagePath);
            FileHelper.DeleteFile(_tempPackagePath);
            DirectoryHelper.DeleteDirectory(_packageDirectoryPath);
        }
        public void DownloadPackage(string fileToken, string packagePath)
        {
            try
            {
                // A call while a download is running returns at once without raising any event.
                if (_isDownloading)
                {
                    return;
                }

                _isDownloading = true;

                // Stored so the completion notice can check the file the caller asked for.
                _downloadPackagePath = packagePath;
                // Reports 0 before starting, so listeners begin from zero before any service
                // notice arrives.
                DownloadProgressChanged?.Invoke(this, 0);
                // Only starts the download; completed, cancelled and no-need results come back
                // later as progress notices 2, 3 and 4.
                _upgraderService.DownloadPackage(fileToken, packagePath);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
                // A failure to start clears both flags, ending any upgrade that called this, and
                // is reported as DownloadFailed.
                _isDownloading = false;
                _isUpgrading = false;
                ResultEventRaised?.Invoke(this, WELSAVOUpgradeResultType.DownloadFailed);
            }
        }
        public void Cancel()
        {
            try
            {
                // Does nothing when idle. Flags are not cleared here; they are reset when a
                // completion or cancel notice arrives.
                if (_isUpgrading || _isDownloading)
                {
                    // _upgradeCTS is null if only plain downloads have run, hence the
                    // null-conditional.
                    _upgradeCTS?.Cancel();
                    _upgraderService.StopDownload();
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }
        public WELSAVOUpgradePatchInfo GetLatestPackageInfo()
        {
            try
            {
                // Always asks for the WELSAVOPatch type for the current platform; a failed call
                // also returns null.
                return _upgraderService.GetLatestPackageInfo(WELSAVODevicePatchType.WELSAVOPatch, WELSAVO.Platform);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return null;
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                // Unsubscribes before calling Cancel, so no later notice, a cancel included,
                // reaches this instance once it is disposed.
                _disposed = true;
                WELSAVONotificationPool.Instance.NotificationReceived -= OnNotificationReceived;
                Cancel();
            }
        }
    }
}

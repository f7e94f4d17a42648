/*
 * Starts, supervises and stops an external helper that is reached through JSON-RPC service
 * proxies, and exposes it to the host through a single WELSAVOProxy. Enable registers after-sales
 * tasks, starts the RPC client and notification receiver, and creates the proxy. On Windows it
 * first kills old helper processes, launches the executable, pairs with it over a named pipe, and
 * starts a watchdog task that re-runs Enable when the process vanishes. Disable undoes these
 * steps, and OnReadyToUpgrade swaps in new files between a Disable and an Enable. All state is
 * static, and each failure is reported through WELSAVOLogInfoNotificated.
 */
using MelmeNix.AfterSales;
using MelmeNix.Connect;
using MelmeNix.Consultation;
using MelmeNix.Helper;
using MelmeNix.Hardware;
using MelmeNix.LiveVideo;
using MelmeNix.Log;
using MelmeNix.Notification;
using MelmeNix.Lorvizo;
using MelmeNix.Teaching;
using MelmeNix.Test;
using MelmeNix.Translator;
using MelmeNix.Upgrade;
using MelmeNix.Vid;
using MelmeNix.vStation;
using JsonRpcLite.Network;
using JsonRpcLite.Rpc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;


namespace MelmeNix
{
    public class WELSAVO
    {
        #region Member Variable

        /// <summary>
        /// Null whenever the helper is not enabled; the public getters read null as "not enabled"
        /// and log an error.
        /// </summary>
        private static WELSAVOProxy _welsavoProxy;
        private static WELSAVOSettingInfo _welsavoSettingInfo;
        private static PipeClient _pipeClient;
        /// <summary>
        /// Guards Enable and Disable against repeated calls. It is set before startup finishes, so
        /// a failing Enable can still tear down through Disable.
        /// </summary>
        private static bool _isEnabled;
        /// <summary>
        /// Set only by the watchdog when the helper process is missing. The code after the watchdog
        /// loop reads it to decide whether to call Enable again; Disable never sets it, so a
        /// deliberate shutdown does not restart.
        /// </summary>
        private static bool _isAbnormalCrashed;
        /// <summary>
        /// The watchdog and its token source are replaced on each Windows Enable, including the one
        /// the watchdog makes itself after a crash.
        /// </summary>
        private static Task _checkWELSAVOExeTask;
        private static System.Threading.CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Kept so the watchdog can call Enable again with the same task list after a crash.
        /// </summary>
        private static IEnumerable<IFISAfterSalesTask> _welsavoAfterSalesTaskList;
        /// <summary>
        /// Process name used both to kill leftover instances and to check that the helper is still
        /// running.
        /// </summary>
        private const string WELSAVOApp = "WELSAVO";
        #endregion

        #region Internal Properties        
        internal static string CurrentLogFilePath { get; set; }
        /// <summary>
        /// Set by Enable and still held after Disable; Disable and OnReadyToUpgrade switch on it to
        /// choose the platform path.
        /// </summary>
        internal static WELSAVOPlatform Platform { get; private set; }      
        internal static bool IsConnectWithOldServer { get; private set; }

        #endregion

        #region Public Properties
        public static UltrasoundMachineInfo UltrasoundMachineInfo { get; private set; }
        /// <summary>
        /// Built from WELSAVOSettings.Instance on first read and then cached. This class never
        /// rebuilds it, so callers edit this object and call SaveSettings to persist the changes.
        /// </summary>
        public static WELSAVOSettingInfo WELSAVOSettingsInfo
        {
            get
            {
                if (_welsavoSettingInfo == null)
                {
                    _welsavoSettingInfo = new WELSAVOSettingInfo 
                    { 
                        WELSAVOEnabled = WELSAVOSettings.Instance.WELSAVOEnabled, IsConnected = WELSAVOSettings.Instance.IsConnected,
                        Servers = WELSAVOSettings.Instance.Servers, CurrentServer = WELSAVOSettings.Instance.CurrentServer,
                        DeviceAccount = WELSAVOSettings.Instance.DeviceAccount, DevicePassword = WELSAVOSettings.Instance.DevicePassword,
                        LorvizoEnabled = WELSAVOSettings.Instance.LorvizoEnabled, LiveVideoEnabled = WELSAVOSettings.Instance.LiveVideoEnabled,
                        AfterSalesEnabled = WELSAVOSettings.Instance.AfterSalesEnabled, TeachingEnabled = WELSAVOSettings.Instance.TeachingEnabled,
                        CameraEnabled = WELSAVOSettings.Instance.CameraEnabled, CameraPreviewEnabled = WELSAVOSettings.Instance.CameraPreviewEnabled,
                        LiveConfiguration = WELSAVOSettings.Instance.LiveConfiguration,
                        vStationServer = WELSAVOSettings.Instance.vStationServer, vStationEnabled = WELSAVOSettings.Instance.vStationEnabled,
                        ConsultationConfiguration = WELSAVOSettings.Instance.ConsultationConfiguration,
                        ConsultationEnabled = WELSAVOSettings.Instance.ConsultationEnabled
                    };                    
                }
                return _welsavoSettingInfo;
            }
        }
        #endregion

        #region Public Events
        public static EventHandler ReadyToUpgrade;
        public static EventHandler UpgradeFinished;
        /// <summary>
        /// Every error caught in this class goes only to this event, with a null sender; if nothing
        /// subscribes, the errors are lost.
        /// </summary>
        public static EventHandler<WELSAVOLogEventArgs> WELSAVOLogInfoNotificated;
        /// <summary>
        /// Raised on the watchdog thread after teardown and before the automatic restart, not on
        /// the caller's thread.
        /// </summary>
        public static EventHandler WELSAVOAbnormalCrashed;
        /// <summary>
        /// Carries the new proxy created by the restart; the proxy the caller held earlier has been
        /// set to null here.
        /// </summary>
        public static EventHandler<WELSAVOProxy> RestartedAfterCrashed;
        #endregion

        #region Public Methods
        /// <summary>
        /// The value is stored even when the proxy is null. The watchdog's restart passes this
        /// stored value to Enable, so an update made here carries over a crash.
        /// </summary>
        public static void UpdateUltrasoundMachineInfo(UltrasoundMachineInfo ultrasoundMachineInfo)
        {
            try
            {
                UltrasoundMachineInfo = ultrasoundMachineInfo;
                // Failures, including the not-enabled case, are only reported through
                // WELSAVOLogInfoNotificated and never reach the caller.
                if (_welsavoProxy != null)
                {
                    _welsavoProxy.UpdateUltrasoundMachineInfo(UltrasoundMachineInfo);
                }
                else
                {
                    throw new InvalidDataException("WELSAVO not enabled.");
                }
            }
            catch (Exception e)
            {
                WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e.ToString()}"));
            }
        }

        /// <summary>
        /// Returns null either when nothing is enabled or when the proxy call throws; both cases
        /// are logged first.
        /// </summary>
        public static string GetCurrentWELSAVOPackageVersion()
        {
            try
            {
                if (_welsavoProxy != null)
                {
                    return _welsavoProxy.GetCurrentWELSAVOPackageVersion();
                }
                else
                {
                    throw new InvalidDataException("WELSAVO not enabled.");
                }
            }
            catch (Exception e)
            {
                WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e.ToString()}"));
            }
            return null;
        }

        /// <summary>
        /// Reports the version of the assembly holding this class, not the host application's entry
        /// assembly.
        /// </summary>
        public static string GetCurrentMelmeNixVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Returns the proxy, or null on any failure. If already enabled, it logs an error and
        /// returns the existing proxy without restarting anything.
        /// </summary>
        public static WELSAVOProxy Enable(UltrasoundMachineInfo ultrasoundMachineInfo, IEnumerable<IFISAfterSalesTask> welsavoAfterSalesCommands)
        {
            if (_isEnabled)
            {
                WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, "WELSAVO Enable Fail，because The WELSAVO has been Enabled already."));
                return _welsavoProxy;
            }
            try
            {
                if (ultrasoundMachineInfo == null)
                {
                    // Thrown before _isEnabled is set, so the catch's Disable call only logs
                    // "disabled already".
                    throw new ArgumentNullException("UltrasoundMachineInfo not initialized.");
                }

                _welsavoAfterSalesTaskList = welsavoAfterSalesCommands;
                Platform = ultrasoundMachineInfo.Platform;
                // Set before any platform work, so that the catch's Disable call runs the real
                // teardown for a partial start.
                _isEnabled = true;
                switch (Platform)
                {
                    case WELSAVOPlatform.Windows:
                        if (string.IsNullOrEmpty(ultrasoundMachineInfo.WELSAVOFolder))
                        {
                            throw new InvalidDataException("UltrasoundMachineInfo.WELSAVOFolder is empty.");
                        }
                        UltrasoundMachineInfo = ultrasoundMachineInfo;
                        MelmeNix.AfterSales.WELSAVOAfterSalesTaskLibrary.Register(_welsavoAfterSalesTaskList);
                        MelmeNix.AfterSales.WELSAVOAfterSalesTaskLibrary.CheckAfterSalesCommands();
                        // Kills any previous instances first, so the pipe handshake and the
                        // process-name watchdog deal only with the instance launched next.
                        StopProcesses();
                        StartWELSAVOExe(UltrasoundMachineInfo.WELSAVOFolder);
                        WELSAVOJsonRpcClient.Start();
                        MelmeNix.Notification.WELSAVONotificationReceiver.Instance.Initialize();
                        CreatePipeClient();
                        // Waits up to 60000 ms for the helper's pipe. After a successful pairing,
                        // the pipe is used once to send the host's name and then closed.
                        if (_pipeClient.Start(60000))
                        {
                            WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, "Pair WELSAVO Exe Success"));
                            var entryAssemblyName = Assembly.GetEntryAssembly().GetName().Name;
                            // Encoding.Unicode is UTF-16 little-endian, two bytes per character
                            // here, so an entry assembly named "App" is sent as 6 bytes.
                            var entryAssemblyNameBuffer = Encoding.Unicode.GetBytes(entryAssemblyName);
                            _pipeClient.SendBytes(entryAssemblyNameBuffer);
                            DisposePipeClient();
                        }
                        else
                        {
                            WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, "Pair WELSAVO Exe Failed"));
                            DisposePipeClient();
                            // Caught below: the pipe is disposed, and Disable cancels nothing but
                            // stops the RPC client and kills the launched processes.
                            throw new Exception("WELSAVO Exe Connect Fail!");
                        }
                        // Created only after pairing succeeds, so a null proxy means the helper
                        // was never confirmed.
                        _welsavoProxy = new WELSAVOProxy();              
                        _welsavoProxy.UpdateUltrasoundMachineInfo(UltrasoundMachineInfo);                    
                        _cancellationTokenSource = new System.Threading.CancellationTokenSource();
                        // Watchdog: checks once per second that the process exists. When it is
                        // gone, it tears everything down, raises WELSAVOAbnormalCrashed, leaves
                        // the loop and calls Enable again on this same thread.
                        _checkWELSAVOExeTask = new Task(() =>
                        {
                            while (!_cancellationTokenSource.IsCancellationRequested)
                            {
                                try
                                {
                                    if (!CheckIsWELSAVOExeExist())
                                    {
                                        WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, "Task CheckWELSAVOExeExist Found WELSAVO Exe is Not Exist"));
                                        // Cancelling first makes the while condition end the loop
                                        // after this pass.
                                        _cancellationTokenSource.Cancel();
                                        _isAbnormalCrashed = true;
                                        // Cleared so that the Enable call after the loop is not
                                        // rejected as already enabled.
                                        _isEnabled = false;
                                        if (_welsavoProxy != null)
                                        {
                                            _welsavoProxy.ReadyToUpgrade -= OnReadyToUpgrade;
                                            // The proxy is told about the crash instead of being
                                            // disposed; the upgrade handler is detached first so
                                            // that no upgrade runs on the dead instance.
                                            _welsavoProxy.AbnormalCrashed();
                                            _welsavoProxy = null;
                                        }
                                        MelmeNix.WELSAVOJsonRpcClient.Stop();
                                        MelmeNix.Notification.WELSAVONotificationReceiver.Instance.Dispose();
                                        // Also kills the companion process, which may still be
                                        // running after the main one has gone.
                                        StopProcesses();
                                        WELSAVOAbnormalCrashed?.Invoke(null, EventArgs.Empty);
                                    }
                                    else
                                    {
                                        System.Threading.Thread.Sleep(1000);
                                    }
                                }
                                catch (Exception e)
                                {
                                    // A failing check is logged and the loop continues at once,
                                    // without the one-second sleep.
                                    WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e.ToString()}"));
                                }
                            }
                            WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, $" Task checkWELSAVOExe Cancelled,IsAbnormalCrashed:{_isAbnormalCrashed}"));
                            // Only a detected crash restarts. Disable cancels the token without
                            // setting the flag, so the loop just ends.
                            if (_isAbnormalCrashed)
                            {
                                _isAbnormalCrashed = false;
                                // Runs on the watchdog thread and creates a new token source and
                                // watchdog before this task returns. The old loop has already
                                // exited, so replacing the shared fields is harmless to it.
                                _welsavoProxy = Enable(UltrasoundMachineInfo, _welsavoAfterSalesTaskList);
                                if (_welsavoProxy != null)
                                {
                                    RestartedAfterCrashed?.Invoke(null, _welsavoProxy);
                                }
                                else
                                {
                                    WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：WELSAVO Exe Restarted After Crashed Fail."));
                                }
                            }
                        }, _cancellationTokenSource.Token, TaskCreationOptions.LongRunning);
                        _checkWELSAVOExeTask.Start();
                        WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, "Check WELSAVO Exe Task Start"));
                        // Attached last, so an upgrade cannot start before the watchdog is
                        // running.
                        _welsavoProxy.ReadyToUpgrade += OnReadyToUpgrade;
                        break;
                    // Android has no helper executable, pipe or watchdog. Only after-sales
                    // registration, the RPC client, notifications and the proxy are set up.
                    case WELSAVOPlatform.Android:
                        UltrasoundMachineInfo = ultrasoundMachineInfo;
                        MelmeNix.AfterSales.WELSAVOAfterSalesTaskLibrary.Register(_welsavoAfterSalesTaskList);
                        MelmeNix.AfterSales.WELSAVOAfterSalesTaskLibrary.CheckAfterSalesCommands();
                        WELSAVOJsonRpcClient.Start();
                        MelmeNix.Notification.WELSAVONotificationReceiver.Instance.Initialize();
                        _welsavoProxy = new WELSAVOProxy();                 
                        _welsavoProxy.UpdateUltrasoundMachineInfo(UltrasoundMachineInfo);
                        _welsavoProxy.ReadyToUpgrade += OnReadyToUpgrade;
                        break;
                    default:
                        // Caught below; Disable then sees an unsupported Platform and takes its
                        // empty default path.
                        throw new InvalidDataException("The OS Type doesn't support.");
                }
                WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, $"WELSAVO Start End,WELSAVOProxy IsNull:{_welsavoProxy == null}"));
                return _welsavoProxy;
            }
            catch (Exception e)
            {
                WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e.ToString()}"));
                // Disposing the pipe does nothing if it is already gone. Disable tears down
                // whatever had started, and the flag is cleared again for the paths where Disable
                // returns early.
                DisposePipeClient();
                Disable();
                _isEnabled = false;
                return null;
            }
        }

        /// <summary>
        /// Reuses an existing client, so only one pairing pipe exists at a time.
        /// </summary>
        private static void CreatePipeClient()
        {
            if (_pipeClient == null)
            {
                _pipeClient = new MelmeNix.PipeClient(WELSAVOConsts.PipeForWELSAVOExeBootUpCheck);
                _pipeClient.LogMsgThrow += OnLogMsgThrow;
            }
        }

        /// <summary>
        /// Does nothing when no client exists, so the failure path can call it after a successful
        /// pairing has already disposed it.
        /// </summary>
        private static void DisposePipeClient()
        {
            if (_pipeClient != null)
            {
                _pipeClient.Dispose();
                _pipeClient.LogMsgThrow -= OnLogMsgThrow;
                _pipeClient = null;
            }
        }

        private static void OnLogMsgThrow(object sender, WELSAVOLogEventArgs e)
        {
            WELSAVOLogInfoNotificated?.Invoke(null, e);
        }

        /// <summary>
        /// Kills by process name only, covering the main helper and its companion process.
        /// </summary>
        private static void StopProcesses()
        {
            ProcessHelper.FinishProcessByName(WELSAVOApp);
            ProcessHelper.FinishProcessByName("Alsaren.WELSAVO.TRTCClient");
        }
        /// <summary>
        /// Any running process with this name counts as the helper, whoever started it.
        /// </summary>
        private static bool CheckIsWELSAVOExeExist()
        {
            return ProcessHelper.IsProcessExistByName(WELSAVOApp);
        }

        /// <summary>
        /// Logs and returns if not enabled. On Windows it stops the watchdog before killing the
        /// processes, because otherwise the watchdog would see them missing, treat that as a crash
        /// and call Enable again.
        /// </summary>
        public static void Disable()
        {
            if (!_isEnabled)
            {
                WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, "WELSAVO Disable Fail,because WELSAVO is Disabled already"));
                return;
            }
            try
            {
                // Cleared first, so a second call during teardown returns early.
                _isEnabled = false;              
                switch (Platform)
                {
                    case WELSAVOPlatform.Windows:
                        _cancellationTokenSource?.Cancel();
                        try
                        {
                            // Waits up to 5000 ms for the loop to notice the cancel; the loop
                            // sleeps one second per pass. Any exception from the wait is ignored.
                            _checkWELSAVOExeTask?.Wait(5000);
                        }
                        catch
                        {
                        }
                        if (_welsavoProxy != null)
                        {
                            _welsavoProxy.Dispose();
                            _welsavoProxy.ReadyToUpgrade -= OnReadyToUpgrade;
                            _welsavoProxy = null;
                        }
                        MelmeNix.WELSAVOJsonRpcClient.Stop();
                        MelmeNix.Notification.WELSAVONotificationReceiver.Instance.Dispose();
                        StopProcesses();
                        break;
                    case WELSAVOPlatform.Android:
                        {
                            if (_welsavoProxy != null)
                            {
                                _welsavoProxy.Dispose();
                                _welsavoProxy.ReadyToUpgrade -= OnReadyToUpgrade;
                                _welsavoProxy = null;
                            }
                            MelmeNix.WELSAVOJsonRpcClient.Stop();
                            MelmeNix.Notification.WELSAVONotificationReceiver.Instance.Dispose();
                            break;
                        }
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e.ToString()}"));
            }
        }

        /// <summary>
        /// Returns null, after logging an error, when nothing is enabled.
        /// </summary>
        public static WELSAVOProxy GetWELSAVOProxy()
        {
            try
            {
                if (_welsavoProxy == null)
                {
                    throw new InvalidDataException("WELSAVO not enabled.");
                }
                return _welsavoProxy;
            }
            catch (Exception e)
            {
                WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e.ToString()}"));
            }
            return null;
        }

        /// <summary>
        /// Copies the cached settings object into WELSAVOSettings.Instance field by field and saves
        /// it. Then, if enabled, it pushes hardware info and features to the helper so that they
        /// take effect without a restart.
        /// </summary>
        public static void SaveSettings()
        {
            WELSAVOSettings.Instance.WELSAVOEnabled = WELSAVOSettingsInfo.WELSAVOEnabled;
            WELSAVOSettings.Instance.IsConnected = WELSAVOSettingsInfo.IsConnected;
            WELSAVOSettings.Instance.Servers = WELSAVOSettingsInfo.Servers;
            WELSAVOSettings.Instance.CurrentServer = WELSAVOSettingsInfo.CurrentServer;
            WELSAVOSettings.Instance.DeviceAccount = WELSAVOSettingsInfo.DeviceAccount;
            WELSAVOSettings.Instance.DevicePassword = WELSAVOSettingsInfo.DevicePassword;
            WELSAVOSettings.Instance.LorvizoEnabled = WELSAVOSettingsInfo.LorvizoEnabled;
            WELSAVOSettings.Instance.LiveVideoEnabled = WELSAVOSettingsInfo.LiveVideoEnabled;
            WELSAVOSettings.Instance.AfterSalesEnabled = WELSAVOSettingsInfo.AfterSalesEnabled;
            WELSAVOSettings.Instance.TeachingEnabled = WELSAVOSettingsInfo.TeachingEnabled;
            WELSAVOSettings.Instance.CameraEnabled = WELSAVOSettingsInfo.CameraEnabled;
            WELSAVOSettings.Instance.CameraPreviewEnabled = WELSAVOSettingsInfo.CameraPreviewEnabled;
            WELSAVOSettings.Instance.LiveConfiguration = WELSAVOSettingsInfo.LiveConfiguration;
            WELSAVOSettings.Instance.vStationEnabled = WELSAVOSettingsInfo.vStationEnabled;
            WELSAVOSettings.Instance.vStationServer = WELSAVOSettingsInfo.vStationServer;
            WELSAVOSettings.Instance.ConsultationConfiguration= WELSAVOSettingsInfo.ConsultationConfiguration;
            WELSAVOSettings.Instance.ConsultationEnabled = WELSAVOSettingsInfo.ConsultationEnabled;
            WELSAVOSettings.Instance.Save();
            if (_welsavoProxy != null)
            {
                _welsavoProxy.UpdateHardwareInfo();
                _welsavoProxy.UpdateFeatures();
            }
        }
        #endregion

        #region Implement Methods

        /// <summary>
        /// Throws FileNotFoundException with the full path when the executable is missing, which
        /// makes Enable fail. The using only releases the Process object; the launched process
        /// keeps running.
        /// </summary>
        private static void StartWELSAVOExe(string welsavoFolder)
        {            
            var appPath = System.IO.Path.Combine(welsavoFolder, "WELSAVO.exe");
            if (File.Exists(appPath))
            {
                using var app = new Process();
                app.StartInfo.FileName = appPath;
                app.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                app.StartInfo.CreateNoWindow = true;
                // The helper receives the log path, if any, whole as its only command-line argument.
                if (!string.IsNullOrEmpty(UltrasoundMachineInfo.WELSAVOLogPath))
                {
                    app.StartInfo.ArgumentList.Add(UltrasoundMachineInfo.WELSAVOLogPath);
                }
                app.Start();
            }
            else
            {
                throw new FileNotFoundException(appPath);
            }
        }

        /// <summary>
        /// Windows restarts the helper around the file move. Android only moves files. Both paths
        /// raise ReadyToUpgrade before any change and UpgradeFinished after it.
        /// </summary>
        private static void OnReadyToUpgrade(object sender, string upgradeFolder)
        {
            switch (Platform)
            {
                case WELSAVOPlatform.Windows:
                    {
                        ReadyToUpgrade?.Invoke(null, EventArgs.Empty);
                        // Stops the helper processes, the watchdog and the proxy before their
                        // folder is overwritten.
                        Disable();
                        DirectoryHelper.MoveDirectoryContent(upgradeFolder, UltrasoundMachineInfo.WELSAVOFolder);
                        // Uses the task list held by the library, which the previous Enable
                        // registered.
                        Enable(UltrasoundMachineInfo, MelmeNix.AfterSales.WELSAVOAfterSalesTaskLibrary.AfterSalesCommands);
                        // Deletes the parent of the upgrade folder, not only the folder itself:
                        // for an upgradeFolder of X\Pkg\Files, X\Pkg is removed.
                        DirectoryInfo parentDirectoryInfo = Directory.GetParent(upgradeFolder);
                        DirectoryHelper.DeleteDirectory(parentDirectoryInfo.FullName);
                        UpgradeFinished?.Invoke(null, EventArgs.Empty);
                        break;
                    }
                case WELSAVOPlatform.Android:
                    {
                        ReadyToUpgrade?.Invoke(null, EventArgs.Empty);
                        // Version.ini is renamed to Version.tmp before the move and renamed back
                        // afterwards. The installed folder therefore holds a Version.ini again
                        // only after all other content is in place; the old one is deleted first.
                        var versionTmp = "Version.tmp";
                        var version = "Version.ini";                        
                        string welsavoVersionFile = System.IO.Path.Combine(UltrasoundMachineInfo.WELSAVOFolder, version);
                        FileHelper.DeleteFile(welsavoVersionFile);     
                        string upgradingVersionFile = System.IO.Path.Combine(upgradeFolder, version);
                        string upgradingVersionFileTmp = System.IO.Path.Combine(upgradeFolder, versionTmp);
                        if (File.Exists(upgradingVersionFile))
                        {
                            File.Move(upgradingVersionFile, upgradingVersionFileTmp);
                        }    
                        DirectoryHelper.MoveDirectoryContent(upgradeFolder, UltrasoundMachineInfo.WELSAVOFolder);
                        upgradingVersionFileTmp = System.IO.Path.Combine(UltrasoundMachineInfo.WELSAVOFolder, versionTmp);
                        upgradingVersionFile = System.IO.Path.Combine(UltrasoundMachineInfo.WELSAVOFolder, version);
                        // Traced: upgradeFolder\Version.ini becomes upgradeFolder\Version.tmp,
                        // then WELSAVOFolder\Version.tmp after the move, then
                        // WELSAVOFolder\Version.ini.
                        if (File.Exists(upgradingVersionFileTmp))
                        {
                            File.Move(upgradingVersionFileTmp, upgradingVersionFile);
                        }                    
                        // Unlike Windows, only the upgrade folder itself is deleted here.
                        DirectoryHelper.DeleteDirectory(upgradeFolder);
                        UpgradeFinished?.Invoke(null, EventArgs.Empty);
                        break;
                    }
                default:
                    break;
            }
        }

        #endregion        

        internal static void SetIsConnectWithOldServer(bool isConnectedWithOldServer)
        {
            IsConnectWithOldServer = isConnectedWithOldServer;
        }
    }
}

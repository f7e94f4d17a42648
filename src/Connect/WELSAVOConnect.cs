/*
 * Wraps the helper's connection service: it logs the device on and off, picks a faster server
 * before logon, queries and updates organizations and machine facts, and tracks the device status.
 * Status and UniqueId are set both from Connect's answer and from status notifications arriving
 * through the shared notification pool. SetStatus runs under a lock and raises StatusChanged only
 * on a real change. Every service call catches its exception, reports it through
 * WELSAVO.WELSAVOLogInfoNotificated with the type and method name, and returns a fallback value.
 * Initialize, when called before Connect, may replace the current server that the host then reads.
 * Dispose detaches the pool handler.
 */
using MelmeNix.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MelmeNix.Connect
{
    /// <summary>
    /// Logs the device on through the helper and follows its status. StatusChanged is raised only
    /// when the status really changes, since the Connect answer and notification 1 both report it.
    /// </summary>
    internal class WELSAVOConnect : IFISConnect, IDisposable
    {
        /// <summary>
        /// Fetched once in the constructor; every later call goes through this one proxy.
        /// </summary>
        private readonly IConnectionService _connectionService;
        /// <summary>
        /// Serializes status updates so that Connect's answer and a notification arriving at the
        /// same moment cannot both raise StatusChanged for the same value.
        /// </summary>
        private readonly object _statusLocker = new object();
        /// <summary>
        /// Lets Dispose detach its handler only once.
        /// </summary>
        private bool _disposed;

        public event EventHandler<DeviceStatus> StatusChanged;
        public event EventHandler HideFlyinsonoPageEvent;
        public event EventHandler CloseFlyinsonoPageEvent;

        /// <summary>
        /// Starts Offline, so a first Connect that throws or gets no answer returns Offline.
        /// </summary>
        public DeviceStatus Status { get; private set; } = DeviceStatus.Offline;

        /// <summary>
        /// Stays null until a Connect answer or a status notification supplies it.
        /// </summary>
        public string UniqueId { get; private set; }

        /// <summary>
        /// Holds the flag of the last Connect call, even when that call then threw.
        /// </summary>
        internal bool IsUseOldTerminalSdk { get; private set; }

        public WELSAVOConnect()
        {
            _connectionService = WELSAVOJsonRpcClient.GetService<IConnectionService>();
            // The handler stays attached until Dispose removes it.
            WELSAVONotificationPool.Instance.NotificationReceived += OnNotificationReceived;
        }

        public DeviceStatus Connect(WELSAVOConnectionInfo connectionInfo, bool isUseOldTerminalSdk = false, string uniqueId = "", string terminalId = "")
        {
            try
            {
                // Set before the service call, so the flag is kept even if the call throws.
                IsUseOldTerminalSdk = isUseOldTerminalSdk;
                var welsavoDeviceStatusInfo = _connectionService.Connect(connectionInfo, isUseOldTerminalSdk, uniqueId, terminalId);
                // A null answer leaves both the id and the status unchanged; the returned Status
                // is then the old one, or whatever a notification set in the meantime.
                if (welsavoDeviceStatusInfo != null)
                {
                    UniqueId = welsavoDeviceStatusInfo.UniqueId;
                    // If a notification already set the same value, nothing is raised here.
                    SetStatus(welsavoDeviceStatusInfo.Status);
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown; the caller sees only the unchanged Status.
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return Status;
        }

        public void Disconnect()
        {
            try
            {
                // If this throws, the status stays as it was rather than going Offline.
                _connectionService.Disconnect();
                // Offline is set locally without waiting for a notification, so a later Offline
                // notification raises nothing.
                SetStatus(DeviceStatus.Offline);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// Machines older than LowestUSVersionToUseNewServer, or listed in
        /// SpecialUSVersionToUseOldServers, use the old server; the faster server found becomes the
        /// default server of the settings.
        /// </summary>
        public void Initialize()
        {
            try
            {
                var settings = DefaultFasterServerSettings.Instance;
                // Null when no machine info is set; Version.TryParse then fails and the version
                // comparison below is skipped.
                var usSoftwareVersion = WELSAVO.UltrasoundMachineInfo?.USSoftwareVersion;
                // An exact string match in the special list forces the old server; a null list
                // counts as no match.
                var isOldServer = settings.SpecialUSVersionToUseOldServers?.Contains(usSoftwareVersion) == true;
                // Compares only when both strings parse. For example, "2.1.9000" against a lowest
                // version of "2.2": the minor part 1 is below 2, so the old server is used. If
                // either string fails to parse, the new server is used.
                if (!isOldServer && Version.TryParse(usSoftwareVersion, out var usVersion) && Version.TryParse(settings.LowestUSVersionToUseNewServer, out var lowestVersion))
                {
                    isOldServer = usVersion < lowestVersion;
                }

                // A null answer leaves the server list and the settings untouched.
                var fasterServer = _connectionService.GetFasterServer(isOldServer);
                if (fasterServer != null)
                {
                    var defaultServer = new WELSAVOServerInfo(fasterServer.Host, fasterServer.Port, true);
                    // Non-default entries keep their order, and the new server goes in at index 0;
                    // a null list starts empty.
                    var servers = WELSAVOSettings.Instance.Servers?.Where(s => !s.IsDefault).ToList() ?? new List<WELSAVOServerInfo>();
                    servers.Insert(0, defaultServer);
                    WELSAVOSettings.Instance.Servers = servers;
                    // The persisted settings and WELSAVO.WELSAVOSettingsInfo share the same list
                    // object.
                    WELSAVO.WELSAVOSettingsInfo.Servers = servers;
                    // A current server the user picked that is not a default is kept; only a
                    // missing or default current server moves to the faster one.
                    if (WELSAVOSettings.Instance.CurrentServer == null || WELSAVOSettings.Instance.CurrentServer.IsDefault)
                    {
                        WELSAVOSettings.Instance.CurrentServer = defaultServer;
                        WELSAVO.WELSAVOSettingsInfo.CurrentServer = defaultServer;
                    }
                    // Saved only when a faster server was found.
                    WELSAVOSettings.Instance.Save();
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        public IEnumerable<string> GetOrganizations(string keyWord)
        {
            try
            {
                // An empty list on failure means callers cannot tell an error from no match.
                return _connectionService.GetOrganizations(keyWord);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return new List<string>();
        }

        public bool UpdateDeviceOrganizationName(string organizationName, bool createNewOrganization)
        {
            try
            {
                // Returns false both on failure and on a refusal.
                return _connectionService.UpdateDeviceOrganizationName(organizationName, createNewOrganization);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return false;
        }

        public string GetOrganizationName()
        {
            try
            {
                return _connectionService.GetOrganizationName();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return string.Empty;
        }

        /// <summary>
        /// The default hospital name is the organization the machine was enabled with.
        /// </summary>
        public bool IsDefaultHospitalOrganizationName(string organizationName)
        {
            // A null or empty name never matches, even when the machine's organization is also
            // empty.
            return !string.IsNullOrEmpty(organizationName) && organizationName == WELSAVO.UltrasoundMachineInfo?.Organizataion;
        }

        public string GetQRStringForVCloudLogin()
        {
            try
            {
                return _connectionService.GetQRStringForVCloudLogin();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return string.Empty;
        }

        public bool GetCurrentDeviceStatusIsLogon()
        {
            try
            {
                // Failure is reported as false, the same as not logged on.
                return _connectionService.GetCurrentDeviceStatusIsLogon();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            return false;
        }

        public bool IsConnectWithOldServer()
        {
            // Set by the old-server notification handled in OnNotificationReceived.
            return WELSAVO.IsConnectWithOldServer;
        }

        internal void UpdateUltrasoundMachineInfo(UltrasoundMachineInfo ultrasoundMachineInfo)
        {
            try
            {
                _connectionService.UpdateUltrasoundMachineInfo(ultrasoundMachineInfo);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        internal string GetCurrentWELSAVOPackageVersion()
        {
            try
            {
                return _connectionService.GetCurrentWELSAVOPackageVersion();
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
            // Returns null on failure, unlike the string getters above, which return an empty
            // string.
            return null;
        }

        internal void UpdateFeatures(WELSAVOFeatureSettings featureSettings)
        {
            try
            {
                _connectionService.UpdateFeatures(featureSettings);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        private void OnNotificationReceived(object sender, WELSAVONotificationArgs e)
        {
            try
            {
                switch (e.NotificationType)
                {
                    case WELSAVONotificationType.WELSAVOConnectIsConnectWithOldServer:
                        // Params is read as text, so a bool or a "true"/"false" string both work;
                        // any other value is ignored.
                        if (bool.TryParse(e.Params?.ToString(), out var isConnectWithOldServer))
                        {
                            WELSAVO.SetIsConnectWithOldServer(isConnectWithOldServer);
                        }
                        break;
                    case WELSAVONotificationType.WELSAVOConnectDeviceStatusChanged:
                        // Params of any other type is ignored without logging.
                        if (e.Params is WELSAVODeviceStatusInfo welsavoDeviceStatusInfo)
                        {
                            // The id is updated even when the status is the same and no event is
                            // raised.
                            UniqueId = welsavoDeviceStatusInfo.UniqueId;
                            SetStatus(welsavoDeviceStatusInfo.Status);
                        }
                        break;
                    case WELSAVONotificationType.WELSAVOConnectHideFlyinsonoPageEvent:
                        HideFlyinsonoPageEvent?.Invoke(this, EventArgs.Empty);
                        break;
                    case WELSAVONotificationType.WELSAVOConnectCloseFlyinsonoPageEvent:
                        CloseFlyinsonoPageEvent?.Invoke(this, EventArgs.Empty);
                        break;
                }
            }
            catch (Exception ex)
            {
                // This also catches exceptions thrown by host handlers of StatusChanged and of the
                // two page events, so one faulty handler does not stop later notifications.
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"错误方法名：{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// Locked so that the answer of Connect and notification 1 raise one change between them.
        /// </summary>
        private void SetStatus(DeviceStatus status)
        {
            // Handlers run inside the lock, so they see changes in the order they were set; a
            // handler calling back on the same thread re-enters, because Monitor locks are
            // reentrant.
            lock (_statusLocker)
            {
                // Duplicates return early; for example, Connect answering Logon after a
                // notification has already set Logon raises nothing.
                if (Status == status)
                {
                    return;
                }
                Status = status;
                StatusChanged?.Invoke(this, status);
            }
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                // After this, notifications no longer update Status or UniqueId, but Connect and
                // Disconnect still do.
                WELSAVONotificationPool.Instance.NotificationReceived -= OnNotificationReceived;
                _disposed = true;
            }
        }
    }
}

// Stand-in for the helper process WELSAVO.exe, written for this project: its ConnectionService.
using MelmeNix;
using MelmeNix.Connect;
using MelmeNix.Notification;

namespace WELSAVOStandIn.Services
{
    /// <summary>Logs the device on against the accounts of the data file and keeps its organization.</summary>
    public class ConnectionService : IConnectionService
    {
        private readonly object _locker = new object();
        private readonly WELSAVODeviceStatusInfo _status = new WELSAVODeviceStatusInfo { Status = DeviceStatus.Offline };
        private string _organizationName;
        private bool _isEncryptedShow;

        public event EventHandler<WELSAVODeviceStatusInfo> WELSAVODeviceStatusChanged { add { } remove { } }

        public WELSAVOFeatureSettings Features { get; private set; } = new WELSAVOFeatureSettings();

        public void UpdateUltrasoundMachineInfo(UltrasoundMachineInfo ultrasoundMachineInfo)
        {
            Host.MachineInfo = ultrasoundMachineInfo;
            _organizationName ??= ultrasoundMachineInfo?.Organizataion;
            Host.Record("UltrasoundMachineInfo", ultrasoundMachineInfo);
        }

        public WELSAVOServerInfo GetFasterServer(bool isOldServer)
        {
            return isOldServer ? Host.Data.OldServer : Host.Data.NewServer;
        }

        public WELSAVODeviceStatusInfo Connect(WELSAVOConnectionInfo connectionInfo, bool isUseOldTerminalSdk, string uniqueId, string terminalId = "")
        {
            var account = Host.Data.Accounts.FirstOrDefault(a => a.Name == connectionInfo?.Account?.Name);
            var status = account == null ? DeviceStatus.WrongAccount
                : account.Password != connectionInfo.Account.Password ? DeviceStatus.WrongPassword
                : DeviceStatus.Logon;
            var server = connectionInfo?.Server;
            var isOldServer = server != null && Host.Data.OldServer != null && server.Host == Host.Data.OldServer.Host && server.Port == Host.Data.OldServer.Port;
            Host.Notify(WELSAVONotificationType.WELSAVOConnectIsConnectWithOldServer, isOldServer);
            return SetStatus(status, string.IsNullOrEmpty(uniqueId) ? $"{Host.MachineInfo?.SerialNumber}-{account?.Name}" : uniqueId);
        }

        public void Disconnect()
        {
            SetStatus(DeviceStatus.Offline, _status.UniqueId);
        }

        private WELSAVODeviceStatusInfo SetStatus(DeviceStatus status, string uniqueId)
        {
            WELSAVODeviceStatusInfo info;
            lock (_locker)
            {
                _status.Status = status;
                _status.UniqueId = uniqueId;
                info = new WELSAVODeviceStatusInfo { Status = status, UniqueId = uniqueId };
            }
            if (status != DeviceStatus.Logon)
            {
                LiveVideoService.Instance?.CloseChannels();
            }
            Host.Log($"Device status {status}");
            Host.Notify(WELSAVONotificationType.WELSAVOConnectDeviceStatusChanged, info);
            return info;
        }

        public bool IsLogon => _status.Status == DeviceStatus.Logon;

        public void UpdateFeatures(WELSAVOFeatureSettings featureSettings)
        {
            Features = featureSettings;
            Host.Record("Features", featureSettings);
        }

        public IEnumerable<string> GetOrganizations(string keyWord)
        {
            lock (_locker)
            {
                return Host.Data.Organizations.Where(o => string.IsNullOrEmpty(keyWord) || o.Contains(keyWord, StringComparison.OrdinalIgnoreCase)).ToList();
            }
        }

        public bool UpdateDeviceOrganizationName(string organizationName, bool createNewOrganization)
        {
            lock (_locker)
            {
                if (string.IsNullOrEmpty(organizationName))
                {
                    return false;
                }
                if (!Host.Data.Organizations.Contains(organizationName))
                {
                    if (!createNewOrganization)
                    {
                        return false;
                    }
                    Host.Data.Organizations.Add(organizationName);
                }
                _organizationName = organizationName;
                return true;
            }
        }

        public string GetOrganizationName()
        {
            return _organizationName;
        }

        /// <summary>The version in Version.ini beside the helper ("Version=x" or the bare text), else its own.</summary>
        public string GetCurrentWELSAVOPackageVersion()
        {
            var versionFile = Path.Combine(Host.Folder, "Version.ini");
            if (File.Exists(versionFile))
            {
                var lines = File.ReadAllLines(versionFile).Select(l => l.Trim()).ToList();
                var line = lines.FirstOrDefault(l => l.Contains('=') && l[..l.IndexOf('=')].Trim().Equals("Version", StringComparison.OrdinalIgnoreCase))
                    ?? lines.FirstOrDefault(l => l.Length > 0 && !l.StartsWith('[') && !l.Contains('='));
                if (line != null)
                {
                    return line.Contains('=') ? line[(line.IndexOf('=') + 1)..].Trim() : line;
                }
            }
            return typeof(ConnectionService).Assembly.GetName().Version.ToString();
        }

        public bool IsEncryptedShow() => _isEncryptedShow;

        public bool SetIsEncryptedShow(bool isEncryptedShow) => _isEncryptedShow = isEncryptedShow;

        public void StopJsonRpcTransmission() => throw new NotSupportedException();

        /// <summary>The machine's ids and the device's unique id, for the phone to scan.</summary>
        public string GetQRStringForVCloudLogin()
        {
            var machine = Host.MachineInfo;
            return $"vcloud://login?sn={Uri.EscapeDataString(machine?.SerialNumber ?? "")}&dongle={Uri.EscapeDataString(machine?.DongleId ?? "")}&device={Uri.EscapeDataString(_status.UniqueId ?? "")}";
        }

        public bool GetCurrentDeviceStatusIsLogon() => IsLogon;

        public void SetIsSonopost(bool isSonopost) => throw new NotSupportedException();

        public FISUSMachineInfoForFlutter GetUSMachineInfoForFlutter() => throw new NotSupportedException();

        /// <summary>The front end asks the host to hide its page (notification 2).</summary>
        public void HideFlyinsonoPageForFlutter()
        {
            Host.Notify(WELSAVONotificationType.WELSAVOConnectHideFlyinsonoPageEvent);
        }

        /// <summary>The front end asks the host to close its page (notification 3).</summary>
        public void CloseFlyinsonoPageForFlutter()
        {
            Host.Notify(WELSAVONotificationType.WELSAVOConnectCloseFlyinsonoPageEvent);
        }
    }
}

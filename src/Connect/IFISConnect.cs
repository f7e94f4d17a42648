/*
 * Client-facing connection interface: Connect returns a DeviceStatus, StatusChanged carries later
 * DeviceStatus values, and Status reads the state as a property. The two page events carry plain
 * EventArgs.
 */
using System;
using System.Collections.Generic;

namespace MelmeNix.Connect
{
    /// <summary>
    /// Interface released to UI client 
    /// </summary>
    public interface IFISConnect
    {
        event EventHandler<DeviceStatus> StatusChanged;
        DeviceStatus Status { get; }
        string UniqueId { get; }
        /// <summary>
        /// Every parameter after connectionInfo is optional, defaulting to false and empty strings;
        /// unlike IConnectionService.Connect, only a DeviceStatus comes back, not the full status
        /// info.
        /// </summary>
        DeviceStatus Connect(WELSAVOConnectionInfo connectionInfo, bool isUseOldTerminalSdk = false, string uniqueId = "", string terminalId = "");
        bool IsDefaultHospitalOrganizationName(string organizationName);
        void Disconnect();
        void Initialize();
        IEnumerable<string> GetOrganizations(string keyWord);
        bool UpdateDeviceOrganizationName(string organizationName, bool createNewOrganization);
        string GetOrganizationName();

        /// <summary>
        /// 获取二维码数据，用于扫码登录
        /// </summary>
        /// <returns></returns>
        string GetQRStringForVCloudLogin();
        // True - logon状态，False - 其他状态
        bool GetCurrentDeviceStatusIsLogon();

        /// <summary>
        /// 后台切换sdk版本状态
        /// </summary>
        /// <returns></returns>
        bool IsConnectWithOldServer();
        /// <summary>
        /// 隐藏flyinsono视图
        /// </summary>
        event EventHandler HideFlyinsonoPageEvent;
        /// <summary>
        /// 关闭flyinsono视图
        /// </summary>
        event EventHandler CloseFlyinsonoPageEvent;
    }
}

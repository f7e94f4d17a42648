/*
 * Declares the device connection contract: Connect returns a WELSAVODeviceStatusInfo for the
 * attempt, and WELSAVODeviceStatusChanged carries later status info. Other members update machine
 * info and features, manage the organization name, toggle encrypted display and stop transmission.
 * Members tagged with the ForFlutter attribute form a separate group.
 */
using System.Collections.Generic;
namespace MelmeNix.Connect
{
    public interface IConnectionService : IService
    {
        event System.EventHandler<WELSAVODeviceStatusInfo> WELSAVODeviceStatusChanged;
        void UpdateUltrasoundMachineInfo(UltrasoundMachineInfo ultrasoundMachineInfo);
        WELSAVOServerInfo GetFasterServer(bool isOldServer);
        /// <summary>
        /// terminalId defaults to an empty string, so callers may leave it out; the other three
        /// arguments are required.
        /// </summary>
        WELSAVODeviceStatusInfo Connect(WELSAVOConnectionInfo connectionInfo,bool isUseOldTerminalSdk,string uniqueId,string terminalId = "");
        void Disconnect();
        void UpdateFeatures(WELSAVOFeatureSettings featureSettings);
        IEnumerable<string> GetOrganizations(string keyWord);
        bool UpdateDeviceOrganizationName(string organizationName, bool createNewOrganization);
        string GetOrganizationName();
        string GetCurrentWELSAVOPackageVersion();
        bool IsEncryptedShow();
        bool SetIsEncryptedShow(bool isEncryptedShow);
        void StopJsonRpcTransmission();

        /// <summary>
        /// 获取二维码数据，用于扫码登录
        /// </summary>
        /// <returns></returns>
        string GetQRStringForVCloudLogin();

        // True - logon状态，False - 其他状态
        bool GetCurrentDeviceStatusIsLogon();

        void SetIsSonopost(bool isSonopost);

        // ForFlutter
        [WELSAVOAttribute("ForFlutter")]
        FISUSMachineInfoForFlutter GetUSMachineInfoForFlutter();
        [WELSAVOAttribute("ForFlutter")]
        void HideFlyinsonoPageForFlutter();
        [WELSAVOAttribute("ForFlutter")]
        void CloseFlyinsonoPageForFlutter();
    }
}

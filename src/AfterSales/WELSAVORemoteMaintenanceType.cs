/*
 * Numbers the remote-maintenance request kinds explicitly from one, so zero is not a named member;
 * results carry these values in RemoteMaintenanceType.
 */
namespace MelmeNix.AfterSales
{
    public enum WELSAVORemoteMaintenanceType
    {
        GetLog = 1,
        PushPatch = 2,
        RunExecuteApi = 3,
        /// <summary>
        /// 测试创建新的请求
        /// </summary>
        CreateNewRequest = 4,
        TestCreateWindow = 5,
        TestMultiFile = 6,
        TestSchedule = 7,
        TestStart = 8,
        TestStartSingle = 9,
        ExecuteProbeApplication = 10,
        GetDeviceScreenShot=11,
        ExecuteProbeApplicationSetting = 12,
        ExecuteSystemSetting =13,
        ExecutePrinterSetting=14,
        UpdateMonitorRGB = 15,
    }
}

/*
 * Lists after-sales task kinds, implicitly numbered from zero, so inserting a member shifts every
 * later value.
 */
namespace MelmeNix.AfterSales
{
    public enum WELSAVOTaskType
    {
        Connect,
        PushPatch,
        GetLog,
        ExcuteApi,
        Disconnect,
        UpdateProbeApplication,
        UpdateProbeApplicationSetting,
        GetScreenshot,
        UpdateSystemSetting,
        ApplyLicense,
        TestDicomServer,
        StartTrialAllOption,
        UpdatePrinterSetting,
        UpdateMonitorRGB,
    }
}

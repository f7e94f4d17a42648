using MelmeNix.AfterSales;

namespace MelmeNix.Tests;

/// <summary>The host's after-sales tasks, one for each task interface, as a host hands them to Enable.</summary>
public class HostTask : WELSAVOAfterSalesTask
{
    public HostTask(WELSAVORemoteMaintenanceType type) : base(type) { }

    public int ExecuteCount { get; private set; }

    public override void Execute() => ExecuteCount++;
    protected override void OnDownloadProgressChanged(double downloadProgress) { }
    protected override void OnUploadProgressChanged(double uploadProgress) { }
    protected override void OnDownloadResultRaised(bool isSuccess) { }
    protected override void OnUploadResultRaised(bool isSuccess, string fileToken) { }
    protected override void OnCancel(bool fromRemoteService) { }
}

public class GetLogTask() : HostTask(WELSAVORemoteMaintenanceType.GetLog), IGetLogTask;
public class PushPatchTask() : HostTask(WELSAVORemoteMaintenanceType.PushPatch), IPushPatchTask;
public class RunExecuteApiTask() : HostTask(WELSAVORemoteMaintenanceType.RunExecuteApi), IRunExecuteApiTask;
public class ExecuteProbeApplicationTask() : HostTask(WELSAVORemoteMaintenanceType.ExecuteProbeApplication), IExecuteProbeApplicationTask;
public class GetDeviceScreenShotTask() : HostTask(WELSAVORemoteMaintenanceType.GetDeviceScreenShot), IGetDeviceScreenShotTask;
public class ExecuteProbeApplicationSettingTask() : HostTask(WELSAVORemoteMaintenanceType.ExecuteProbeApplicationSetting), IExecuteProbeApplicationSettingTask;
public class ExecuteSystemSettingTask() : HostTask(WELSAVORemoteMaintenanceType.ExecuteSystemSetting), IExecuteSystemSettingTask;
public class ExecutePrinterSettingTask() : HostTask(WELSAVORemoteMaintenanceType.ExecutePrinterSetting), IExecutePrinterSettingTask;
public class UpdateMonitorRGBTask() : HostTask(WELSAVORemoteMaintenanceType.UpdateMonitorRGB), IUpdateMonitorRGBTask;

public static class HostTasks
{
    public static List<IFISAfterSalesTask> All() => new()
    {
        new GetLogTask(), new PushPatchTask(), new RunExecuteApiTask(), new ExecuteProbeApplicationTask(), new GetDeviceScreenShotTask(),
        new ExecuteProbeApplicationSettingTask(), new ExecuteSystemSettingTask(), new ExecutePrinterSettingTask(), new UpdateMonitorRGBTask(),
    };
}

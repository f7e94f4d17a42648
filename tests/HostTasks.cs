/*
 * Defines the after-sales task the tests hand to Enable, as a chain of callbacks on one temp path.
 * Execute writes the "Content" parameter to a fresh temp file and uploads it. The upload result
 * deletes that file and, on success, downloads the token back to a ".back" file. The download
 * result reads and deletes that file, then Report sends both a process result and a remote
 * maintenance result. The small subclasses pair a maintenance type with a task type and an
 * interface, and HostTasks.All builds one of each.
 */
using MelmeNix.AfterSales;

namespace MelmeNix.Tests;

/// <summary>
/// The host's after-sales task, as a host writes one: Execute uploads a file holding the request's
/// "Content", downloads it back by its token, then sends its results to the server.
/// </summary>
public class HostTask : WELSAVOAfterSalesTask
{
    /// <summary>
    /// The task type goes into the process result, separate from the base Type used in the
    /// maintenance result.
    /// </summary>
    private readonly WELSAVOTaskType _taskType;
    /// <summary>
    /// Set by each Execute and read by every later callback, so Execute must run before the result
    /// callbacks.
    /// </summary>
    private string _path = "";

    public HostTask(WELSAVORemoteMaintenanceType type, WELSAVOTaskType taskType) : base(type) => _taskType = taskType;

    public int ExecuteCount { get; private set; }
    public List<double> UploadProgress { get; } = new();
    public List<double> DownloadProgress { get; } = new();
    public string? FileToken { get; private set; }
    public string? Downloaded { get; private set; }
    public bool? CancelledFromServer { get; private set; }

    public override void Execute()
    {
        ExecuteCount++;
        // Each run gets a new unique file name, so a run that is repeated or overlaps another does
        // not reuse a path.
        _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        var content = WELSAVOAdditionParameters?.FirstOrDefault(p => p.Name == "Content")?.Value;
        // Without a Content parameter no file is written, but the upload of that path is still
        // attempted.
        if (content != null) File.WriteAllText(_path, content);
        UploadFile(_path);
    }

    protected override void OnUploadProgressChanged(double uploadProgress) => UploadProgress.Add(uploadProgress);
    protected override void OnDownloadProgressChanged(double downloadProgress) => DownloadProgress.Add(downloadProgress);

    protected override void OnUploadResultRaised(bool isSuccess, string fileToken)
    {
        // The uploaded file is deleted whatever the result, and the token is kept for both
        // reports.
        File.Delete(_path);
        FileToken = fileToken;
        // Success chains into a download to the ".back" file; failure reports at once, with
        // Downloaded left as it was.
        if (isSuccess) DownloadFile(fileToken, _path + ".back");
        else Report(false);
    }

    protected override void OnDownloadResultRaised(bool isSuccess)
    {
        // On failure Downloaded becomes null; File.Delete does not throw when the ".back" file was
        // never written.
        Downloaded = isSuccess ? File.ReadAllText(_path + ".back") : null;
        File.Delete(_path + ".back");
        Report(isSuccess);
    }

    protected override void OnCancel(bool fromRemoteService) => CancelledFromServer = fromRemoteService;

    private void Report(bool isSuccess)
    {
        // ClientId is fetched from the current proxy when the report is made, so a proxy made by a
        // restart is used.
        var master = WELSAVO.GetWELSAVOProxy().GetWELSAVOAfterSales().ClientId;
        // The status is Finished or Failed by the result, with the count 1 and FromTerminal fixed.
        SendProcessResultToServer(new WELSAVOProcessResult(master, _taskType, isSuccess ? WELSAVOTaskStatus.Finished : WELSAVOTaskStatus.Failed,
            DetailType, 1, WELSAVOProcessSource.FromTerminal, FileToken));
        SendRemoteMaintenanceResultToServer(new WELSAVORemoteMaintenanceResult(master, Downloaded, isSuccess, FileToken, Type, null));
    }
}

public class GetLogTask() : HostTask(WELSAVORemoteMaintenanceType.GetLog, WELSAVOTaskType.GetLog), IGetLogTask;
public class PushPatchTask() : HostTask(WELSAVORemoteMaintenanceType.PushPatch, WELSAVOTaskType.PushPatch), IPushPatchTask;
public class RunExecuteApiTask() : HostTask(WELSAVORemoteMaintenanceType.RunExecuteApi, WELSAVOTaskType.ExcuteApi), IRunExecuteApiTask;
public class ExecuteProbeApplicationTask() : HostTask(WELSAVORemoteMaintenanceType.ExecuteProbeApplication, WELSAVOTaskType.UpdateProbeApplication), IExecuteProbeApplicationTask;
public class GetDeviceScreenShotTask() : HostTask(WELSAVORemoteMaintenanceType.GetDeviceScreenShot, WELSAVOTaskType.GetScreenshot), IGetDeviceScreenShotTask;
public class ExecuteProbeApplicationSettingTask() : HostTask(WELSAVORemoteMaintenanceType.ExecuteProbeApplicationSetting, WELSAVOTaskType.UpdateProbeApplicationSetting), IExecuteProbeApplicationSettingTask;
public class ExecuteSystemSettingTask() : HostTask(WELSAVORemoteMaintenanceType.ExecuteSystemSetting, WELSAVOTaskType.UpdateSystemSetting), IExecuteSystemSettingTask;
public class ExecutePrinterSettingTask() : HostTask(WELSAVORemoteMaintenanceType.ExecutePrinterSetting, WELSAVOTaskType.UpdatePrinterSetting), IExecutePrinterSettingTask;
public class UpdateMonitorRGBTask() : HostTask(WELSAVORemoteMaintenanceType.UpdateMonitorRGB, WELSAVOTaskType.UpdateMonitorRGB), IUpdateMonitorRGBTask;
/// <summary>
/// This class takes both the printer and the monitor interfaces but reports as a printer-setting
/// task.
/// </summary>
public class PrinterAndMonitorTask() : HostTask(WELSAVORemoteMaintenanceType.ExecutePrinterSetting, WELSAVOTaskType.UpdatePrinterSetting), IExecutePrinterSettingTask, IUpdateMonitorRGBTask;

public static class HostTasks
{
    /// <summary>
    /// Each call builds new instances, one per single-interface task; PrinterAndMonitorTask is not
    /// included.
    /// </summary>
    public static List<IFISAfterSalesTask> All() => new()
    {
        new GetLogTask(), new PushPatchTask(), new RunExecuteApiTask(), new ExecuteProbeApplicationTask(), new GetDeviceScreenShotTask(),
        new ExecuteProbeApplicationSettingTask(), new ExecuteSystemSettingTask(), new ExecutePrinterSettingTask(), new UpdateMonitorRGBTask(),
    };
}

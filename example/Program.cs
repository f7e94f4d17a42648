// The host's part, in short: enable the library, log the device on, show what came up, disable.
// Usage: dotnet run --project example -- <account> <password>   (accounts: stubs/WELSAVO/WELSAVOData.json)
using MelmeNix;
using MelmeNix.AfterSales;
using MelmeNix.Connect;

var folder = AppContext.BaseDirectory;
// The first argument is the account and the second the password; each falls back to a default when
// it is missing.
var account = args.Length > 0 ? args[0] : "device01";
var password = args.Length > 1 ? args[1] : "pass01";

// Subscribed before Enable and Connect, so any Error-category message they raise reaches the
// console; other categories are dropped.
WELSAVO.WELSAVOLogInfoNotificated += (_, e) =>
{
    if (e.LogType == WELSAVODeviceLogCategory.Error) Console.WriteLine($"[library] {e.Msg}");
};
var info = new UltrasoundMachineInfo("SN-001", "DG-001", false, "North Hospital", "M9", "2.1.9000", "Linux", "x64", 1280, 1024, folder);
// One task for each after-sales marker interface, which Enable expects.
var tasks = new List<IFISAfterSalesTask>
{
    new GetLogTask(), new PushPatchTask(), new RunExecuteApiTask(), new ExecuteProbeApplicationTask(), new GetDeviceScreenShotTask(),
    new ExecuteProbeApplicationSettingTask(), new ExecuteSystemSettingTask(), new ExecutePrinterSettingTask(), new UpdateMonitorRGBTask(),
};
// A null proxy means enabling failed, and the program exits with code 1.
var proxy = WELSAVO.Enable(info, tasks);
if (proxy == null)
{
    Console.WriteLine("Enable failed.");
    return 1;
}
// Prints the names of the features created and disposed each time the proxy reports an update.
proxy.FeatureUpdated += (_, e) => Console.WriteLine($"Features made: {string.Join(", ", e.CreateFeatureList)}; dropped: {string.Join(", ", e.DisposeFeatureList)}");

var connect = proxy.GetWELSAVOConnect();
// Runs before CurrentServer is read, because it may replace that server with the faster one it
// finds and store it in WELSAVO.WELSAVOSettingsInfo.
connect.Initialize();
var server = WELSAVO.WELSAVOSettingsInfo.CurrentServer;
Console.WriteLine($"Server: {server.DisplayName} ({server})");
// Returns the status Connect ends with; on an exception it is logged, and the prior status
// (Offline at start) comes back.
var status = connect.Connect(new WELSAVOConnectionInfo(server, new WELSAVOAccountInfo(account, password, true)));
Console.WriteLine($"Status: {status}, unique id: {connect.UniqueId}");
Thread.Sleep(500);
// An empty keyword is passed; both calls return empty results instead of throwing when the service
// fails.
Console.WriteLine($"Organization: {connect.GetOrganizationName()}; all: {string.Join(", ", connect.GetOrganizations(""))}");

// Status goes Offline only if the service call succeeds.
connect.Disconnect();
Console.WriteLine($"Status: {connect.Status}");
WELSAVO.Disable();
// Uses the status captured from Connect, not the one after Disconnect: 0 for Logon, 2 otherwise.
return status == DeviceStatus.Logon ? 0 : 2;

/// <summary>The host's after-sales tasks: Enable wants one for each task interface. Here they only report.</summary>
class ExampleTask(WELSAVORemoteMaintenanceType type) : WELSAVOAfterSalesTask(type)
{
    /// <summary>
    /// Only reports; the progress, result and cancel hooks below do nothing.
    /// </summary>
    public override void Execute() => Console.WriteLine($"After-sales task {Type} asked for");
    protected override void OnDownloadProgressChanged(double downloadProgress) { }
    protected override void OnUploadProgressChanged(double uploadProgress) { }
    protected override void OnDownloadResultRaised(bool isSuccess) { }
    protected override void OnUploadResultRaised(bool isSuccess, string fileToken) { }
    protected override void OnCancel(bool fromRemoteService) { }
}

/// <summary>
/// Each subclass pairs one maintenance type with its marker interface.
/// </summary>
class GetLogTask() : ExampleTask(WELSAVORemoteMaintenanceType.GetLog), IGetLogTask;
class PushPatchTask() : ExampleTask(WELSAVORemoteMaintenanceType.PushPatch), IPushPatchTask;
class RunExecuteApiTask() : ExampleTask(WELSAVORemoteMaintenanceType.RunExecuteApi), IRunExecuteApiTask;
class ExecuteProbeApplicationTask() : ExampleTask(WELSAVORemoteMaintenanceType.ExecuteProbeApplication), IExecuteProbeApplicationTask;
class GetDeviceScreenShotTask() : ExampleTask(WELSAVORemoteMaintenanceType.GetDeviceScreenShot), IGetDeviceScreenShotTask;
class ExecuteProbeApplicationSettingTask() : ExampleTask(WELSAVORemoteMaintenanceType.ExecuteProbeApplicationSetting), IExecuteProbeApplicationSettingTask;
class ExecuteSystemSettingTask() : ExampleTask(WELSAVORemoteMaintenanceType.ExecuteSystemSetting), IExecuteSystemSettingTask;
class ExecutePrinterSettingTask() : ExampleTask(WELSAVORemoteMaintenanceType.ExecutePrinterSetting), IExecutePrinterSettingTask;
class UpdateMonitorRGBTask() : ExampleTask(WELSAVORemoteMaintenanceType.UpdateMonitorRGB), IUpdateMonitorRGBTask;

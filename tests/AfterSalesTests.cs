/*
 * Exercises the after-sales feature from end to end. StandIn enables the library with the host's
 * task objects, and the test plays the server through s.Control.Notify with serialized maintenance
 * requests and progress reports. It then reads what reached the helper through s.Control.Recorded,
 * which Results<T> turns back into typed results. LogonWithAfterSales runs first in each scenario,
 * so the feature exists after logon. The checks cover the current task, execution counts, upload
 * and download progress, results, server-side cancellation, force disconnect and which task lists
 * Enable accepts.
 */
using System.Globalization;
using System.Text.Json;
using MelmeNix.AfterSales;

namespace MelmeNix.Tests;

/// <summary>J24: after-sales remote maintenance, the server played through the stand-in's own service.</summary>
public class AfterSalesTests
{
    [Fact]
    public void ServerRequestsRunTheHostsTasksAndTheirResultsReachTheHelper()
    {
        // The loop below expects each of these very objects to become CurrentTask in turn, so the
        // same list is both handed to Enable and iterated.
        var tasks = HostTasks.All();
        using var s = LogonWithAfterSales(tasks);
        var afterSales = s.Proxy!.GetWELSAVOAfterSales();
        var masters = new List<string?>();
        var current = new List<WELSAVOAfterSalesTask>();
        // m?.UserId records null when the master leaves, which the final check on masters relies
        // on.
        afterSales.MasterChanged += (_, m) => masters.Add(m?.UserId);
        afterSales.CurrentTaskChanged += (_, t) => current.Add(t);

        // ClientId is expected to follow the server's choice of master asynchronously, hence the
        // wait.
        s.Control.SetAfterSalesMaster("engineer01", "Engineer");
        Assert.True(StandIn.WaitFor(() => afterSales.ClientId == "engineer01"));

        // done counts the requests sent, so each wait can tell when exactly one more result has
        // been recorded.
        var done = 0;
        // Progress arrives as JSON numbers; a comma-decimal culture on the library's threads must not misread them.
        var culture = CultureInfo.DefaultThreadCurrentCulture;
        CultureInfo.DefaultThreadCurrentCulture = StandIn.CommaDecimalCulture();
        try
        {
            foreach (HostTask task in tasks)
            {
                // Each request carries its own content, e.g. "GetLog: a file of more than one
                // chunk" for a GetLog task, so the download and result checks can tell the tasks
                // apart.
                var content = $"{task.Type}: a file of more than one chunk";
                Request(s, task.Type, new WELSAVOAdditionParameter("Content", "String", content));
                done++;
                Assert.True(StandIn.WaitFor(() => Results<WELSAVORemoteMaintenanceResult>(s).Length == done));
                // current[^1] is the last task raised by CurrentTaskChanged, and it must be the
                // same object as the loop's task.
                Assert.Same(task, current[^1]);
                Assert.Equal(1, task.ExecuteCount);
                // More than one progress report is required, ending at exactly 1, with every value
                // between 0 and 1. A culture that misread the numbers would break this.
                Assert.True(task.UploadProgress.Count > 1 && task.UploadProgress[^1] == 1);
                Assert.All(task.UploadProgress, p => Assert.InRange(p, 0, 1));
                // Download progress must repeat upload progress value for value.
                Assert.Equal(task.UploadProgress, task.DownloadProgress);
                Assert.Equal(content, task.Downloaded);
                var result = Results<WELSAVORemoteMaintenanceResult>(s)[^1];
                // The result is addressed to the master and carries the request's content, and its
                // Result field holds the task's FileToken.
                Assert.Equal(("engineer01", content, true, task.FileToken, task.Type), (result.TargetId, result.Content, result.IsSuccess, result.Result, result.RemoteMaintenanceType));
                var process = Results<WELSAVOProcessResult>(s)[^1];
                Assert.Equal((WELSAVOTaskStatus.Finished, task.FileToken), (process.RunTaskStatus, process.FileToken));
            }
        }
        finally
        {
            // DefaultThreadCurrentCulture is process-wide, so it is restored in finally, even when
            // an assertion fails.
            CultureInfo.DefaultThreadCurrentCulture = culture;
        }

        // After the loop the last task stays current and receives the following progress reports.
        var last = (HostTask)afterSales.CurrentTask;
        ServerProgress(s, 0.5, WELSAVOProgressStatus.Progressing, WELSAVODetailType.UpdateMonitorRGB);
        Assert.True(StandIn.WaitFor(() => last.ProgressPercent == 0.5));
        // A Canceled report from the server must set Cancelled, mark the cancellation as coming
        // from the server and trigger the task's cancellation token.
        ServerProgress(s, 0.5, WELSAVOProgressStatus.Canceled, WELSAVODetailType.Canceling);
        Assert.True(StandIn.WaitFor(() => last.Status == AfterSalesCommandStatus.Cancelled));
        Assert.Equal((AfterSalesCommandStatus.Cancelled, true, true), (last.Status, last.CancelledFromServer, last.CancellationTokenSource.IsCancellationRequested));

        // The disconnect is expected to clear ClientId and raise MasterChanged with null. It must
        // also record the departing master's id as a JSON string under AfterSalesForceDisconnect.
        afterSales.ForceDisconnect();
        Assert.True(StandIn.WaitFor(() => afterSales.ClientId == null));
        Assert.Equal(new[] { "engineer01", null }, masters);
        Assert.Equal(new[] { "\"engineer01\"" }, s.Control.Recorded("AfterSalesForceDisconnect"));
    }

    [Fact]
    public void TaskFollowsServerProgressFailedUploadsAndTheNextRequest()
    {
        using var s = LogonWithAfterSales(HostTasks.All());
        var afterSales = s.Proxy!.GetWELSAVOAfterSales();

        // This GetLog request has no Content parameter. The test expects an empty FileToken and an
        // unsuccessful result, yet the task still becomes current.
        Request(s, WELSAVORemoteMaintenanceType.GetLog);
        Assert.True(StandIn.WaitFor(() => Results<WELSAVORemoteMaintenanceResult>(s).Length == 1));
        var task = (HostTask)afterSales.CurrentTask;
        Assert.Equal(("", false), (task.FileToken, Results<WELSAVORemoteMaintenanceResult>(s)[0].IsSuccess));

        var changes = 0;
        task.ProgressChanged += (_, _) => changes++;
        ServerProgress(s, 0.4, WELSAVOProgressStatus.Progressing, WELSAVODetailType.DownloadLog);
        // The report repeats the previous one exactly. Together with the Failed report, it must
        // leave changes at 1, so neither the repeat nor the failure raises ProgressChanged.
        ServerProgress(s, 0.4, WELSAVOProgressStatus.Progressing, WELSAVODetailType.DownloadLog);
        // A Failed report at 0.9 keeps the percent at 0.4 and Status at None, while ProgressStatus
        // and DetailType take the reported values.
        ServerProgress(s, 0.9, WELSAVOProgressStatus.Failed, WELSAVODetailType.GetLogError);
        Assert.True(StandIn.WaitFor(() => task.ProgressStatus == WELSAVOProgressStatus.Failed));
        Assert.Equal((0.4, WELSAVOProgressStatus.Failed, WELSAVODetailType.GetLogError, AfterSalesCommandStatus.None, 1),
            (task.ProgressPercent, task.ProgressStatus, task.DetailType, task.Status, changes));
        // A Finished report at 0.2 is expected to set the percent to 1.0, not 0.2, set
        // RequestSuccess and raise ProgressChanged once more.
        ServerProgress(s, 0.2, WELSAVOProgressStatus.Finished, WELSAVODetailType.GetLogSuccess);
        Assert.True(StandIn.WaitFor(() => task.ProgressStatus == WELSAVOProgressStatus.Finished));
        Assert.Equal((1.0, AfterSalesCommandStatus.RequestSuccess, 2), (task.ProgressPercent, task.Status, changes));

        // A second GetLog request reuses the same task object. Its ExecuteCount becomes 2, and
        // Status, percent and CancelledFromServer are reset.
        Request(s, WELSAVORemoteMaintenanceType.GetLog, new WELSAVOAdditionParameter("Content", "String", "log"));
        Assert.True(StandIn.WaitFor(() => Results<WELSAVORemoteMaintenanceResult>(s).Length == 2));
        Assert.Equal((2, "log", AfterSalesCommandStatus.None, 0.0, false), (task.ExecuteCount, task.Downloaded, task.Status, task.ProgressPercent, task.CancelledFromServer));

        // A request of another type clears CurrentTask and cancels the previous task locally, so
        // CancelledFromServer stays false.
        Request(s, WELSAVORemoteMaintenanceType.TestStart);
        Assert.True(StandIn.WaitFor(() => afterSales.CurrentTask == null));
        Assert.Equal((AfterSalesCommandStatus.Cancelled, false), (task.Status, task.CancelledFromServer));
    }

    [Fact]
    public void EnableRefusesTasksThatMissAnInterfaceAndTakesOneThatCoversTwo()
    {
        var logs = new List<string>();
        // Log messages may arrive on other threads, hence the lock.
        EventHandler<WELSAVOLogEventArgs> onLog = (_, e) => { lock (logs) logs.Add(e.Msg); };
        WELSAVO.WELSAVOLogInfoNotificated += onLog;
        try
        {
            var info = new UltrasoundMachineInfo("SN-001", "DG-001", false, "North Hospital", "M9", "2.1.9000", "Linux", "x64",
                1280, 1024, Path.GetTempPath(), Path.Combine(Path.GetTempPath(), "helper.log"), platform: WELSAVOPlatform.Windows);
            // Without a task for IUpdateMonitorRGBTask, Enable returns null and logs the missing
            // interface.
            Assert.Null(WELSAVO.Enable(info, HostTasks.All().Where(t => t is not IUpdateMonitorRGBTask).ToList()));
            // A null task list also gives null, with its own log line.
            Assert.Null(WELSAVO.Enable(info, null!));
            Assert.Contains(logs, l => l.Contains("IUpdateMonitorRGBTask not implemented"));
            Assert.Contains(logs, l => l.Contains("AfterSalesCommands not implemented"));
            // One class may cover two task interfaces.
            using (StandIn.Enable(WELSAVOPlatform.Windows, HostTasks.All().Where(t => t is not (IExecutePrinterSettingTask or IUpdateMonitorRGBTask)).Append(new PrinterAndMonitorTask()).ToList())) { }
        }
        finally
        {
            // WELSAVOLogInfoNotificated is a static event, so the handler is removed in finally
            // and collects no other test's logs.
            WELSAVO.WELSAVOLogInfoNotificated -= onLog;
        }
    }

    /// <summary>
    /// AfterSalesEnabled is set and saved before Logon. The test fails here if the after-sales
    /// feature is missing after logon.
    /// </summary>
    private static StandIn LogonWithAfterSales(List<IFISAfterSalesTask> tasks)
    {
        var s = StandIn.Enable(WELSAVOPlatform.Windows, tasks);
        WELSAVO.WELSAVOSettingsInfo.AfterSalesEnabled = true;
        WELSAVO.SaveSettings();
        s.Logon();
        Assert.NotNull(s.Proxy!.GetWELSAVOAfterSales());
        return s;
    }

    /// <summary>
    /// Plays a maintenance request from engineer01 as notification 706, with the given parameters.
    /// </summary>
    private static void Request(StandIn s, WELSAVORemoteMaintenanceType type, params WELSAVOAdditionParameter[] parameters) =>
        s.Control.Notify(706, JsonSerializer.Serialize(new WELSAVORemoteMaintenanceInfo(type, "engineer01", parameters)));

    private static void ServerProgress(StandIn s, double percent, WELSAVOProgressStatus status, WELSAVODetailType detail) =>
        s.Control.Notify(701, JsonSerializer.Serialize(new WELSAVOProcessInfo(percent, status, detail)));

    /// <summary>
    /// The key is "AfterSales" plus the type name without its first seven characters:
    /// WELSAVORemoteMaintenanceResult gives AfterSalesRemoteMaintenanceResult. Each recorded entry
    /// is deserialized as one result.
    /// </summary>
    private static T[] Results<T>(StandIn s) =>
        s.Control.Recorded("AfterSales" + typeof(T).Name[7..]).Select(r => JsonSerializer.Deserialize<T>(r)!).ToArray();
}

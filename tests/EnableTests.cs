/*
 * Exercises enabling the WELSAVO helper on Windows and Android through StandIn.Enable, then checks
 * the helper process, the pairing log, the organization name and the device status. The refusal
 * tests call WELSAVO.Enable directly and read its static log event. They remove their handlers in
 * finally blocks so that later tests never see them. Disable is checked by the process being gone
 * and by rebinding loopback ports 8090 and 8091. The crash test kills the process and waits for
 * the restart event to hand over a new proxy, and the version test reads back the machine info
 * payloads the control side recorded as JSON.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using MelmeNix.Connect;

namespace MelmeNix.Tests;

/// <summary>J1–J5: enable on both platforms, its refusals, disable, the crash watch, versions and machine info.</summary>
public class EnableTests
{
    /// <summary>
    /// True while any process named WELSAVO is listed and has not exited, so it proves both that
    /// Enable started the helper and that Disable or a refusal left none running.
    /// </summary>
    private static bool HelperRuns => Process.GetProcessesByName("WELSAVO").Any(p => !p.HasExited);

    [Fact]
    public void EnableOnWindowsStartsAndPairsTheHelper()
    {
        using var standIn = StandIn.Enable();
        Assert.True(HelperRuns);
        Assert.Contains(standIn.Logs, l => l.Msg.Contains("Pair WELSAVO Exe Success"));
        // The pairing line may reach the helper's log file after Enable returns, so the test polls
        // with WaitFor instead of reading the file once.
        Assert.True(StandIn.WaitFor(() => File.ReadAllText(standIn.Info.WELSAVOLogPath).Contains("Paired with")));
        Assert.Equal("North Hospital", standIn.Connect.GetOrganizationName());
        // Being enabled is not being logged on: the status stays Offline until Logon is called,
        // which the disable test shows returning Logon.
        Assert.Equal(DeviceStatus.Offline, standIn.Connect.Status);
    }

    [Fact]
    public void EnableRefusesMissingInfoEmptyFolderAndASecondEnable()
    {
        var logs = new List<string>();
        // The list is locked because the static event may fire on a thread other than the test's.
        EventHandler<WELSAVOLogEventArgs> onLog = (_, e) => { lock (logs) logs.Add(e.Msg); };
        WELSAVO.WELSAVOLogInfoNotificated += onLog;
        try
        {
            Assert.Null(WELSAVO.Enable(null!, HostTasks.All()));
            // The info's last argument is the empty string, and Enable refuses it with a log line
            // naming WELSAVOFolder as empty.
            Assert.Null(WELSAVO.Enable(new UltrasoundMachineInfo("SN", "DG", false, "O", "M", "2.1", "L", "x", 1, 1, ""), HostTasks.All()));
            Assert.Contains(logs, l => l.Contains("WELSAVOFolder is empty"));
            // Neither refusal may leave a helper process behind.
            Assert.False(HelperRuns);

            using var standIn = StandIn.Enable();
            // A second Enable starts nothing new: it returns the very proxy already in use and
            // logs that it was enabled already.
            Assert.Same(standIn.Proxy, WELSAVO.Enable(standIn.Info, HostTasks.All()));
            Assert.Contains(logs, l => l.Contains("has been Enabled already"));
        }
        finally
        {
            // The event is static, so without this unsubscribe the handler would keep filling this
            // list during later tests.
            WELSAVO.WELSAVOLogInfoNotificated -= onLog;
        }
    }

    [Fact]
    public void EnableOnAndroidUsesTheRunningHelper()
    {
        using var standIn = StandIn.Enable(WELSAVOPlatform.Android);
        // On Android no pairing step runs, so no "Pair WELSAVO Exe" line appears, yet the
        // organization name still comes through.
        Assert.DoesNotContain(standIn.Logs, l => l.Msg.Contains("Pair WELSAVO Exe"));
        Assert.Equal("North Hospital", standIn.Connect.GetOrganizationName());
        // The last UltrasoundMachineInfo payload sent to the helper must carry the Android
        // platform value as an integer.
        Assert.Equal((int)WELSAVOPlatform.Android, Json(standIn.Control.Recorded("UltrasoundMachineInfo").Last()).GetProperty("Platform").GetInt32());
    }

    [Fact]
    public void DisableStopsTheHelperAndFreesThePorts()
    {
        // The test disposes by hand, without using, so the checks below run after disable.
        var standIn = StandIn.Enable();
        standIn.Dispose();
        Assert.False(HelperRuns);
        // TcpListener.Start throws if a port is still bound, so a clean Start and Stop on both
        // ports proves that disable released them.
        foreach (var port in new[] { 8090, 8091 })
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            listener.Stop();
        }
        // A fresh enable after a disable must still be able to log on.
        using var again = StandIn.Enable();
        Assert.Equal(DeviceStatus.Logon, again.Logon());
    }

    [Fact]
    public void CrashedHelperIsRestartedWithANewProxy()
    {
        using var standIn = StandIn.Enable();
        WELSAVOProxy? restarted = null;
        var crashed = false;
        EventHandler onCrash = (_, _) => crashed = true;
        EventHandler<WELSAVOProxy> onRestart = (_, proxy) => restarted = proxy;
        WELSAVO.WELSAVOAbnormalCrashed += onCrash;
        WELSAVO.RestartedAfterCrashed += onRestart;
        try
        {
            // Killing every WELSAVO process stands for a crash: the watch must raise the crash
            // event and then the restart event.
            foreach (var process in Process.GetProcessesByName("WELSAVO")) process.Kill();
            Assert.True(StandIn.WaitFor(() => restarted != null, 30000));
            Assert.True(crashed);
            // A restart makes a new proxy, and GetWELSAVOProxy must return the new one, not the
            // one StandIn holds.
            Assert.NotSame(standIn.Proxy, restarted);
            Assert.Same(restarted, WELSAVO.GetWELSAVOProxy());
            Assert.True(HelperRuns);
            Assert.Equal("North Hospital", restarted!.GetWELSAVOConnect().GetOrganizationName());
        }
        finally
        {
            WELSAVO.WELSAVOAbnormalCrashed -= onCrash;
            WELSAVO.RestartedAfterCrashed -= onRestart;
        }
    }

    [Fact]
    public void VersionsAndMachineInfoReachTheHelper()
    {
        using var standIn = StandIn.Enable();
        // The library version comes from the assembly's own version number.
        Assert.Equal(typeof(WELSAVO).Assembly.GetName().Version!.ToString(), WELSAVO.GetCurrentMelmeNixVersion());
        // Version.ini is written after Enable and still read back, so the package version is read
        // from the helper folder on each call.
        File.WriteAllText(Path.Combine(standIn.Folder, "Version.ini"), "[Package]\nVersion=3.4.5\n");
        Assert.Equal("3.4.5", WELSAVO.GetCurrentWELSAVOPackageVersion());

        // Updating the info after enable must reach the helper as a new recorded payload and also
        // replace the static UltrasoundMachineInfo.
        WELSAVO.UpdateUltrasoundMachineInfo(new UltrasoundMachineInfo("SN-002", "DG-002", true, "South Hospital", "M10", "2.2.0", "Linux", "x64",
            1920, 1080, standIn.Folder, standIn.Info.WELSAVOLogPath));
        var sent = Json(standIn.Control.Recorded("UltrasoundMachineInfo").Last());
        Assert.Equal("SN-002", sent.GetProperty("SerialNumber").GetString());
        Assert.Equal(1920, sent.GetProperty("USScreenWidth").GetInt32());
        Assert.Equal("SN-002", WELSAVO.UltrasoundMachineInfo.SerialNumber);
    }

    private static JsonElement Json(string json) => JsonDocument.Parse(json).RootElement;
}

/*
 * Tests package download and upgrade through IFISUpgrader on both platforms. Upgrade queues
 * download progress and results from the upgrader and counts the static ReadyToUpgrade and
 * UpgradeFinished events. It must be disposed so that it unsubscribes from those events before the
 * next test. HelperId finds the single running WELSAVO process, which lets a test tell whether the
 * helper was restarted.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO.Compression;
using System.Text.Json;
using MelmeNix.Upgrade;

namespace MelmeNix.Tests;

/// <summary>J12: package download and upgrade, both platforms.</summary>
public class UpgradeTests
{
    private sealed class Upgrade : IDisposable
    {
        public readonly ConcurrentQueue<double> Progress = new();
        public readonly ConcurrentQueue<WELSAVOUpgradeResultType> Results = new();
        /// <summary>
        /// Raised through Interlocked by the handlers below, and read directly by the asserts and
        /// WaitFor polls.
        /// </summary>
        public int Ready, Finished;

        public Upgrade(IFISUpgrader upgrader)
        {
            upgrader.DownloadProgressChanged += (_, p) => Progress.Enqueue(p);
            upgrader.ResultEventRaised += (_, r) => Results.Enqueue(r);
            WELSAVO.ReadyToUpgrade += OnReady;
            WELSAVO.UpgradeFinished += OnFinished;
        }

        private void OnReady(object? sender, EventArgs e) => Interlocked.Increment(ref Ready);

        private void OnFinished(object? sender, EventArgs e) => Interlocked.Increment(ref Finished);

        public void Dispose()
        {
            WELSAVO.ReadyToUpgrade -= OnReady;
            WELSAVO.UpgradeFinished -= OnFinished;
        }
    }

    /// <summary>
    /// Single throws when no WELSAVO process, or more than one, is running, so these tests need
    /// exactly one helper alive.
    /// </summary>
    private static int HelperId() => Process.GetProcessesByName("WELSAVO").Single().Id;

    [Fact]
    public void DownloadReportsProgressAndItsResult()
    {
        using var standIn = StandIn.Enable();
        standIn.Logon();
        var upgrader = standIn.Proxy!.GetWELSAVOUpgrader();
        using var upgrade = new Upgrade(upgrader);
        var package = Path.Combine(standIn.Folder, "download", "package.zip");
        Directory.CreateDirectory(Path.GetDirectoryName(package)!);

        // The latest package is version 2.1.0 with patch type WELSAVOPatch, and its FileUrl is
        // what DownloadPackage is given.
        var latest = upgrader.GetLatestPackageInfo();
        Assert.Equal(("2.1.0", WELSAVODevicePatchType.WELSAVOPatch), (latest.Version, latest.PatchType));
        upgrader.DownloadPackage(latest.FileUrl, package);
        Assert.True(StandIn.WaitFor(() => upgrade.Results.Contains(WELSAVOUpgradeResultType.DownloadFinished)));
        // Progress comes in tenths, eleven values from 0 to 1. Rounding to two places absorbs
        // floating-point drift such as 0.30000000000000004.
        Assert.Equal(new[] { 0.0, 0.1, 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9, 1.0 }, upgrade.Progress.Select(p => Math.Round(p, 2)));
        using (var zip = ZipFile.OpenRead(package))
        {
            // Backslashes are turned into slashes so the entry matches whichever separator the zip
            // uses.
            Assert.Contains(zip.Entries, e => e.FullName.Replace('\\', '/') == "Windows/Version.ini");
        }

        // An argument that names no known package ends with DownloadFailed.
        upgrader.DownloadPackage("9.9.9", package + "2");
        Assert.True(StandIn.WaitFor(() => upgrade.Results.Contains(WELSAVOUpgradeResultType.DownloadFailed)));

        // An upgrade cancelled right after it starts reports Cancelled and leaves no
        // WELSAVOPackage.zip. A later download still finishes, and ReadyToUpgrade is never raised.
        upgrader.UpgradetheLatestWELSAVOPackage();
        upgrader.Cancel();
        Assert.True(StandIn.WaitFor(() => upgrade.Results.Contains(WELSAVOUpgradeResultType.Cancelled)));
        Assert.False(File.Exists(Path.Combine(standIn.Folder, "WELSAVOPackage.zip")));
        upgrader.DownloadPackage(latest.FileUrl, package + "3");
        Assert.True(StandIn.WaitFor(() => upgrade.Results.Count(r => r == WELSAVOUpgradeResultType.DownloadFinished) == 2));
        Assert.Equal(0, upgrade.Ready);
    }

    [Fact]
    public void DownloadFailsWhenTheHelperCannotBeReached()
    {
        using var standIn = StandIn.Enable(WELSAVOPlatform.Android);
        standIn.Logon();
        var upgrader = standIn.Proxy!.GetWELSAVOUpgrader();
        using var upgrade = new Upgrade(upgrader);
        // With the Android helper killed, Results is checked without waiting and must hold only
        // DownloadFailed.
        standIn.StopHelper();
        upgrader.DownloadPackage("2.1.0", Path.Combine(standIn.Folder, "package.zip"));
        Assert.Equal(new[] { WELSAVOUpgradeResultType.DownloadFailed }, upgrade.Results);
    }

    [Fact]
    public void UpgradeOnWindowsMovesThePackageInAndRestartsTheHelper()
    {
        using var standIn = StandIn.Enable();
        standIn.Logon();
        using var upgrade = new Upgrade(standIn.Proxy!.GetWELSAVOUpgrader());
        var helper = HelperId();
        var packages = Path.Combine(standIn.Folder, "Packages");
        // Hiding the Packages folder stops the first upgrade attempt, and restoring it lets the
        // second one run. The asserts expect exactly one ReadyToUpgrade and one UpgradeFinished,
        // so the first attempt raised neither.
        Directory.Move(packages, packages + ".off");
        standIn.Proxy.GetWELSAVOUpgrader().UpgradetheLatestWELSAVOPackage();
        Directory.Move(packages + ".off", packages);

        standIn.Proxy.GetWELSAVOUpgrader().UpgradetheLatestWELSAVOPackage();

        // The wait is 30 s here. Afterwards the helper has a new process id, the library hands out
        // a new proxy, the version reads 2.1.0, ReleaseNotes.txt is in place and the
        // WELSAVOPackage folder is gone.
        Assert.True(StandIn.WaitFor(() => upgrade.Finished == 1, 30000));
        Assert.Equal(1, upgrade.Ready);
        Assert.NotEqual(helper, HelperId());
        Assert.NotSame(standIn.Proxy, WELSAVO.GetWELSAVOProxy());
        Assert.Equal("2.1.0", WELSAVO.GetCurrentWELSAVOPackageVersion());
        Assert.True(File.Exists(Path.Combine(standIn.Folder, "ReleaseNotes.txt")));
        Assert.False(Directory.Exists(Path.Combine(standIn.Folder, "WELSAVOPackage")));
    }

    [Fact]
    public void ForcedUpgradeOnAndroidMovesThePackageInWithTheVersionFileLast()
    {
        using var standIn = StandIn.Enable(WELSAVOPlatform.Android);
        // Writing Version=2.0.0 before log-on makes the installed version older than the 2.1.0
        // package.
        File.WriteAllText(Path.Combine(standIn.Folder, "Version.ini"), "Version=2.0.0");
        standIn.Logon();
        var upgrader = standIn.Proxy!.GetWELSAVOUpgrader();
        using var upgrade = new Upgrade(upgrader);
        var helper = HelperId();
        var appeared = new ConcurrentQueue<string>();
        // The watcher records created and renamed names in order, so the test can check that
        // ReleaseNotes.txt lands before Version.ini.
        using var watcher = new FileSystemWatcher(standIn.Folder) { EnableRaisingEvents = true };
        watcher.Created += (_, e) => appeared.Enqueue(e.Name!);
        watcher.Renamed += (_, e) => appeared.Enqueue(e.Name!);

        // The upgrade starts from the service side: Control.Notify carries the serialized latest
        // package info, and nothing is called on the upgrader.
        standIn.Control.Notify(400, JsonSerializer.Serialize(upgrader.GetLatestPackageInfo()));

        Assert.True(StandIn.WaitFor(() => upgrade.Finished == 1));
        Assert.Equal(1, upgrade.Ready);
        // On Android the helper keeps its process id, no Version.tmp is left over and
        // WELSAVOPackage/Android is removed.
        Assert.Equal(helper, HelperId());
        Assert.Equal("2.1.0", WELSAVO.GetCurrentWELSAVOPackageVersion());
        Assert.False(File.Exists(Path.Combine(standIn.Folder, "Version.tmp")));
        Assert.False(Directory.Exists(Path.Combine(standIn.Folder, "WELSAVOPackage", "Android")));
        Assert.True(StandIn.WaitFor(() => appeared.Contains("Version.ini")));
        // The pattern binds the ReleaseNotes.txt index, so a missing file (index -1) fails as well
        // as one that appears after Version.ini.
        Assert.True(appeared.ToList().IndexOf("ReleaseNotes.txt") is var notes && notes >= 0 && notes < appeared.ToList().IndexOf("Version.ini"));
    }
}

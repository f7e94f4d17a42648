/*
 * Checks the machine log against the rule the helper sends. Cache files are named by their
 * creation time, and on logon those older than the limit are moved to UploadedLogs. Write returns
 * whether the line was kept under the current rule. New rules arrive as notifications and can
 * upload fresh files or clear the cache.
 */
using MelmeNix.Log;

namespace MelmeNix.Tests;

/// <summary>J17: the machine log, kept and uploaded by the rule the helper gives.</summary>
public class LogTests
{
    /// <summary>
    /// Creates the cache folder on first use and returns its full path; CreateDirectory does
    /// nothing if the folder exists.
    /// </summary>
    private static string Cache(StandIn s) => Directory.CreateDirectory(Path.Combine(s.Folder, "UltrasoundMachineLogCache")).FullName;

    private static string AgedFile(StandIn s, double hours)
    {
        // The file name carries its age. For example, hours=48 gives the time two days ago as
        // yyyyMMddHHmmss.log.
        var path = Path.Combine(Cache(s), DateTime.Now.AddHours(-hours).ToString("yyyyMMddHHmmss") + ".log");
        File.WriteAllText(path, "old line");
        return path;
    }

    /// <summary>
    /// A file counts as uploaded once a file of the same name is in UploadedLogs.
    /// </summary>
    private static bool Uploaded(StandIn s, string path) => File.Exists(Path.Combine(s.Folder, "UploadedLogs", Path.GetFileName(path)));

    [Fact]
    public void LinesAreKeptByTheRuleAndExpiredFilesUploaded()
    {
        using var s = StandIn.Enable();
        var log = s.Proxy!.GetWELSAVOLog();
        // Before logon no rule exists, so Write refuses the line.
        Assert.False(log.Write(new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, "before the rule")));
        var expired = AgedFile(s, 48);

        s.Logon();
        Assert.True(Uploaded(s, expired));
        Assert.False(File.Exists(expired));
        Assert.True(log.Write(new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, "kept line")));
        Assert.False(log.Write(new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, "refused line")));
        var text = File.ReadAllText(Assert.Single(Directory.GetFiles(Cache(s), "*.log")));
        Assert.Contains("-Error-", text);
        Assert.Contains("kept line", text);
        Assert.DoesNotContain("refused line", text);
    }

    [Fact]
    public void ExpiryAndRuleChangesDecideWhatIsUploadedOrDropped()
    {
        using var s = StandIn.Enable();
        var log = s.Proxy!.GetWELSAVOLog();
        var fresh = AgedFile(s, 1);
        // The file 25 hours old is expired while the one 1 hour old is not. The file named
        // machine.log has no time in its name and stays through logon.
        var expired = AgedFile(s, 25);
        var unnamed = Path.Combine(Cache(s), "machine.log");
        File.WriteAllText(unnamed, "line");
        s.Logon();
        Assert.True(Uploaded(s, expired) && !File.Exists(expired));
        Assert.True(File.Exists(fresh) && !Uploaded(s, fresh));
        Assert.True(File.Exists(unnamed));

        s.Control.Notify(1000, """{"UploadLogStatus":true,"RuleType":0,"LogCategories":[3]}""");
        // The rule applies some time after the notification, so the test polls Write itself, each
        // try returning false until then. From then on Info lines are kept and Error lines
        // refused.
        Assert.True(StandIn.WaitFor(() => log.Write(new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, "info line"))));
        Assert.True(Uploaded(s, fresh) && !File.Exists(fresh));
        Assert.False(log.Write(new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, "error line")));

        s.Control.Notify(1000, """{"UploadLogStatus":false,"RuleType":0,"LogCategories":[3]}""");
        // With upload switched off, Info lines are refused and every .log file is cleared from the
        // cache, machine.log included.
        Assert.True(StandIn.WaitFor(() => !log.Write(new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, "info line"))));
        Assert.Empty(Directory.GetFiles(Cache(s), "*.log"));
    }
}

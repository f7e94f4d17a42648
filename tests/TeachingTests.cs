/*
 * Tests the teaching interface fetched after a device log-on with TeachingEnabled set and saved.
 * Student-state and capture-data events are queued from their handlers and awaited with
 * StandIn.WaitFor. The first test walks a student through log-on, capture upload, re-upload,
 * delete and log-off. The second shows that a device disconnect drops the teaching interface and
 * forces the student out.
 */
using System.Collections.Concurrent;
using MelmeNix.Connect;
using MelmeNix.Lorvizo;
using MelmeNix.Teaching;

namespace MelmeNix.Tests;

/// <summary>J14: teaching, after the device's log-on with TeachingEnabled.</summary>
public class TeachingTests
{
    private static IFISTeaching LogonWithTeaching(StandIn s)
    {
        WELSAVO.WELSAVOSettingsInfo.TeachingEnabled = true;
        WELSAVO.SaveSettings();
        Assert.Equal(DeviceStatus.Logon, s.Logon());
        return s.Proxy!.GetWELSAVOTeaching();
    }

    [Fact]
    public void StudentLogsOnAndCapturesAreReported()
    {
        using var s = StandIn.Enable();
        var teaching = LogonWithTeaching(s);
        var states = new ConcurrentQueue<WELSAVOStudentAccountState>();
        var changes = new ConcurrentQueue<WELSAVOVidDataChangedEventArgs>();
        teaching.StudentAccountStateChanged += (_, e) => states.Enqueue(e);
        teaching.CaptureDataChanged += (_, e) => changes.Enqueue(e);

        // Log-on results come back directly. An unknown account gives WrongAccount, a known
        // account with a bad password gives WrongPassword, and there is no student info until a
        // log-on succeeds.
        Assert.Equal(WELSAVOStudentAccountState.WrongAccount, teaching.StudentLogin("nobody", "spass01"));
        Assert.Equal(WELSAVOStudentAccountState.WrongPassword, teaching.StudentLogin("student01", "wrong"));
        Assert.Null(teaching.GetCurrentStudentInfo());
        // Connected is returned directly, yet the matching state event is still awaited before the
        // student info is read.
        Assert.Equal(WELSAVOStudentAccountState.Connected, teaching.StudentLogin("student01", "spass01"));
        Assert.True(StandIn.WaitFor(() => states.Contains(WELSAVOStudentAccountState.Connected)));
        var student = teaching.GetCurrentStudentInfo();
        Assert.Equal(("S001", "Li Lei"), (student.StudentId, student.StudentName));
        Assert.False(string.IsNullOrEmpty(teaching.GetUniqueCode()));

        var capture = Path.Combine(s.Folder, "capture.jpg");
        // capture.jpg does not exist yet, so the first upload is reported Added with status Fail.
        // After the file is written, the re-upload by path reports Update with status Uploaded.
        teaching.UploadCaptureData(capture);
        Assert.True(StandIn.WaitFor(() => changes.Count == 1));
        Assert.Equal((WELSAVOVidDataChangeType.Added, WELSAVOUploadStatus.Fail), (changes.Last().ChangeType, changes.Last().WELSAVOVidData.Status));
        File.WriteAllText(capture, "frame");
        teaching.ReUploadCaptureData(new[] { capture });
        Assert.True(StandIn.WaitFor(() => changes.Count == 2));
        Assert.Equal((WELSAVOVidDataChangeType.Update, WELSAVOUploadStatus.Uploaded), (changes.Last().ChangeType, changes.Last().WELSAVOVidData.Status));
        // Deletion is by path, and the Removed event carries that path as VidFilePath.
        teaching.DeleteCaptureData(capture);
        Assert.True(StandIn.WaitFor(() => changes.Count == 3));
        Assert.Equal((WELSAVOVidDataChangeType.Removed, capture), (changes.Last().ChangeType, changes.Last().WELSAVOVidData.VidFilePath));

        teaching.StudentLogOff();
        Assert.True(StandIn.WaitFor(() => states.Contains(WELSAVOStudentAccountState.DisConnected)));
        Assert.Null(teaching.GetCurrentStudentInfo());
    }

    [Fact]
    public void DeviceLogOffForcesTheStudentOut()
    {
        using var s = StandIn.Enable();
        var teaching = LogonWithTeaching(s);
        var states = new ConcurrentQueue<WELSAVOStudentAccountState>();
        teaching.StudentAccountStateChanged += (_, e) => states.Enqueue(e);
        teaching.StudentLogin("student01", "spass01");
        Assert.True(StandIn.WaitFor(() => states.Contains(WELSAVOStudentAccountState.Connected)));
        // There is no WaitFor here: when Disconnect returns, the teaching interface must already
        // be gone and ForceLogout must already be the last state received.
        s.Connect.Disconnect();
        Assert.Null(s.Proxy!.GetWELSAVOTeaching());
        Assert.Equal(WELSAVOStudentAccountState.ForceLogout, states.Last());
    }
}

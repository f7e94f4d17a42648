/*
 * Tests scan-data upload and cloud-exam reporting through the IFISLorvizo returned after a device
 * log-on. Each test enables the library with StandIn.Enable, then LogonWithLorvizo saves
 * LorvizoEnabled, logs on and fetches the interface. WELSAVOScanDataChanged events are collected
 * in a ConcurrentQueue so that handlers on other threads can add to it. StandIn.WaitFor polls for
 * the expected event count before the last event is checked.
 */
using System.Collections.Concurrent;
using MelmeNix.Connect;
using MelmeNix.Lorvizo;
using MelmeNix.Vid;

namespace MelmeNix.Tests;

/// <summary>J15, J16: scan upload, cloud exams and reports, after the device's log-on with LorvizoEnabled.</summary>
public class LorvizoTests
{
    private static IFISLorvizo LogonWithLorvizo(StandIn s)
    {
        // The setting is set and saved before Logon, and the interface is fetched only after the
        // log-on returned Logon.
        WELSAVO.WELSAVOSettingsInfo.LorvizoEnabled = true;
        WELSAVO.SaveSettings();
        Assert.Equal(DeviceStatus.Logon, s.Logon());
        return s.Proxy!.GetWELSAVOLorvizo();
    }

    /// <summary>
    /// Every upload uses patient P1 and the same patient record, first name Ann. The returned
    /// string is the scan-data id, and an upload of a missing file still returns one.
    /// </summary>
    private static string Upload(IFISLorvizo lorvizo, string examId, string file) =>
        lorvizo.UploadScanData("P1", examId, null, file, WELSAVOVidType.Image, "liver", new WELSAVOPatientScanInfo { PatientId = "P1", FirstName = "Ann" });

    [Fact]
    public void ScanDataUploadedFailedReuploadedDeletedAndCleared()
    {
        using var s = StandIn.Enable();
        var lorvizo = LogonWithLorvizo(s);
        var changes = new ConcurrentQueue<WELSAVOVidDataChangedEventArgs>();
        lorvizo.WELSAVOScanDataChanged += (_, e) => changes.Enqueue(e);
        var file = Path.Combine(s.Folder, "scan1.jpg");
        var missing = Path.Combine(s.Folder, "scan2.jpg");
        File.WriteAllText(file, "scan 1");

        var id = Upload(lorvizo, "E1", file);
        Assert.True(StandIn.WaitFor(() => changes.Count == 1));
        Assert.Equal((WELSAVOVidDataChangeType.Added, WELSAVOUploadStatus.Uploaded, id), (changes.Last().ChangeType, changes.Last().WELSAVOVidData.Status, changes.Last().WELSAVOVidData.Id));
        // scan2.jpg has not been written yet, so this upload ends up as the single entry in the
        // failed list under the returned id and path.
        var failedId = Upload(lorvizo, "E1", missing);
        Assert.False(string.IsNullOrEmpty(failedId));
        var failed = Assert.Single(lorvizo.LoadFailedScanDatas());
        Assert.Equal((failedId, missing), (failed.Id, failed.VidFilePath));

        // Writing the file first lets the re-upload, which is keyed by path, succeed. The wait
        // expects three events in all, so the failed upload and the re-upload together add two,
        // and the last one is an Update with status Uploaded.
        File.WriteAllText(missing, "scan 2");
        lorvizo.ReUploadScanData(new[] { missing });
        Assert.True(StandIn.WaitFor(() => changes.Count == 3));
        Assert.Equal((WELSAVOVidDataChangeType.Update, WELSAVOUploadStatus.Uploaded), (changes.Last().ChangeType, changes.Last().WELSAVOVidData.Status));
        Assert.Empty(lorvizo.LoadFailedScanDatas());
        // Deletion is also by path, and the Removed event carries the id returned by the first
        // upload.
        lorvizo.DeleteScanData(file);
        Assert.True(StandIn.WaitFor(() => changes.Count == 4));
        Assert.Equal((WELSAVOVidDataChangeType.Removed, id), (changes.Last().ChangeType, changes.Last().WELSAVOVidData.Id));

        // scan3.jpg is never written, so this upload fails and stays in the failed list until
        // ClearExamRecorderCache empties it.
        Upload(lorvizo, "E2", Path.Combine(s.Folder, "scan3.jpg"));
        Assert.Single(lorvizo.LoadFailedScanDatas());
        lorvizo.ClearExamRecorderCache();
        Assert.Empty(lorvizo.LoadFailedScanDatas());
    }

    [Fact]
    public void FinishedExamIsListedPairedAndReported()
    {
        using var s = StandIn.Enable();
        var lorvizo = LogonWithLorvizo(s);
        var file = Path.Combine(s.Folder, "scan1.jpg");
        File.WriteAllText(file, "scan 1");
        Upload(lorvizo, "E1", file);
        // No report images exist for P1/E1 before the exam is finished.
        Assert.Empty(lorvizo.GetReportImages("P1", "E1"));

        Assert.True(lorvizo.FinishvCloudExam("E1"));
        var exam = Assert.Single(lorvizo.GetvCloudExamList());
        Assert.Equal(("Ann", "E1", WELSAVORecordStatus.Completed), (exam.PatientScanInfo!.FirstName, exam.ExamPairInfo!.ExamIdInUSMachine, exam.RecordStatus));
        // An empty pairing list is refused with false. A list that pairs device exam E1 and
        // patient P1 with server ids SE1 and SP1 is accepted, and SE1 then shows as ExamIdInServer
        // on the listed exam.
        Assert.False(lorvizo.UpdateExamPairInfo(new List<WELSAVOExamPairInfo>()));
        Assert.True(lorvizo.UpdateExamPairInfo(new List<WELSAVOExamPairInfo> { new("E1", "P1", "SE1", "SP1") }));
        Assert.Equal("SE1", lorvizo.GetvCloudExamList().Single().ExamPairInfo!.ExamIdInServer);

        // The report's only image is the uploaded file's bytes, and its share URL ends with the
        // server exam id SE1 set by the pairing.
        var report = Assert.Single(lorvizo.GetReportImages("P1", "E1"));
        Assert.Equal("scan 1"u8.ToArray(), Assert.Single(report.ReportImages));
        Assert.EndsWith("/SE1", report.ShareUrl);
    }
}

/*
 * Tests the vStation interface, with a TcpListener on a free loopback port playing the station.
 * UpdatevStation sets the station from a host, the port as text and the value 2000. TestConnection
 * reports whether that station currently answers. File changes arrive through
 * vStationVidDataChanged into a concurrent queue and are awaited by count.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using MelmeNix.Lorvizo;

namespace MelmeNix.Tests;

/// <summary>J13: vStation, with a listener of the test's own as the station.</summary>
public class VStationTests
{
    [Fact]
    public void FilesSentToTheStationAreReportedAndKept()
    {
        using var s = StandIn.Enable();
        var station = s.Proxy!.GetFISvStation();
        var changes = new ConcurrentQueue<WELSAVOVidDataChangedEventArgs>();
        station.vStationVidDataChanged += (_, e) => changes.Enqueue(e);
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            // The listener is stopped before the uploads, yet the asserts below expect the
            // uploaded file under vStationStore in the test folder.
            station.UpdatevStation("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port.ToString(), 2000);
            Assert.True(station.TestConnection());
        }
        finally
        {
            listener.Stop();
        }

        var file = Path.Combine(s.Folder, "a.vid");
        var missing = Path.Combine(s.Folder, "b.vid");
        File.WriteAllText(file, "image a");
        // Both paths go in one call. The existing file is Added as Uploaded and stored as
        // vStationStore/<id>.vid, and the missing one is Added as Fail. The events are keyed by
        // path because their order is not checked.
        station.UploadFiles(new[] { file, missing });
        Assert.True(StandIn.WaitFor(() => changes.Count == 2));
        var added = changes.ToDictionary(c => c.WELSAVOVidData.VidFilePath);
        Assert.Equal(WELSAVOVidDataChangeType.Added, added[file].ChangeType);
        Assert.Equal(WELSAVOUploadStatus.Uploaded, added[file].WELSAVOVidData.Status);
        Assert.Equal("image a", File.ReadAllText(Path.Combine(s.Folder, "vStationStore", added[file].WELSAVOVidData.Id + ".vid")));
        Assert.Equal(WELSAVOUploadStatus.Fail, added[missing].WELSAVOVidData.Status);

        File.WriteAllText(missing, "image b");
        // The re-upload by path keeps the id of the failed attempt and reports Update with status
        // Uploaded.
        station.ReuploadFiles(new[] { missing });
        Assert.True(StandIn.WaitFor(() => changes.Count == 3));
        var update = changes.Last();
        Assert.Equal((WELSAVOVidDataChangeType.Update, WELSAVOUploadStatus.Uploaded, added[missing].WELSAVOVidData.Id), (update.ChangeType, update.WELSAVOVidData.Status, update.WELSAVOVidData.Id));

        // Deleting a.vid reports Removed with status Deleted.
        station.DeletevStationData(file);
        Assert.True(StandIn.WaitFor(() => changes.Count == 4));
        Assert.Equal((WELSAVOVidDataChangeType.Removed, WELSAVOUploadStatus.Deleted), (changes.Last().ChangeType, changes.Last().WELSAVOVidData.Status));

        // Loading the stored data raises one event, for b.vid only, because a.vid was deleted.
        station.LoadvStationDatas();
        Assert.True(StandIn.WaitFor(() => changes.Count == 5));
        Assert.Equal(missing, changes.Last().WELSAVOVidData.VidFilePath);
        station.ClosevStation();
    }

    [Fact]
    public void ConnectionFollowsTheStationGivenAndClosed()
    {
        using var s = StandIn.Enable();
        var station = s.Proxy!.GetFISvStation();
        // TestConnection is false until a station is given, follows UpdatevStation and
        // ClosevStation, and turns false again once the listener stops.
        Assert.False(station.TestConnection());
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        try
        {
            station.UpdatevStation("127.0.0.1", port, 2000);
            Assert.True(station.TestConnection());
            station.ClosevStation();
            Assert.False(station.TestConnection());
            station.UpdatevStation("127.0.0.1", port, 2000);
            Assert.True(station.TestConnection());
        }
        finally
        {
            listener.Stop();
        }
        Assert.False(station.TestConnection());
    }

    [Fact]
    public void AStationNotTakenWhileTheHelperWasDownIsSentAgain()
    {
        using var s = StandIn.Enable(WELSAVOPlatform.Android);
        var station = s.Proxy!.GetFISvStation();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        try
        {
            // On Android the helper is killed before the first UpdatevStation, and the same call
            // is repeated after StartHelper; only then must the connection test true.
            s.StopHelper();
            station.UpdatevStation("127.0.0.1", port, 2000);
            s.StartHelper();
            station.UpdatevStation("127.0.0.1", port, 2000);
            Assert.True(station.TestConnection());
        }
        finally
        {
            listener.Stop();
        }
    }
}

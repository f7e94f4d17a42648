/*
 * Tests the link self-test from GetWELSAVOTest against a loopback TcpListener that plays the
 * vCloud host. Run records each TestStatusChanged as an (item id, status) pair in arrival order
 * and counts TestFinished. Tests can then wait for a given status or for the Nth finished run.
 * Items are expected in the order ServerLink, DeviceAccount, Lorvizo, LiveVideo.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using MelmeNix.Test;
using static MelmeNix.Test.FISVCloudTestItemStatus;

namespace MelmeNix.Tests;

/// <summary>J11: the link self-test, item by item against a vCloud host.</summary>
public class SelfTestTests
{
    private sealed class Run
    {
        /// <summary>
        /// Arrival order is kept, and the sequence asserts compare against the queue directly.
        /// </summary>
        public readonly ConcurrentQueue<(string Id, FISVCloudTestItemStatus Status)> Results = new();
        /// <summary>
        /// Raised through Interlocked and read inside WaitFor polls.
        /// </summary>
        public int Finished;

        public Run(IFISTest test)
        {
            test.TestStatusChanged += (_, r) => Results.Enqueue((r.TestItemId, r.Status));
            test.TestFinished += (_, _) => Interlocked.Increment(ref Finished);
        }

        public bool Has(string id, FISVCloudTestItemStatus status) => StandIn.WaitFor(() => Results.Contains((id, status)));
    }

    [Fact]
    public void ExcuteReportsEachItemThenFinishes()
    {
        var vCloud = new TcpListener(IPAddress.Loopback, 0);
        vCloud.Start();
        using var standIn = StandIn.Enable();
        var test = standIn.Proxy!.GetWELSAVOTest();
        var run = new Run(test);

        var items = test.CreateFISVCloudService("127.0.0.1", ((IPEndPoint)vCloud.LocalEndpoint).Port).ToList();
        // With (true, false) and account device01, each item through Lorvizo goes from
        // TestBeginned to TestDone, LiveVideo is reported CanSkipped, and the run finishes once.
        test.Excute(true, false, "device01");

        Assert.True(StandIn.WaitFor(() => run.Finished == 1));
        vCloud.Stop();
        Assert.Equal(new[] { "ServerLink", "DeviceAccount", "Lorvizo", "LiveVideo" }, items);
        Assert.Equal(new[] { ("ServerLink", TestBeginned), ("ServerLink", TestDone), ("DeviceAccount", TestBeginned), ("DeviceAccount", TestDone),
            ("Lorvizo", TestBeginned), ("Lorvizo", TestDone), ("LiveVideo", CanSkipped) }, run.Results);
        test.CloseFISVCloudService();
    }

    [Fact]
    public void AFailedItemWaitsForRetryOrSkipAndStopEndsTheRun()
    {
        // A listener is bound only to find a free port, then recreated on that port without
        // starting. ServerLink therefore fails first and passes after vCloud.Start and Retry.
        var vCloud = new TcpListener(IPAddress.Loopback, 0);
        vCloud.Start();
        var port = ((IPEndPoint)vCloud.LocalEndpoint).Port;
        vCloud.Stop();
        vCloud = new TcpListener(IPAddress.Loopback, port);
        using var standIn = StandIn.Enable();
        var test = standIn.Proxy!.GetWELSAVOTest();
        var run = new Run(test);
        test.CreateFISVCloudService("127.0.0.1", port);

        test.Excute(false, false, "nobody");
        Assert.True(run.Has("ServerLink", TestFailed));
        vCloud.Start();
        test.Retry();
        Assert.True(run.Has("ServerLink", TestDone));
        Assert.True(run.Has("DeviceAccount", TestFailed));
        // Skipping the failed DeviceAccount item lets the run finish, and the remaining items are
        // reported CanSkipped rather than run.
        test.SkipCurrentItemTest();
        Assert.True(StandIn.WaitFor(() => run.Finished == 1));
        Assert.Equal(new[] { ("DeviceAccount", TestFailed), ("DeviceAccount", Skipped), ("Lorvizo", CanSkipped), ("LiveVideo", CanSkipped) }, run.Results.TakeLast(4));

        run.Results.Clear();
        // In the second run, StopTest after the DeviceAccount failure ends it with no Lorvizo
        // status at all; clearing the results first is what makes that check hold.
        test.Excute(true, true, "nobody");
        Assert.True(run.Has("DeviceAccount", TestFailed));
        test.StopTest();
        Assert.True(StandIn.WaitFor(() => run.Finished == 2));
        Assert.DoesNotContain(run.Results, r => r.Id == "Lorvizo");
        vCloud.Stop();
    }
}

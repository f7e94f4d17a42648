namespace MelmeNix.Tests;

/// <summary>The frame channel of the Windows platform: a PipeClient's frames reach a PipeServer whole.</summary>
public class PipeTests
{
    [Fact]
    public void LargeFramesArriveWholeAndInOrder()
    {
        var name = "MelmeNixPipeTest_" + Guid.NewGuid().ToString("N");
        var received = new List<byte[]>();
        var done = new ManualResetEventSlim();
        using var server = new PipeServer(name);
        server.DataReceived += (_, data) =>
        {
            lock (received)
            {
                received.Add(data.ToArray());
                if (received.Count == 3) done.Set();
            }
        };
        server.StartAndReceive();

        using var client = new PipeClient(name);
        Assert.True(client.Start(5000));
        var frame = new byte[640 * 480 * 4];
        new Random(1).NextBytes(frame);
        var small = new byte[] { 7, 8, 9 };
        client.SendBytes(frame);
        client.SendBytes(small);
        client.SendBytes(frame);

        Assert.True(done.Wait(10000));
        Assert.Equal(frame, received[0]);
        Assert.Equal(small, received[1]);
        Assert.Equal(frame, received[2]);
    }
}

/*
 * Tests the two frame channels: named-pipe client and server pairs, and the file-based writer and
 * reader. Each pipe test uses a GUID-suffixed name so that runs cannot collide. Both ends start
 * with a 5000 ms timeout, and the frames are 640×480×4 = 1,228,800 random bytes, to show that
 * large payloads arrive whole.
 */
namespace MelmeNix.Tests;

/// <summary>The frame channels: on Windows a PipeClient's frames reach a PipeServer whole; on Android a writer's files reach the reader.</summary>
public class PipeTests
{
    [Fact]
    public void FramesReadOneByOneArriveWhole()
    {
        var name = "MelmeNixPipeTest_" + Guid.NewGuid().ToString("N");
        using var server = new PipeServer(name);
        using var client = new PipeClient(name);
        // The client starts on a separate task so that both ends can connect at once within their
        // timeouts.
        var connecting = Task.Run(() => client.Start(5000));
        Assert.True(server.Start(5000));
        Assert.True(connecting.Result);
        var frame = new byte[640 * 480 * 4];
        new Random(2).NextBytes(frame);
        // The sends run on a task while this thread reads, so neither side has to finish before
        // the other begins.
        var sending = Task.Run(() =>
        {
            client.SendBytes(frame);
            client.SendBytes(frame);
        });

        Assert.Equal(frame, server.ReceiveBytes());
        // The second frame is read in two steps that show its wire form: a 4-byte length prefix,
        // here 1228800 by BitConverter, then exactly that many payload bytes. The parameterless
        // ReceiveBytes above took the first frame as one unit.
        Assert.Equal(frame.Length, BitConverter.ToInt32(server.ReceiveBytes(4)));
        Assert.Equal(frame, server.ReceiveBytes(frame.Length));
        Assert.True(sending.Wait(10000));
    }

    [Fact]
    public void FilesWrittenInOneMillisecondAllArriveInOrder()
    {
        // Writer and reader share the channel names Frames/Test and one temporary folder. Twenty
        // one-byte files written back to back must read back as 0 to 19 in order, and ReadFromFile
        // returning null ends the loop.
        var folder = Path.Combine(Path.GetTempPath(), "MelmeNixTest_" + Guid.NewGuid().ToString("N"));
        using var reader = new FileTransferReader("Frames", "Test", folder);
        var writer = new FileTransferWriter("Frames", "Test", folder);
        try
        {
            for (var i = 0; i < 20; i++) writer.WriteToFile(new[] { (byte)i });
            var read = new List<byte>();
            for (var bytes = reader.ReadFromFile(1); bytes != null; bytes = reader.ReadFromFile(1)) read.Add(bytes[0]);
            Assert.Equal(Enumerable.Range(0, 20).Select(i => (byte)i), read);
        }
        finally
        {
            // The writer is disposed before the folder is deleted. The reader is disposed by its
            // using declaration only when the method returns.
            writer.Dispose();
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void LargeFramesArriveWholeAndInOrder()
    {
        var name = "MelmeNixPipeTest_" + Guid.NewGuid().ToString("N");
        var received = new List<byte[]>();
        var done = new ManualResetEventSlim();
        using var server = new PipeServer(name);
        // DataReceived may run on another thread, so the list is locked, and the event is set when
        // the third frame arrives. The asserts expect large, small, large in the order sent.
        server.DataReceived += (_, data) =>
        {
            lock (received)
            {
                received.Add(data.ToArray());
                if (received.Count == 3) done.Set();
            }
        };
        // The server starts receiving before the client is created and connects.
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

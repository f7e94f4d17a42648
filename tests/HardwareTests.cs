/*
 * Drives the hardware detector from an enabled proxy on both platforms. The first test lists the
 * devices, runs the mic and speaker tests, changes volume and mute, counts the level events and
 * checks that preview frames stop after StopCamerPreview. The second test sends raw notifications,
 * then frame bytes, over a named pipe on Windows and through transfer-folder files on Android. A
 * frame must fit the announced size and a level must parse as a uint to get through.
 */
using MelmeNix.LiveVideo;

namespace MelmeNix.Tests;

/// <summary>J23: the hardware detector on both platforms, and the rules its frames and levels pass.</summary>
public class HardwareTests
{
    [Theory]
    [InlineData(WELSAVOPlatform.Windows)]
    [InlineData(WELSAVOPlatform.Android)]
    public void DevicesLevelsMuteAndPreview(WELSAVOPlatform platform)
    {
        using var s = StandIn.Enable(platform);
        var hardware = s.Proxy!.GetWELSAVOHardwareDetector();
        var cameras = hardware.GetCameraList().ToList();
        var mics = hardware.GetMicList().ToList();
        var speakers = hardware.GetSpeakerList().ToList();
        Assert.Equal(new[] { "cam-usb-1", "cam-doc-2" }, cameras.Select(c => c.Id));
        Assert.Equal(new[] { "Headset Microphone", "Array Microphone" }, mics.Select(m => m.Name));
        // These are the speakers' volumes as first listed; later level events are compared against
        // them.
        Assert.Equal(new uint[] { 50, 30 }, speakers.Select(m => m.Volume));
        var micLevels = new List<uint>();
        var speakerLevels = new List<uint>();
        var frames = new List<(int, int)>();
        hardware.MicVolumeUpdated += (_, v) => micLevels.Add(v);
        hardware.SpeakerVolumeUpdated += (_, v) => speakerLevels.Add(v);
        hardware.CameraPreviewImageReceived += (_, f) => { lock (frames) frames.Add((f.Width, f.Height)); };

        hardware.StartMicTest(mics[1], speakers[0]);
        hardware.SetMicVolume(mics[1], 35);
        hardware.SetMicMute(mics[1], true);
        hardware.StopMicTest();
        // With a missing file, StartSpeakerTest logs an Error naming itself; the test then goes
        // on.
        hardware.StartSpeakerTest(speakers[0], Path.Combine(s.Folder, "missing.wav"));
        Assert.Contains(s.Logs, l => l.LogType == WELSAVODeviceLogCategory.Error && l.Msg.Contains("StartSpeakerTest"));
        var audio = Path.Combine(s.Folder, "tone.wav");
        // An existing file lets the second speaker test start.
        File.WriteAllBytes(audio, new byte[44]);
        hardware.StartSpeakerTest(speakers[0], audio);
        hardware.StopSpeakerTest();
        hardware.SetSpeakerVolume(speakers[0], 70);
        hardware.SetSpeakerMute(speakers[0], true);
        // The test waits for three events of each kind. Mic gives 80, then 35 as set, then 0 on
        // mute; speaker gives 50, 70 as set, then 0 on mute.
        Assert.True(StandIn.WaitFor(() => micLevels.Count == 3 && speakerLevels.Count == 3));
        Assert.Equal(new uint[] { 80, 35, 0 }, micLevels);
        Assert.Equal(new uint[] { 50, 70, 0 }, speakerLevels);
        // The mic list is read again and must show the volume and mute just set.
        Assert.Equal((35u, true), (hardware.GetMicList().ElementAt(1).Volume, hardware.GetMicList().ElementAt(1).IsMute));

        hardware.StartCameraPreview(cameras[1]);
        Assert.True(StandIn.WaitFor(() => frames.Count >= 3));
        hardware.StopCamerPreview();
        // The first pause lets frames already in flight arrive. No new frame in the next 500 ms
        // shows the preview has stopped.
        Thread.Sleep(300);
        var count = frames.Count;
        Thread.Sleep(500);
        Assert.Equal(count, frames.Count);
        // Every preview frame from the camera is 640×480.
        lock (frames) Assert.All(frames, f => Assert.Equal((640, 480), f));
    }

    /// <summary>A frame passes only at the size announced (902); a level passes only as a uint (900).</summary>
    [Theory]
    [InlineData(WELSAVOPlatform.Windows)]
    [InlineData(WELSAVOPlatform.Android)]
    public void FramesOfAnotherSizeAndBadLevelsAreDropped(WELSAVOPlatform platform)
    {
        using var s = StandIn.Enable(platform);
        var hardware = s.Proxy!.GetWELSAVOHardwareDetector();
        var frames = new List<WELSAVOVideoFrameData>();
        var levels = new List<uint>();
        hardware.CameraPreviewImageReceived += (_, f) => { lock (frames) frames.Add(new WELSAVOVideoFrameData(f.Width, f.Height, f.Data.ToArray())); };
        hardware.MicVolumeUpdated += (_, v) => levels.Add(v);
        Action<byte[]> send;
        if (platform == WELSAVOPlatform.Windows)
        {
            // On Windows, frame bytes go over the camera preview pipe, and the client must connect
            // within 5 seconds.
            var client = new PipeClient(WELSAVOConsts.PipeForHardwareCameraPreview);
            Assert.True(client.Start(5000));
            send = client.SendBytes;
        }
        else
        {
            // On Android, frame bytes go out as files written into the transfer folders.
            send = new FileTransferWriter(WELSAVOConsts.ImageTransferFolderForHardwareCameraPreview, WELSAVOConsts.ImageTransferFolderForHardware, s.Folder).WriteToFileContinuous;
        }

        s.Control.Notify(902, "{\"Width\":4,\"Height\":2}");
        // "-5" does not parse as a uint and is dropped, so only 7 reaches the level list.
        s.Control.Notify(900, "-5");
        s.Control.Notify(900, "7");
        // Notifications are handled in order, so once 7 is heard the size is set.
        Assert.True(StandIn.WaitFor(() => levels.Count > 0));
        Assert.Equal(new uint[] { 7 }, levels);
        // 24 bytes (4*2*3) does not fit the announced 4×2 frame of 32 bytes, so it is dropped.
        send(new byte[4 * 2 * 3]);
        Thread.Sleep(5);
        // 32 bytes valued 1..32 fit 4*2*4, so exactly one frame arrives with these exact bytes.
        var right = Enumerable.Range(1, 4 * 2 * 4).Select(i => (byte)i).ToArray();
        send(right);
        Assert.True(StandIn.WaitFor(() => frames.Count == 1));
        Assert.Equal((4, 2), (frames[0].Width, frames[0].Height));
        Assert.Equal(right, frames[0].Data);
    }
}

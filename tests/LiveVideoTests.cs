/*
 * Logs on and then drives live video on both platforms. The camera setting starts preview frames
 * and one live notification, after which the speed test is allowed. Each ultrasound frame passed
 * in is recorded by the control side with its size and SHA-256. After a disconnect and a new
 * logon, live video is fetched again and the preview handler attached again, since the old object
 * no longer serves.
 */
using System.Security.Cryptography;
using System.Text.Json;
using MelmeNix.Connect;
using MelmeNix.LiveVideo;

namespace MelmeNix.Tests;

/// <summary>J22: live video on both platforms: camera preview, live state, ultrasound frames, speed test.</summary>
public class LiveVideoTests
{
    [Theory]
    [InlineData(WELSAVOPlatform.Windows)]
    [InlineData(WELSAVOPlatform.Android)]
    public void PreviewLiveAndUltrasoundFrames(WELSAVOPlatform platform)
    {
        using var s = StandIn.Enable(platform);
        Assert.Equal(DeviceStatus.Logon, s.Logon());
        var live = s.Proxy!.GetWELSAVOLiveVideo();
        var frames = new List<(int, int, int)>();
        var notes = new List<WELSAVOLiveNotificationArgs>();
        EventHandler<WELSAVOVideoFrameData> onPreview = (_, f) => { lock (frames) frames.Add((f.Width, f.Height, f.Data.Length)); };
        live.PreviewCameraCaptured += onPreview;
        live.LiveNotification += (_, n) => notes.Add(n);
        // The speed test is refused until live video is running.
        Assert.False(live.StartSpeedTest());

        var hardware = s.Proxy.GetWELSAVOHardwareDetector();
        var setting = new CameraSetting(true, true, hardware.GetCameraList().First(), hardware.GetMicList().First(), true, false);
        live.ChangeCameraSetting(setting);
        Assert.True(StandIn.WaitFor(() => frames.Count >= 3));
        // Preview frames are 320×240 with 4 bytes per pixel, so 307200 bytes each.
        lock (frames) Assert.All(frames, f => Assert.Equal((320, 240, 320 * 240 * 4), f));
        // Exactly one live notification arrives, saying live at 1280×1024.
        Assert.Equal((true, 1280, 1024), (notes.Single().IsLive, notes[0].LiveWidth, notes[0].LiveHeight));
        Assert.True(live.StartSpeedTest());

        // The byte pattern i*7 wraps through the byte cast, so the hash covers more than a run of
        // zeros.
        var ultrasound = new WELSAVOVideoFrameData(128, 96, Enumerable.Range(0, 128 * 96 * 4).Select(i => (byte)(i * 7)).ToArray());
        live.CapturedUSImageData(ultrasound);
        var kept = JsonDocument.Parse(s.Control.Recorded("LiveVideoUSImage").Single()).RootElement;
        Assert.Equal(128, kept.GetProperty("Width").GetInt32());
        Assert.Equal(96, kept.GetProperty("Height").GetInt32());
        // The control side stores the frame's SHA-256 as hex, compared here with the locally
        // computed hash in the same case.
        Assert.Equal(Convert.ToHexString(SHA256.HashData(ultrasound.Data)), kept.GetProperty("Sha256").GetString());

        // Off and on again: live video is made anew, and both channels still carry frames.
        s.Connect.Disconnect();
        Thread.Sleep(200);
        Assert.Equal(DeviceStatus.Logon, s.Logon());
        // The object from before the disconnect is not reused: live video is fetched again and the
        // handler attached again.
        live = s.Proxy.GetWELSAVOLiveVideo();
        lock (frames) frames.Clear();
        live.PreviewCameraCaptured += onPreview;
        live.ChangeCameraSetting(setting);
        Assert.True(StandIn.WaitFor(() => frames.Count >= 3));
        live.CapturedUSImageData(ultrasound);
        // One recorded ultrasound frame from each session makes two in all.
        Assert.Equal(2, s.Control.Recorded("LiveVideoUSImage").Length);
    }
}

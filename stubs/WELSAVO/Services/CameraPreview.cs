// Stand-in for the helper process WELSAVO.exe, written for this project: the machine's devices, its
// camera previews and its side of the frame channels of live video and hardware.
using MelmeNix;
using MelmeNix.Hardware;
using MelmeNix.LiveVideo;
using MelmeNix.Notification;

namespace WELSAVOStandIn
{
    public partial class StandInData
    {
        public StandInHardware Hardware { get; set; } = new();
    }

    /// <summary>The machine's cameras, mics and speakers; volume and mute change in memory.</summary>
    public class StandInHardware
    {
        public List<WELSAVOCameraInfo> Cameras { get; set; } = new();

        public List<WELSAVOMicInfo> Mics { get; set; } = new();

        public List<WELSAVOSpeakerInfo> Speakers { get; set; } = new();
    }

    /// <summary>
    /// The helper's end of a frame channel, in the role opposite to the library's: a pipe on the
    /// Windows platform, a transfer folder under WELSAVOFolder on the Android platform.
    /// </summary>
    public static class FrameChannel
    {
        /// <summary>The sending end, a method of the end it opened; null when the library's pipe server does not answer.</summary>
        public static Action<byte[]> OpenSender(string pipeName, string folderName, string parentFolderName)
        {
            if (Host.MachineInfo.Platform == WELSAVOPlatform.Android)
            {
                var writer = new FileTransferWriter(folderName, parentFolderName, Host.MachineInfo.WELSAVOFolder);
                writer.LogMsgThrow += OnLog;
                return writer.WriteToFileContinuous;
            }
            var client = new PipeClient(pipeName);
            client.LogMsgThrow += OnLog;
            if (client.Start(5000))
            {
                return client.SendBytes;
            }
            client.Dispose();
            return null;
        }

        /// <summary>The receiving end, handed back to be closed; each frame reaches onFrame as a copy of its own.</summary>
        public static IDisposable OpenReceiver(string pipeName, string folderName, string parentFolderName, Action<byte[]> onFrame)
        {
            if (Host.MachineInfo.Platform == WELSAVOPlatform.Android)
            {
                var reader = new FileTransferReader(folderName, parentFolderName, Host.MachineInfo.WELSAVOFolder);
                reader.LogMsgThrow += OnLog;
                reader.DataReceived += (_, data) => onFrame(data.ToArray());
                reader.StartContinuousRead();
                return reader;
            }
            var server = new PipeServer(pipeName);
            server.LogMsgThrow += OnLog;
            server.DataReceived += (_, data) => onFrame(data.ToArray());
            server.StartAndReceive();
            return server;
        }

        private static void OnLog(object sender, WELSAVOLogEventArgs e) => Host.Log(e.Msg);
    }

    /// <summary>
    /// A camera preview: announces the size of the camera's first capability, then sends generated
    /// frames of that size (4 bytes a pixel: a gradient, the frame number, opaque) at its frame rate.
    /// </summary>
    public class CameraPreview
    {
        private readonly object _locker = new();
        private readonly WELSAVONotificationType _sizeNotification;
        private readonly Func<Action<byte[]>> _openSender;
        private Action<byte[]> _send;
        private CancellationTokenSource _running;

        public CameraPreview(WELSAVONotificationType sizeNotification, Func<Action<byte[]>> openSender)
        {
            _sizeNotification = sizeNotification;
            _openSender = openSender;
        }

        public void Start(string cameraId)
        {
            var camera = Host.Data.Hardware.Cameras.FirstOrDefault(c => c.Id == cameraId) ?? throw new ArgumentException($"No camera {cameraId}");
            var capability = camera.Capabilities[0];
            lock (_locker)
            {
                Stop();
                _send ??= _openSender() ?? throw new IOException("The library's preview channel does not answer");
                Host.Notify(_sizeNotification, new WELSAVOImageSize(capability.Width, capability.Height));
                var running = _running = new CancellationTokenSource();
                var send = _send;
                new Thread(() =>
                {
                    for (var number = 0; !running.IsCancellationRequested; number++)
                    {
                        send(Frame(capability.Width, capability.Height, number));
                        running.Token.WaitHandle.WaitOne(1000 / capability.Framerate);
                    }
                }) { IsBackground = true }.Start();
                Host.Log($"Preview of {camera.Name} at {capability.Width}x{capability.Height}");
            }
        }

        public void Stop()
        {
            lock (_locker)
            {
                _running?.Cancel();
                _running = null;
            }
        }

        /// <summary>Stops and lets the channel go, so that the next Start opens it anew.</summary>
        public void Close()
        {
            lock (_locker)
            {
                Stop();
                (_send?.Target as IDisposable)?.Dispose();
                _send = null;
            }
        }

        /// <summary>A generated frame: 4 bytes a pixel, a gradient, the frame number, opaque.</summary>
        public static byte[] Frame(int width, int height, int number)
        {
            var frame = new byte[width * height * 4];
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    var i = (y * width + x) * 4;
                    frame[i] = (byte)(x * 255 / width);
                    frame[i + 1] = (byte)(y * 255 / height);
                    frame[i + 2] = (byte)number;
                    frame[i + 3] = 255;
                }
            }
            return frame;
        }
    }
}

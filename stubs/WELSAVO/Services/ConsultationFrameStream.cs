// Stand-in for the helper process WELSAVO.exe, written for this project: the frames of a live consultation.
using MelmeNix;

namespace WELSAVOStandIn.Services
{
    /// <summary>
    /// One frame channel to the library while a consultation is live: on Windows a pipe whose server
    /// is the library, on Android a transfer folder that the library reads. Started, it sends a
    /// generated frame of the given size ten times a second; once Stop returns, none follows.
    /// </summary>
    public sealed class ConsultationFrameStream
    {
        private readonly string _pipeName;
        private readonly string _folderName;
        private readonly object _locker = new object();
        private CancellationTokenSource _cts;
        private PipeClient _pipe;
        private bool _pipeBroken;
        private FileTransferWriter _writer;

        public ConsultationFrameStream(string pipeName, string folderName)
        {
            _pipeName = pipeName;
            _folderName = folderName;
        }

        public void Start(int width, int height)
        {
            CancellationTokenSource cts;
            lock (_locker)
            {
                _cts?.Cancel();
                cts = _cts = new CancellationTokenSource();
            }
            // A thread of its own: the loop waits between frames and would starve the pool that
            // the pipe's connect needs.
            Task.Factory.StartNew(() =>
            {
                for (var n = 0; !cts.IsCancellationRequested; n++)
                {
                    Send(CameraPreview.Frame(width, height, n), cts.Token);
                    cts.Token.WaitHandle.WaitOne(100);
                }
            }, TaskCreationOptions.LongRunning);
        }

        public void Stop()
        {
            lock (_locker)
            {
                _cts?.Cancel();
            }
        }

        /// <summary>Stops and lets the channel go (a remote member's channel ends with its member).</summary>
        public void Close()
        {
            lock (_locker)
            {
                _cts?.Cancel();
                _pipe?.Dispose();
                _pipe = null;
                _writer?.Dispose();
                _writer = null;
            }
        }

        private void Send(byte[] frame, CancellationToken token)
        {
            lock (_locker)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }
                if (Host.MachineInfo?.Platform == WELSAVOPlatform.Android)
                {
                    _writer ??= new FileTransferWriter(_folderName, "ConsultationImageTransferFolder", Host.MachineInfo.WELSAVOFolder);
                    _writer.WriteToFileContinuous(frame);
                    return;
                }
                if (_pipe == null)
                {
                    var pipe = new PipeClient(_pipeName);
                    pipe.LogMsgThrow += (_, e) => _pipeBroken |= e.LogType == WELSAVODeviceLogCategory.Error;
                    _pipeBroken = false;
                    if (!pipe.Start(1000))
                    {
                        pipe.Dispose();
                        return;
                    }
                    _pipe = pipe;
                }
                _pipe.SendBytes(frame);
                if (_pipeBroken)
                {
                    // The library's end went away (a new consultation object has a new pipe): connect again.
                    _pipe.Dispose();
                    _pipe = null;
                }
            }
        }
    }
}

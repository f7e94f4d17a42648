// Stand-in for the helper process WELSAVO.exe, written for this project: the side channel of a Vid file.
using System.Collections.Concurrent;
using System.Diagnostics;
using MelmeNix;

namespace WELSAVOStandIn.Services
{
    /// <summary>
    /// The bytes of one open Vid file, in the helper's role: on Windows the server of
    /// PipeFromUltraToEXEForVid_id and the client of PipeFromEXEToUltraForVid_id; on Android the
    /// reader of VidFromUltraToService… (no length prefix) and the writer of VidFromServiceToUltra….
    /// </summary>
    public sealed class VidChannel : IDisposable
    {
        private const int WaitMilliseconds = 2000;
        private readonly BlockingCollection<byte[]> _received = new();
        private readonly PipeServer _pipeIn;
        private readonly PipeClient _pipeOut;
        private readonly FileTransferReader _folderIn;
        private readonly FileTransferWriter _folderOut;

        public VidChannel(string id)
        {
            if (Host.MachineInfo?.Platform == WELSAVOPlatform.Android)
            {
                _folderIn = new FileTransferReader($"VidFromUltraToServiceImageTrannsferFolder_{id}", "VidImageTransferFolder", Host.MachineInfo.WELSAVOFolder);
                _folderOut = new FileTransferWriter($"VidFromServiceToUltraImageTrannsferFolder_{id}", "VidImageTransferFolder", Host.MachineInfo.WELSAVOFolder);
            }
            else
            {
                _pipeIn = new PipeServer("PipeFromUltraToEXEForVid_" + id);
                _pipeIn.DataReceived += (_, bytes) => _received.Add(bytes.ToArray());
                _pipeIn.StartAndReceive();
                _pipeOut = new PipeClient("PipeFromEXEToUltraForVid_" + id);
                _pipeOut.Start();
            }
        }

        /// <summary>The next bytes the library sent, or null when none of that length came in time.</summary>
        public byte[] Receive(int length)
        {
            byte[] bytes = null;
            if (_folderIn != null)
            {
                var watch = Stopwatch.StartNew();
                while ((bytes = _folderIn.ReadFromFile(length)) == null && watch.ElapsedMilliseconds < WaitMilliseconds)
                {
                    Thread.Sleep(10);
                }
            }
            else if (length == 0)
            {
                bytes = Array.Empty<byte>();
            }
            else
            {
                _received.TryTake(out bytes, WaitMilliseconds);
            }
            return bytes?.Length == length ? bytes : null;
        }

        public void Send(byte[] bytes)
        {
            if (_folderOut != null)
            {
                _folderOut.WriteToFileContinuous(bytes);
            }
            else
            {
                _pipeOut.SendBytes(bytes);
            }
        }

        public void Dispose()
        {
            _pipeIn?.Dispose();
            _pipeOut?.Dispose();
            _folderIn?.Dispose();
            _folderOut?.Dispose();
        }
    }
}

/*
 * Sends data to a named pipe on the local machine as a write-only client. A caller first connects
 * with Start, which connects in the background, or with Start(timeOut), which blocks. It then
 * sends with SendBytes, which puts a 4-byte length before each message, or with SendBytesAsync,
 * which writes the bytes as given. A send made before the connection is up polls for it briefly
 * and otherwise drops the data. Errors in starting, sending and disposing are caught and reported
 * through LogMsgThrow rather than thrown, and Dispose cancels a pending connect before closing the
 * stream.
 */
using MelmeNix;
using System;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.Versioning;


namespace MelmeNix
{
    public class PipeClient : IDisposable
    {
        /// <summary>
        /// Outbound-only stream to the server "." (this machine). It is created unconnected, so a
        /// Start overload must run before a send can reach the peer.
        /// </summary>
        private readonly NamedPipeClientStream _pipeClient;
        /// <summary>
        /// Cancelled only by Dispose, where it aborts a ConnectAsync still pending from either
        /// Start overload.
        /// </summary>
        private readonly CancellationTokenSource _cts;
        /// <summary>
        /// Background connect task from Start(); Dispose waits up to 200 ms for it.
        /// </summary>
        private Task _task;
        /// <summary>
        /// Poll counter shared by both send methods and reset at the start of each wait, so it
        /// counts from 0 to at most 5 for each send.
        /// </summary>
        private int _retryCount;
        /// <summary>
        /// Held by SendBytes around the header write, the payload write and the drain, so messages
        /// from concurrent SendBytes calls do not interleave on the pipe.
        /// </summary>
        private readonly object _lock = new object();
        private bool _disposed;

        public string PipeName { get; }
        /// <summary>
        /// 日志信息
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<WELSAVOLogEventArgs> LogMsgThrow;


        public PipeClient(string pipeName)
        {
            PipeName = pipeName;
            _pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.Out, PipeOptions.WriteThrough);
            _cts = new CancellationTokenSource();
            _retryCount = 0;
        }

        /// <summary>
        /// 开始连接
        /// </summary>
        public void Start()
        {
            // Returns at once while the connect runs on the thread pool, so the caller learns its
            // success or failure only through LogMsgThrow.
            _task = Task.Run(async () =>
            {
                try
                {
                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, $"PipeClient:{PipeName} Start ConnectAsync"));
                    await _pipeClient.ConnectAsync(_cts.Token);
                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, $"PipeClient:{PipeName} ConnectAsync End,IsConnected:{_pipeClient.IsConnected}"));
                }
                catch (Exception e)
                {
                    if (e is TaskCanceledException || e is OperationCanceledException)
                    {
                        LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeClient:{PipeName} ConnectAsync Cancelled"));
                    }
                    else
                    {
                        LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeClient:{PipeName} ConnectAsync Error:{e}"));
                    }
                }
            });
        }


        /// <summary>
        /// 开始连接
        /// </summary>
        /// <param name="timeOut"></param>
        public bool Start(int timeOut)
        {
            try
            {
                LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, $"PipeClient:{PipeName} Start ConnectAsync Wait {timeOut}"));
                // Wait returns false once timeOut milliseconds pass without a connection, but the
                // ConnectAsync task keeps running until it connects or Dispose cancels it, so a
                // later send may still find the pipe connected. A timeOut of -1 waits without
                // limit.
                var result = _pipeClient.ConnectAsync(_cts.Token).Wait(timeOut);
                LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, $"PipeClient:{PipeName} ConnectAsync Wait {timeOut} End,Result:{result}"));
                return result;
            }
            catch (Exception e)
            {
                if (e is TaskCanceledException || e is OperationCanceledException)
                {
                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeClient:{PipeName} ConnectAsync Cancelled"));
                }
                else
                {
                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeClient:{PipeName} ConnectAsync Error:{e}"));
                }
                return false;
            }
            
        }

        /// <summary>
        /// 异步发送字节
        /// </summary>
        /// <param name="bytes"></param>
        public async void SendBytesAsync(byte[] bytes)
        {
            try
            {
                if (_pipeClient != null)
                {
                    // When not yet connected, the method polls five times at 20 ms, about 100 ms
                    // in all, before logging and dropping the data. Thread.Sleep blocks the
                    // calling thread for that time even though the method is async.
                    if (!_pipeClient.IsConnected)
                    {
                        _retryCount = 0;
                        while (!_pipeClient.IsConnected && _retryCount < 5)
                        {
                            Thread.Sleep(20);
                            _retryCount++;
                        }
                        if (!_pipeClient.IsConnected)
                        {
                            LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeClient:{PipeName} SendBytesAsync Failed Because IsConnected:{_pipeClient.IsConnected}"));
                            return;
                        }
                        // The bytes go out as given, with no length prefix, unlike SendBytes.
                        await _pipeClient.WriteAsync(bytes, 0, bytes.Length);
                    }
                    else
                    {
                        await _pipeClient.WriteAsync(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (Exception e)
            {
                if (e is TaskCanceledException || e is OperationCanceledException)
                {
                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeClient:{PipeName} SendBytesAsync Cancelled"));
                }
                else
                {
                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeClient:{PipeName} SendBytesAsync Error:{e}"));
                }
            }
            
        }


        /// <summary>
        /// 发送字节
        /// </summary>
        /// <param name="bytes"></param>
        public void SendBytes(byte[] bytes)
        {
            try
            {
                if (_pipeClient != null)
                {
                    // Same wait as in SendBytesAsync: up to five 20 ms polls, then the message is
                    // dropped with an error log.
                    if (!_pipeClient.IsConnected)
                    {
                        _retryCount = 0;
                        while (!_pipeClient.IsConnected && _retryCount < 5)
                        {
                            Thread.Sleep(20);
                            _retryCount++;
                        }
                        if (!_pipeClient.IsConnected)
                        {
                            LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeClient:{PipeName} SendBytes Failed Because IsConnected:{_pipeClient.IsConnected}"));
                            return;
                        }
                        // This is the frame PipeServer reads: a 4-byte Int32 length in the
                        // machine's byte order, then the payload. For a 10-byte payload the pipe
                        // carries 14 bytes, and the first four hold the length 10. A null array
                        // fails on bytes.Length and is logged by the catch.
                        var lengthBytes = BitConverter.GetBytes(bytes.Length);
                        lock (_lock)
                        {
                            _pipeClient.Write(lengthBytes, 0, lengthBytes.Length);
                            _pipeClient.Write(bytes, 0, bytes.Length);
                            // WaitForPipeDrain exists only on Windows. There it blocks, still
                            // inside the lock, until the server has read everything written, so
                            // another sender waits as well.
                            if (OperatingSystem.IsWindows())
                            {
                                _pipeClient.WaitForPipeDrain();
                            }
                        }
                        
                    }
                    else
                    {
                        var lengthBytes = BitConverter.GetBytes(bytes.Length);
                        lock (_lock)
                        {
                            _pipeClient.Write(lengthBytes, 0, lengthBytes.Length);
                            _pipeClient.Write(bytes, 0, bytes.Length);
                            if (OperatingSystem.IsWindows())
                            {
                                _pipeClient.WaitForPipeDrain();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (e is TaskCanceledException || e is OperationCanceledException)
                {
                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeClient:{PipeName} SendBytes Cancelled"));
                }
                else
                {
                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeClient:{PipeName} SendBytes Error:{e}"));
                }
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public void Dispose()
        {
            
            try
            {
                // Repeat calls return here. _disposed is set only after Close and Dispose succeed,
                // so a call that failed part-way can be tried again.
                if (_disposed)
                {
                    return;
                }
                // Cancel first so a pending background ConnectAsync ends, then give that task up
                // to 200 ms before the stream it uses is closed. Any exception from the wait is
                // ignored.
                _cts.Cancel();
                try
                {
                    _task?.Wait(200);
                }
                catch { }
                _pipeClient.Close();
                _pipeClient.Dispose();
                _disposed = true;
                LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, $"PipeClient:{PipeName} Dispose Success"));
            }
            catch (Exception e)
            {
                LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeClient:{PipeName} Dispose Error:{e}"));
            }
        }
    }
}

/*
 * Receives data from a named pipe as a read-only server with a single instance. Each message is
 * read as a 4-byte length followed by that many bytes, the frame that PipeClient.SendBytes writes.
 * A caller either runs StartAndReceive, or connects with a Start overload and pulls messages with
 * ReceiveBytes. StartAndReceive waits for a client, then raises DataReceived for each complete
 * message on a background task until the client closes or Dispose cancels. Both paths reuse the
 * same two buffers, so the array handed out is overwritten by the next read. Errors are logged
 * through LogMsgThrow rather than thrown.
 */
using MelmeNix;
using System;
using System.IO.Pipes;
using System.Threading;
using System.Runtime.Versioning;
using System.Threading.Tasks;

namespace MelmeNix
{
    public class PipeServer:IDisposable
    {
        /// <summary>
        /// Inbound-only, byte-mode stream that allows one server instance for this name, so it
        /// serves one client at a time. It is opened with PipeOptions.Asynchronous, which the
        /// awaited connect and reads use.
        /// </summary>
        private readonly NamedPipeServerStream _pipeServer;
        /// <summary>
        /// Cancelled only by Dispose, where it stops a pending connect and the reads of the receive
        /// loop.
        /// </summary>
        private readonly CancellationTokenSource _cts;
        /// <summary>
        /// Task from Start() or StartAndReceive(); Dispose waits up to 200 ms for it.
        /// </summary>
        private Task _task;
        /// <summary>
        /// Reused 4-byte buffer for each length header.
        /// </summary>
        private readonly byte[] _currentLengthArray;

        public string PipeName { get; }
        private bool _disposed;

        /// <summary>
        /// 日志信息
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<WELSAVOLogEventArgs> LogMsgThrow;
        //收到数据
        [field: NonSerialized]
        public event EventHandler<byte[]> DataReceived;

        /// <summary>
        /// Payload buffer, resized to each message length and reused. DataReceived handlers and
        /// ReceiveBytes callers get this same array, so they must copy it to keep the data past the
        /// next read.
        /// </summary>
        private byte[] _currentByteArray;

        public PipeServer(string pipeName)
        {
            _currentByteArray = new byte[0];
            _currentLengthArray = new byte[4];
            PipeName = pipeName;
            _pipeServer = new NamedPipeServerStream(PipeName, PipeDirection.In, 1,
                PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            _cts = new CancellationTokenSource();
        }
        /// <summary>
        /// 开始连接
        /// </summary>
        public void Start()
        {
            _task = Task.Run(async () =>
            {
                try
                {
                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, $"PipeServer:{PipeName} Start WaitForConnectionAsync"));
                    await _pipeServer.WaitForConnectionAsync(_cts.Token);
                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, $"PipeServer:{PipeName} WaitForConnectionAsync End,IsConnected:{_pipeServer.IsConnected}"));
                }
                catch (Exception e)
                {
                    if (e is TaskCanceledException || e is OperationCanceledException)
                    {
                        LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeServer:{PipeName} WaitForConnectionAsync Cancelled"));
                    }
                    else
                    {
                        LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeServer:{PipeName} WaitForConnectionAsync Error:{e}"));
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
                LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, $"PipeServer:{PipeName} Start WaitForConnectionAsync Wait {timeOut}"));
                // Wait returns false after timeOut ms without a client, yet the wait keeps running
                // until a client connects or Dispose cancels it. A timeOut of -1 waits without
                // limit.
                var result = _pipeServer.WaitForConnectionAsync(_cts.Token).Wait(timeOut);
                LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, $"PipeServer:{PipeName} WaitForConnectionAsync Wait {timeOut} End,Result:{result}"));
                return result;
            }
            catch (Exception e)
            {
                if (e is TaskCanceledException || e is OperationCanceledException)
                {
                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeServer:{PipeName} WaitForConnectionAsync Cancelled"));
                }
                else
                {
                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeServer:{PipeName} WaitForConnectionAsync Error:{e}"));
                }
                return false;
            }
            
        }

        /// <summary>
        /// 开始连接和接收
        /// </summary>
        public void StartAndReceive()
        {
            // The loop needs a connected pipe. If the connection wait fails or is cancelled, the
            // error is logged and IsConnected stays false, so the loop never runs and only the end
            // log follows. Because _cts.Token is passed to Task.Run, a Dispose before the task
            // starts keeps it from running at all.
            _task = Task.Run(async () =>
            {
                try
                {
                    try
                    {
                        //阻塞等待客户端连接
                        LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, $"PipeServer:{PipeName} Start WaitForConnectionAsync"));
                        await _pipeServer.WaitForConnectionAsync(_cts.Token);
                        LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, $"PipeServer:{PipeName} WaitForConnectionAsync End,IsConnected:{_pipeServer.IsConnected}"));
                    }
                    catch (Exception e)
                    {
                        if (e is TaskCanceledException || e is OperationCanceledException)
                        {
                            LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeServer:{PipeName} WaitForConnectionAsync Cancelled"));
                        }
                        else
                        {
                            LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeServer:{PipeName} WaitForConnectionAsync Error:{e}"));
                        }
                    }

                    while (!_cts.IsCancellationRequested && _pipeServer.IsConnected)
                    {
                        //先判断接收到的长度是否是4，确认是否是长度数组
                        int count = await _pipeServer.ReadAtLeastAsync(_currentLengthArray.AsMemory(0, 4), 4, false, _cts.Token);
                        if (count == 0)
                        {
                            break;
                        }
                        // A count of 1 to 3 is a header cut off by the client closing. It is
                        // dropped without an event and the loop goes round again.
                        if (count == 4)
                        {
                            // Example: on a little-endian machine the header bytes 0A 00 00 00
                            // give 10, so the buffer is resized to 10 if needed and exactly 10
                            // payload bytes are read. A length of 0 or less reads no payload and
                            // raises no event, and the loop goes straight to the next header.
                            int dataLength = BitConverter.ToInt32(_currentLengthArray, 0);
                            if (dataLength > 0)
                            {
                                //判断长度是否改变需要重新设置时间值
                                if (_currentByteArray.Length != dataLength)
                                {
                                    Array.Resize(ref _currentByteArray, dataLength);
                                }
                                count = await _pipeServer.ReadAtLeastAsync(_currentByteArray.AsMemory(0, dataLength), dataLength, false, _cts.Token);
                                // A payload cut short by the client closing is dropped without an
                                // event.
                                if (count == dataLength)
                                {
                                    // Handlers run on this background task and must return before
                                    // the next message is read. The array they receive is
                                    // _currentByteArray itself.
                                    DataReceived?.Invoke(this, _currentByteArray);
                                }
                            }
                        }
                    }


                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, $"PipeServer:{PipeName} StartAndReceive Task End,IsConnected:{_pipeServer.IsConnected},IsCancellationRequested:{_cts.IsCancellationRequested}"));
                }
                catch (Exception e)
                {
                    if (e is TaskCanceledException || e is OperationCanceledException)
                    {
                        LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeServer:{PipeName} StartAndReceive Task Cancelled"));
                    }
                    else
                    {
                        LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeServer:{PipeName} StartAndReceive Task Error:{e}"));
                    }
                }
            }, _cts.Token);
        }

        /// <summary>
        /// 接收字节
        /// </summary>
        /// <param name="bytesLength"></param>
        /// <returns></returns>
        public byte[] ReceiveBytes(int bytesLength)
        {
            // Reads bytesLength raw bytes with no length header, so the caller must already know
            // the size. A negative length makes Array.Resize throw, which is logged and gives
            // null.
            try
            {
                //判断长度是否改变需要重新设置时间值
                if (_currentByteArray.Length != bytesLength)
                {
                    Array.Resize(ref _currentByteArray, bytesLength);
                }
                // Only bytes read whole and fresh are returned; otherwise null, as on an error.
                if (_pipeServer!=null&& _pipeServer.IsConnected && _pipeServer.ReadAtLeast(_currentByteArray.AsSpan(0, bytesLength), bytesLength, false) == bytesLength)
                {
                    return _currentByteArray;
                }
            }
            catch (Exception e)
            {
                if (e is TaskCanceledException || e is OperationCanceledException)
                {
                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeServer:{PipeName} ReceiveBytes Cancelled"));
                }
                else
                {
                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeServer:{PipeName} ReceiveBytes Error:{e}"));
                }
            }
            return null;
        }

        /// <summary>
        /// 接收字节
        /// </summary>
        /// <returns></returns>
        public byte[] ReceiveBytes()
        {
            // Blocking counterpart of one pass of the StartAndReceive loop: it reads the header,
            // then the payload the header announces. It returns null for a short header, a length
            // of 0 or less, a short payload, or an exception such as a read before any client
            // connects. Use either this or StartAndReceive on one server, not both, since they
            // share the stream and the buffers.
            try
            {
                var count = _pipeServer.ReadAtLeast(_currentLengthArray.AsSpan(0, 4), 4, false);
                if (count==4)
                {
                    int dataLength = BitConverter.ToInt32(_currentLengthArray, 0);
                    if (dataLength > 0)
                    {
                        //判断长度是否改变需要重新设置时间值
                        if (_currentByteArray.Length != dataLength)
                        {
                            Array.Resize(ref _currentByteArray, dataLength);
                        }
                        count = _pipeServer.ReadAtLeast(_currentByteArray.AsSpan(0, dataLength), dataLength, false);
                        if (count == dataLength)
                        {
                            return _currentByteArray;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (e is TaskCanceledException || e is OperationCanceledException)
                {
                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeServer:{PipeName} ReceiveBytes Cancelled"));
                }
                else
                {
                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeServer:{PipeName} ReceiveBytes Error:{e}"));
                }
            }
            return null;
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_disposed)
                {
                    return;
                }
                // Cancel first so the receive loop and any pending connect stop, give the task up
                // to 200 ms, then disconnect an attached client before closing. _disposed is set
                // only after all of this succeeds, so a failed call can be tried again.
                _cts.Cancel();
                try
                {
                    _task?.Wait(200);
                }
                catch { }
                if (_pipeServer.IsConnected)
                {
                    _pipeServer.Disconnect();
                }
                _pipeServer.Close();
                _pipeServer.Dispose();
                _disposed = true;
                LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, $"PipeServer:{PipeName} Dispose Success"));
            }
            catch (Exception e)
            {
                LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"PipeServer:{PipeName} Dispose Error:{e}"));
            }
        }
    }
}

/*
 * Drains a folder-based queue of .welsavo files that FileTransferWriter fills under the same base,
 * parent and storage folders, which the constructor creates. StartContinuousRead runs a polling
 * task that reads length-prefixed files, as written by WriteToFileContinuous, and raises
 * DataReceived with each payload. ReadFromFile instead takes one file on demand and reads a given
 * number of raw bytes, matching WriteToFile, which writes no length. Both paths delete every file
 * they open and share _currentByteArray. Dispose stops the polling task, and deleting the storage
 * folder also ends it.
 */
using MelmeNix.Helper;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MelmeNix
{
    /// <summary>
    /// Consumer side of the folder queue: takes the oldest .welsavo file in StorageFolderPath, reads
    /// it, deletes it, and returns or raises its bytes.
    /// </summary>
    public class FileTransferReader : IDisposable
    {
        public string Name { get; private set; }
        public string ParentFolderName { get; private set; }
        public string ParentFolderPath { get; private set; }
        public string StorageFolderPath { get; private set; }
        public string ImageTransferBaseFolderPath { get; private set; }

        public event EventHandler<WELSAVOLogEventArgs> LogMsgThrow;
        public event EventHandler<byte[]> DataReceived;


        private readonly CancellationTokenSource _cts;
        /// <summary>
        /// Set only by StartContinuousRead; while it is null, Dispose has nothing to wait for.
        /// </summary>
        private Task _task;

        private bool _disposed;

        /// <summary>
        /// Holds the last payload read. Each read replaces the reference with the new array from
        /// ReadBytes, so an array already given to a DataReceived handler or returned by
        /// ReadFromFile is not overwritten by later reads.
        /// </summary>
        private byte[] _currentByteArray;

        /// <param name="name">資料檔案目錄名稱</param>
        /// <param name="parentFolderName">雙向讀取資料夾目錄</param>
        /// <param name="welsavoFolderPath">WELSAVOFolderPath</param>
        public FileTransferReader(string name, string parentFolderName, string welsavoFolderPath)
        {
            Name = name;
            ParentFolderName = parentFolderName;

            ImageTransferBaseFolderPath = Path.Combine(welsavoFolderPath, WELSAVOConsts.ImageTransferFolder);

            ParentFolderPath = Path.Combine(ImageTransferBaseFolderPath, ParentFolderName);
            StorageFolderPath = Path.Combine(ParentFolderPath, Name);

            // FileTransferWriter only checks that StorageFolderPath exists and never creates it,
            // so its writes succeed only once this constructor has run.
            DirectoryHelper.CreateDirectory(ImageTransferBaseFolderPath);
            DirectoryHelper.CreateDirectory(ParentFolderPath);
            DirectoryHelper.CreateDirectory(StorageFolderPath);

            _cts = new CancellationTokenSource();
            _currentByteArray = new byte[] { };
        }


        public void StartContinuousRead()
        {
            // LongRunning asks for a dedicated thread for a loop that blocks in Thread.Sleep. The
            // token stops the task only if it is cancelled before the task starts; after that, the
            // while condition ends the loop.
            _task = Task.Factory.StartNew(() =>
            {
                // Ends on cancellation, on dispose, or through the return below when the storage
                // folder is gone.
                while (!_cts.IsCancellationRequested && !_disposed)
                {
                    try
                    {
                        //若資料夾被刪除過，等同於此module Dispose了
                        if (!Directory.Exists(StorageFolderPath))
                            return;

                        string[] entries = Directory.GetFiles(StorageFolderPath, "*.welsavo");

                        // Writer file names are yyyyMMddHHmmss plus three-digit milliseconds, so
                        // ordinal sorting yields the oldest file first, e.g. 20240101120000005.welsavo
                        // before 20240101120000010.welsavo.
                        string fileName = entries.OrderBy(x => x).FirstOrDefault();

                        if (fileName == null)
                        {
                            // An empty queue is polled about every 100 ms instead of in a tight
                            // loop.
                            Thread.Sleep(100);
                            continue;
                        }

                        try
                        {
                            // A file listed above may already be gone here; the resulting
                            // FileNotFoundException is logged by the inner catch, not ignored by
                            // the outer one.
                            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                            using (BinaryReader reader = new BinaryReader(fs))
                            {
                                //首4碼存放byte列長度
                                var dataLength = reader.ReadInt32();

                                if (_currentByteArray == null)
                                {
                                    _currentByteArray = new byte[dataLength];
                                }

                                //不同壓縮標準會導致每次送出的byte[]長度不一定，但C#在處理資料的時候有一定會有長度的需求，否則會發生Array index錯誤。
                                if (_currentByteArray.Length != dataLength)
                                {
                                    Array.Resize(ref _currentByteArray, dataLength);
                                }
                                // ReadBytes returns a new array, shorter if the file ends early: a
                                // prefix of 1000 followed by only 600 bytes gives a 600-byte
                                // payload.
                                _currentByteArray = reader.ReadBytes(dataLength);
                            }
                        }
                        catch (Exception e2)
                        {
                            LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"FileTransferReader: {Name} ReadContinuous Error:{e2}"));
                            // Skips the DataReceived call, but the finally block runs first.
                            continue;
                        }
                        finally
                        {
                            // Deleting even after a failed read keeps a broken file from being
                            // retried on every pass and blocking every newer file behind it.
                            FileHelper.DeleteFile(fileName);
                        }
                        // Not raised after a read error, so handlers never get a stale message.
                        DataReceived?.Invoke(this, _currentByteArray);
                    }
                    catch (Exception e)
                    {
                        // This catch covers listing the folder and exceptions thrown by
                        // DataReceived handlers. A folder that vanishes during listing is ignored
                        // here, and the Directory.Exists check ends the loop on the next pass.
                        if (e is FileNotFoundException || e is DirectoryNotFoundException)
                        {

                        }
                        else
                        {
                            LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"FileTransferReader: {Name} ReadContinuous Error:{e}"));
                        }
                    }
                }

            }, _cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }


        /// <summary>
        /// Takes the oldest .welsavo file, reads dataLength bytes from its start with no length
        /// prefix, deletes the file and returns the bytes. It returns null when disposed, when the
        /// folder is missing or empty, or on any error.
        /// </summary>
        public byte[] ReadFromFile(int dataLength)
        {
            try
            {
                if (_disposed || !Directory.Exists(StorageFolderPath))
                    return default;

                string[] entries = Directory.GetFiles(StorageFolderPath, "*.welsavo");

                string fileName = entries.OrderBy(x => x).FirstOrDefault();

                if (fileName == null)
                    return default;

                try
                {
                    using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    using (BinaryReader reader = new BinaryReader(fs))
                    {
                        //不同壓縮標準會導致每次送出的byte[]長度不一定，但C#在處理資料的時候有一定會有長度的需求，否則會發生Array index錯誤。
                        if (_currentByteArray.Length != dataLength)
                        {
                            Array.Resize(ref _currentByteArray, dataLength);
                        }
                        // A file shorter than dataLength yields a shorter array, and any bytes
                        // beyond dataLength are lost when the file is deleted.
                        _currentByteArray = reader.ReadBytes(dataLength);
                    }
                }
                catch (Exception e2)
                {
                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"FileTransferReader: {Name} ReadFromFile Error:{e2}"));
                    return default;
                }
                finally
                {
                    FileHelper.DeleteFile(fileName);
                }

                return _currentByteArray;
            }
            catch (Exception e)
            {
                if (e is FileNotFoundException || e is DirectoryNotFoundException)
                {

                }
                else
                {
                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"FileTransferReader: {Name} ReadFromFile Error:{e}"));
                }

                return default;
            }
        }


        /// <summary>
        /// Cancels the polling loop, waits up to 200 ms for it, then marks the reader disposed. The
        /// folder and any queued files are left in place, and a second call returns at once.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_disposed)
                    return;

                _cts.Cancel();
                try
                {
                    // Wait can throw if the task faulted or was cancelled before it started; that
                    // is swallowed so Dispose still completes.
                    _task?.Wait(200);
                }
                catch
                {
                }

                // Because this is set after the wait, a loop still running after 200 ms stops at
                // its next check of the token or _disposed.
                _disposed = true;

                LogMsgThrow?.Invoke(this,
                    new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, "FileTransferReader:" + Name + " Dispose Success"));
            }
            catch (Exception e)
            {
                LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"FileTransferReader:{Name} Dispose Error:{e}"));
            }
        }
    }
}

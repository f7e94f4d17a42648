/*
 * Fills a folder-based queue that FileTransferReader drains. Each payload is written to a .tmp
 * file in StorageFolderPath and then moved to a timestamp-named .welsavo file. WriteToFile stores
 * raw bytes for ReadFromFile, while WriteToFileContinuous adds a length prefix and caps the queue
 * at five files for the polling reader. One lock orders the writes against each other and against
 * Dispose, which empties and deletes the storage folder. The writer never creates folders, so its
 * writes return silently until the folder exists.
 */
using MelmeNix.Helper;
using System;
using System.IO;

namespace MelmeNix
{
    /// <summary>
    /// Producer side: each payload becomes one timestamp-named file, written as .tmp and then
    /// renamed to .welsavo so the reader never sees a half-written file.
    /// </summary>
    public class FileTransferWriter : IDisposable
    {
        public string Name { get; private set; }
        public string ParentFolderName { get; private set; }
        public string ParentFolderPath { get; private set; }
        public string StorageFolderPath { get; private set; }
        public string ImageTransferBaseFolderPath { get; private set; }

        public event EventHandler<WELSAVOLogEventArgs> LogMsgThrow;

        /// <summary>
        /// Checked outside the lock, so new writes stop before they wait on it.
        /// </summary>
        private bool _disposed;

        private readonly object _lock = new object();

        /// <param name="name">資料檔案目錄名稱</param>
        /// <param name="parentFolderName">雙向讀取資料夾目錄</param>
        /// <param name="welsavoFolderPath">WELSAVOFolderPath</param>
        public FileTransferWriter(string name, string parentFolderName, string welsavoFolderPath)
        {
            Name = name;
            ParentFolderName = parentFolderName;

            ImageTransferBaseFolderPath = Path.Combine(welsavoFolderPath, WELSAVOConsts.ImageTransferFolder);

            ParentFolderPath = Path.Combine(ImageTransferBaseFolderPath, ParentFolderName);
            StorageFolderPath = Path.Combine(ParentFolderPath, Name);

            // Leftover files from earlier runs are removed so the reader does not pick up old
            // payloads.
            ClearCache();
        }


        public void WriteToFile(byte[] byteImage)
        {
            var currentTime = DateTime.Now;
            // Names have millisecond resolution; a write within the same millisecond as a queued
            // file takes the next free name below, so both stay, in order.
            var tmpFileName = currentTime.ToString("yyyyMMddHHmmss") + currentTime.Millisecond.ToString("D3") + ".tmp";
            var fileName = currentTime.ToString("yyyyMMddHHmmss") + currentTime.Millisecond.ToString("D3") + ".welsavo";

            var tempFilePath = Path.Combine(StorageFolderPath, tmpFileName);
            var welsavoFilePath = Path.Combine(StorageFolderPath, fileName);

            try
            {
                if (_disposed)
                    return;

                // The folder check sits inside the lock. A write that passed the _disposed check
                // just before Dispose ran waits here, finds the folder deleted and returns instead
                // of writing into a missing path.
                lock (_lock)
                {
                    //若資料夾被刪除過，等同於此module Dispose了
                    if (!Directory.Exists(StorageFolderPath))
                        return;

                    // Only the .welsavo name moves forward; the .tmp name keeps the original time,
                    // and the lock keeps two writes from using it at once.
                    welsavoFilePath = FreeWelsavoFilePath(currentTime);

                    using (FileStream fs = new FileStream(tempFilePath, FileMode.Create))
                    using (BinaryWriter writer = new BinaryWriter(fs))
                    {
                        // BinaryWriter.Write(byte[]) writes the bytes alone, so the reader must
                        // already know the length, as ReadFromFile's dataLength argument provides.
                        writer.Write(byteImage);
                    }
                    File.Move(tempFilePath, welsavoFilePath);
                }
            }
            catch (Exception e)
            {
                LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"FileTransferWriter {Name} WriteToFile Error:{e}"));

                FileHelper.DeleteFile(tempFilePath);
                FileHelper.DeleteFile(welsavoFilePath);
            }
        }

        /// <summary>The .welsavo path named for the time, or for the next millisecond whose name is free.</summary>
        private string FreeWelsavoFilePath(DateTime time)
        {
            string path;
            // If the name for millisecond 005 is taken, 006 is tried, then 007, until one is free;
            // AddMilliseconds rolls 999 over into the next second, so names keep sorting in write
            // order.
            while (File.Exists(path = Path.Combine(StorageFolderPath, time.ToString("yyyyMMddHHmmss") + time.Millisecond.ToString("D3") + ".welsavo")))
            {
                time = time.AddMilliseconds(1);
            }
            return path;
        }

        /// <summary>
        /// Same steps as WriteToFile, but the file holds a 4-byte little-endian length and then the
        /// payload, the format StartContinuousRead expects.
        /// </summary>
        public void WriteToFileContinuous(byte[] byteImage)
        {
            var currentTime = DateTime.Now;
            var tmpFileName = currentTime.ToString("yyyyMMddHHmmss") + currentTime.Millisecond.ToString("D3") + ".tmp";
            var fileName = currentTime.ToString("yyyyMMddHHmmss") + currentTime.Millisecond.ToString("D3") + ".welsavo";

            var tempFilePath = Path.Combine(StorageFolderPath, tmpFileName);
            var welsavoFilePath = Path.Combine(StorageFolderPath, fileName);

            try
            {
                if (_disposed)
                    return;

                lock (_lock)
                {
                    //若資料夾被刪除過，等同於此module Dispose了
                    if (!Directory.Exists(StorageFolderPath))
                        return;

                    // With five or more files waiting, the payload is dropped without logging.
                    // This bounds the backlog the polling reader must work through.
                    if (Directory.GetFiles(StorageFolderPath, "*.welsavo").Length >= 5)
                        return;

                    welsavoFilePath = FreeWelsavoFilePath(currentTime);

                    using (FileStream fs = new FileStream(tempFilePath, FileMode.Create))
                    using (BinaryWriter writer = new BinaryWriter(fs))
                    {
                        writer.Write(byteImage.Length);
                        writer.Write(byteImage);
                    }
                    File.Move(tempFilePath, welsavoFilePath);
                }

            }
            catch (Exception e)
            {
                LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"FileTransferWriter {Name} WriteToFileContinuous Error:{e}"));

                FileHelper.DeleteFile(tempFilePath);
                FileHelper.DeleteFile(welsavoFilePath);
            }
        }

        /// <summary>
        /// Deletes every file in the folder, including leftover .tmp files, but keeps the folder.
        /// </summary>
        private void ClearCache()
        {
            if (!Directory.Exists(StorageFolderPath)) 
                return;

            var fileNames = Directory.GetFiles(StorageFolderPath);
            if (fileNames.Length == 0)
                return;

            foreach (var fileName in fileNames)
            {
                FileHelper.DeleteFile(fileName);
            }
        }

        /// <summary>
        /// Marks the writer disposed, then clears and removes StorageFolderPath under the lock.
        /// Removing the folder also ends a FileTransferReader that is polling it.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (!_disposed)
                {
                    _disposed = true;
                    lock (_lock)
                    {
                        ClearCache();
                        DirectoryHelper.DeleteDirectory(StorageFolderPath);
                    }

                    LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, "FileTransferWriter:" + Name + " Dispose Success"));
                }
                
            }
            catch (Exception e)
            {
                // Writes stop even if cleanup failed, and a later Dispose call does nothing.
                _disposed = true;
                LogMsgThrow?.Invoke(this, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, $"FileTransferWriter:{Name} Dispose Error:{e}"));
            }
        }
    }
}

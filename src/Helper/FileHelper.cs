/*
 * Wraps common file writes, reads, copies, deletions and size queries. Several of these report a
 * missing file by returning null, an empty sequence or nothing, instead of throwing. CopyFile and
 * DeleteFile catch their own exceptions and send them to the WELSAVO log event, while the write,
 * read and size helpers let exceptions reach the caller. CopyFile uses
 * DirectoryHelper.CreateDirectory to build the target folder before copying.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace MelmeNix.Helper
{
    class FileHelper
    {
        #region Public Methods

        /// <summary>
        /// By default FileMode.Create truncates an existing file. Encoding.GetBytes adds no byte
        /// order mark, so none is written even for UTF-8.
        /// </summary>
        public static void WriteFile(string path, string content, Encoding encoding, System.IO.FileMode mode = System.IO.FileMode.Create, System.IO.FileShare fileShare = System.IO.FileShare.None)
        {
            using (FileStream fs = new FileStream(path, mode, FileAccess.Write, fileShare))
            {
                byte[] bytes = encoding.GetBytes(content);
                fs.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// StreamWriter with append set to false replaces any existing file. With no encoding
        /// given, it writes UTF-8 without a byte order mark.
        /// </summary>
        public static void WriteFile(string filePath, string content)
        {
            //创建StreamWriter类
            using (StreamWriter sw = new StreamWriter(filePath, false))
            {
                sw.Write(content);
            }
        }

        /// <summary>
        /// Unlike the other overloads this appends: FileMode.Append creates the file if it is
        /// absent and adds the bytes at its end.
        /// </summary>
        public static void WriteFile(string path, byte[] bytes)
        {
            using (FileStream fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.None))
            {
                fs.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// 读取文件，以string返回读取内容
        /// </summary>
        public static string ReadStringFromFile(string filePath)
        {
            // Encoding.Default is the system ANSI code page on .NET Framework but UTF-8 on .NET
            // Core and later, so results can differ by runtime.
            return ReadStringFromFile(filePath, Encoding.Default);
        }

        /// <summary>
        /// 读取文件，以string返回读取内容
        /// </summary>
        public static string ReadStringFromFile(string filePath, Encoding encoding)
        {
            // For a missing file ReadBytesFromFile returns null, and GetString then throws
            // ArgumentNullException.
            return encoding.GetString(ReadBytesFromFile(filePath));
        }

        public static byte[] ReadBytesFromFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    byte[] bytes = new byte[fs.Length];
                    fs.Read(bytes, 0, (int)fs.Length);
                    return bytes;

                }
            }

            return null;
        }

        //读取指定文件的大小（字节）
        public static long GetFileSizeB(string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            // FileInfo.Length throws FileNotFoundException when the file does not exist; the same
            // holds for the KB and MB variants.
            return fileInfo.Length;
        }

        //读取指定文件的大小（kb）
        public static long GetFileSizeKB(string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            // Integer division truncates: 1536 bytes gives 1, and anything under 1024 bytes gives
            // 0.
            return fileInfo.Length / 1024;
        }

        //读取指定文件的大小（mb）
        public static long GetFileSizeMB(string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            // Both divisions truncate, so 1048575 bytes reports 0.
            return fileInfo.Length / 1024 / 1024;
        }

        /// <summary>
        /// 字节大小转换
        /// </summary>
        /// <param name="length">字节大小</param>
        public static string GetFileSizeString(double length)
        {
            string[] strUnitStrings = { "B", "KB", "MB", "GB" };

            int i = 0;
            // Divides by 1024 until the value is below 1024 or GB is reached. For example, 1536
            // gives "1.5 KB" and 5000000000 gives "4.66 GB"; larger sizes stay in GB. The 0.##
            // format drops trailing zeros, so 1024 shows as "1 KB".
            while (length >= 1024 && i + 1 < strUnitStrings.Length)
            {
                i++;
                length /= 1024;
            }
            return $"{length:0.##} {strUnitStrings[i]}";
        }

        /// <summary>
        /// 复制文件，如果文件不存在则返回，如果目标文件路径不存在则会自动创建
        /// </summary>
        public static void CopyFile(string sourceFilePath, string destFilePath, bool overwrite)
        {
            try
            {
                //文件如果不存在则返回
                if (File.Exists(sourceFilePath))
                {
                    //无论目录是否存在都会为目的文件创建目录
                    string directoryName = (new FileInfo(destFilePath)).DirectoryName;
                    // Builds the target's folder and any missing parents, so a missing target
                    // folder does not stop the copy.
                    DirectoryHelper.CreateDirectory(directoryName);

                    // With overwrite false, an existing target makes File.Copy throw IOException.
                    // That exception is logged below rather than passed to the caller.
                    File.Copy(sourceFilePath, destFilePath, overwrite);
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("Copy file {0} to {1} error,detail:{2}", sourceFilePath, destFilePath, ex)));
            }
        }

        /// <summary>
        /// 获取目录下的指定扩展名的文件
        /// </summary>
        /// <param name="folderPath">目录</param>
        /// <param name="extension">扩展名</param>
        public static IEnumerable<System.IO.FileInfo> GetFilesByExtension(string folderPath, string extension)
        {
            if (Directory.Exists(folderPath))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
                // Extension includes the dot and == is case-sensitive, so pass ".txt". GetFiles
                // runs now, but the Where filter runs each time the result is enumerated.
                return directoryInfo.GetFiles().Where(f => f.Extension == extension);
            }

            // A missing folder yields an empty sequence rather than null.
            return new FileInfo[] { };
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public static void DeleteFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            try
            {
                if (File.Exists(filePath))
                {
                    // Clearing attributes allows read-only files to be deleted; other failures are
                    // logged, not thrown.
                    File.SetAttributes(filePath, FileAttributes.Normal);
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("Exception when delete file {0},detail:{1}", filePath, ex)));
            }
        }

        #endregion Public Methods
    }
}

/*
 * Copies, moves and deletes folder trees on disk. Problems are reported through the WELSAVO log
 * event instead of being thrown. The move methods copy first and delete the source only after the
 * copy reports success, so a failed copy leaves the source in place. CopyDirectory recreates the
 * source folder itself under the target, while both CopyDirectoryContent overloads put the
 * source's contents straight into the target. Every copy overwrites existing files, and each
 * recursive call logs its own failure before its caller stops on the remaining subfolders.
 */
using System;
using System.IO;
using System.Linq;

namespace MelmeNix.Helper
{
    class DirectoryHelper
    {
        #region Public Methods

        /// <summary>
        /// 移动文件夹
        /// </summary>
        /// <param name="sourcePath">源地址</param>
        /// <param name="destPath">需要移动的目标地址</param>
        public static bool MoveDirectory(string sourcePath, string destPath)
        {
            // The result follows the copy: false when CopyDirectory failed, true once it succeeded
            // and the delete has run (DeleteDirectory logs its own errors). Moving data/logs to
            // backup yields backup/logs and removes data/logs.
            try
            {
                if (CopyDirectory(sourcePath, destPath))
                {
                    DeleteDirectory(sourcePath);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("Move directory {0} to {1} error:{2}", sourcePath, destPath, ex)));
                return false;
            }

            return true;
        }

        /// <summary>
        /// 将源文件夹中的所有文件和文件夹移动到目标文件夹中
        /// </summary>
        public static bool MoveDirectoryContent(string sourcePath, string destPath)
        {
            // Unlike MoveDirectory, the contents land directly in destPath with no extra folder
            // level. Afterwards the source folder itself is removed, not only emptied.
            try
            {
                if (CopyDirectoryContent(sourcePath, destPath))
                {
                    DeleteDirectory(sourcePath);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("Move directory {0} to {1} error:{2}", sourcePath, destPath, ex)));
                return false;
            }

            return true;
        }

        /// <summary>
        /// 复制文件夹
        /// </summary>
        /// <param name="sourcePath">源地址</param>
        /// <param name="destPath">目标地址</param>
        public static bool CopyDirectory(string sourcePath, string destPath)
        {
            try
            {
                // DirectoryInfo does not check that the path exists. A missing source makes
                // GetFiles throw after destDir has already been created, so the call logs, returns
                // false and leaves an empty destDir.
                DirectoryInfo dir = new DirectoryInfo(sourcePath);

                // The copy nests under the source folder's own name: copying data/logs into backup
                // writes to backup/logs. The recursion passes destDir as the parent, so
                // data/logs/old ends up at backup/logs/old.
                string destDir = Path.Combine(destPath, dir.Name);

                //目标地址如果不存在则创建
                CreateDirectory(destDir);

                FileInfo[] files = dir.GetFiles();
                foreach (FileInfo file in files)
                {
                    file.CopyTo(Path.Combine(destDir, file.Name), true);
                }

                DirectoryInfo[] dirs = dir.GetDirectories();
                foreach (DirectoryInfo subDir in dirs)
                {
                    // A failing subfolder logs inside its own call and fails this one too.
                    if (!CopyDirectory(subDir.FullName, destDir))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("Copy directory {0} to {1} error:{2}", sourcePath, destPath, ex)));
                return false;
            }


            return true;
        }

        /// <summary>
        /// 复制文件夹内容
        /// </summary>
        public static bool CopyDirectoryContent(string sourcePath, string destPath)
        {
            try
            {
                // A missing source is not an error here: nothing is copied or created, and the
                // method returns true.
                if (Directory.Exists(sourcePath))
                {
                    //目的地址不存在则创建
                    CreateDirectory(destPath);

                    DirectoryInfo directoryInfo = new DirectoryInfo(sourcePath);


                    //文件拷贝
                    FileInfo[] files = directoryInfo.GetFiles();
                    foreach (System.IO.FileInfo file in files)
                    {
                        file.CopyTo(Path.Combine(destPath, file.Name), true);
                    }

                    //文件夹拷贝
                    DirectoryInfo[] directories = directoryInfo.GetDirectories();
                    foreach (var dir in directories)
                    {
                        // Subfolders keep their names directly under destPath, so data/logs/old
                        // copied into backup becomes backup/old.
                        string destDir = Path.Combine(destPath, dir.Name);
                        // A failure deeper down turns this call's result to false.
                        if (!CopyDirectoryContent(dir.FullName, destDir))
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("Copy directory {0} content to {1} error:{2}", sourcePath, destPath, ex)));
                return false;
            }

            return true;
        }

        /// <summary>
        /// 复制文件夹中制定扩展名的文件
        /// </summary>
        public static bool CopyDirectoryContent(string sourcePath, string destPath, System.Collections.Generic.IEnumerable<string> fileExtensions)
        {
            try
            {
                if (Directory.Exists(sourcePath))
                {
                    //目的地址不存在则创建
                    CreateDirectory(destPath);

                    DirectoryInfo directoryInfo = new DirectoryInfo(sourcePath);

                    //文件拷贝
                    FileInfo[] files = directoryInfo.GetFiles().Where(f => fileExtensions.Contains(f.Extension)).ToArray();
                    foreach (System.IO.FileInfo file in files)
                    {
                        file.CopyTo(Path.Combine(destPath, file.Name), true);
                    }

                    //文件夹拷贝
                    DirectoryInfo[] directories = directoryInfo.GetDirectories();
                    foreach (var dir in directories)
                    {
                        string destDir = Path.Combine(destPath, dir.Name);
                        if (!CopyDirectoryContent(dir.FullName, destDir, fileExtensions))
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("Copy directory specific files from {0} to {1} error:{2}", sourcePath, destPath, ex)));
                return false;
            }

            return true;
        }

        /// <summary>
        /// 创建文件夹,当文件夹不存在的时候创建
        /// </summary>
        public static void CreateDirectory(string directory)
        {
            // Directory.CreateDirectory also builds any missing parent folders. Exceptions are not
            // caught here, so the callers' try blocks log them.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        /// <summary>
        /// 删除文件夹下的所有文件和文件夹
        /// </summary>
        public static bool DeleteDirectory(string directory)
        {
            try
            {
                //判断文件夹是否存在，如果不存在则直接返回true
                if (!Directory.Exists(directory))
                {
                    // An absent folder counts as already deleted.
                    return true;
                }

                //先来删除文件夹下面的文件
                string[] files = Directory.GetFiles(directory);
                string[] directories = Directory.GetDirectories(directory);

                //删除文件夹下面的所有文件
                foreach (string file in files)
                {
                    // Resetting attributes lets read-only files be deleted; File.Delete would
                    // throw for them otherwise.
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }

                //删除文件夹下面的所有文件夹
                foreach (string subDirectory in directories)
                {
                    // A child that fails logs in its own call. Anything it leaves behind then
                    // makes the Directory.Delete below throw, which is logged here and returns
                    // false.
                    DeleteDirectory(subDirectory);
                }


                // With recursive set to false this removes only an empty folder, which is why
                // files and subfolders are cleared first.
                Directory.Delete(directory, false);
            }
            catch (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error, string.Format("Delete directory {0} error: {1}", directory, ex)));
                return false;
            }

            return true;
        }

        #endregion Public Methods
    }
}

/*
 * Starts, looks up and kills operating-system processes by path, id or name, retrying with short
 * sleeps. StartProcess and FinishProcess both rely on FindProcess to decide whether an id is still
 * alive. The kill methods report success or failure through the WELSAVO log event. Every wait uses
 * Thread.Sleep, which blocks the calling thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;

namespace MelmeNix.Helper
{
    class ProcessHelper
    {
        #region Public Methods

        public static int StartProcess(string processPath, string args = "")
        {
            if (!File.Exists(processPath))
            {
                // 0 stands for no process when the executable file is absent. Errors from
                // Process.Start are not caught here.
                return 0;
            }

            int errorCount = 0;

            int processId;
            bool isRunSuccess;
            // Each pass starts a fresh process and checks that its id still resolves; a process
            // that has already exited counts as a failure. If every check fails, this gives five
            // starts with a 1 s pause after each, and the id of the last start is returned.
            do
            {
                using Process process = new Process()
                {
                    StartInfo =
                    {
                        FileName = processPath,
                        CreateNoWindow = true,
                        WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                        UseShellExecute = false,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        RedirectStandardInput = true,
                        Arguments = args
                    }
                };

                process.Start();
                // Disposing the Process object at the end of the pass releases only its handle;
                // the started program keeps running.
                processId = process.Id;

                using Process p = FindProcess(processId);
                isRunSuccess = p != null;
                if (!isRunSuccess && errorCount < 5)
                {
                    errorCount++;
                    System.Threading.Thread.Sleep(1000);
                }
            }
            while (!isRunSuccess && errorCount < 5);

            return processId;
        }

        /// <summary>
        /// 根据进程ID结束进程
        /// </summary>
        public static bool FinishProcess(int processId)
        {
            // Makes up to ten kill attempts 100 ms apart. Success is declared only once
            // FindProcess stops finding the id, so a kill that works is confirmed on the next
            // pass.
            int count = 10;
            while (count > 0)
            {
                using Process process = FindProcess(processId);
                if (process != null)
                {
                    count--;
                    try
                    {
                        // Kill errors, such as the process having just exited, are swallowed; the
                        // next lookup decides the outcome.
                        process.Kill();
                    }
                    catch { }

                    System.Threading.Thread.Sleep(100);
                }
                else
                {
                    WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, string.Format("ProcessHelper FinishProcess {0} Success", processId)));
                    return true;
                }
            }
            WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, string.Format("ProcessHelper FinishProcess {0} Fail", processId)));

            return false;
        }

        public static bool FinishProcessByName(string processName)
        {
            int count = 10;
            while (count > 0)
            {
                // The process array is fetched once per round, and the exact-name Where filter
                // reruns for both Any and the foreach.
                var processes = Process.GetProcessesByName(processName).Where(x => x.ProcessName == processName);
                if (!processes.Any())
                {
                    WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, "ProcessHelper FinishProcess " + processName + " Success"));
                    return true;
                }
                else
                {
                    foreach (var process in processes)
                    {
                        try
                        {
                            process.Kill();
                        }
                        catch { }

                        // The pause follows every kill, so a round with three matches waits 300
                        // ms. Ten rounds that still find matches end in failure.
                        System.Threading.Thread.Sleep(100);
                    }
                    count--;
                }
            }

            WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Info, "ProcessHelper FinishProcess " + processName + " Fail"));
            return false;
        }

        public static Process FindProcess(int processId)
        {
            try
            {
                // GetProcessById throws ArgumentException when no process has that id. That and
                // any other error map to null, and callers dispose the returned object.
                Process p = Process.GetProcessById(processId);

                if (p != null)
                {
                    return p;
                }
            }
            catch { }

            return null;
        }

        public static bool IsProcessExistByName(string processName)
        {
            return Process.GetProcessesByName(processName).Any(x => x.ProcessName == processName);
        }

        #endregion Public Methods
    }
}

/*
 * Writes device log lines into timestamp-named files in a cache folder and hands expired files to
 * a logging service for upload. An upload rule decides whether lines are kept, which categories
 * count and after how many hours a file expires. The rule is read from a JSON file at start and
 * replaced by the service on reconnect or by a rule-change notification. Every minute, and after
 * each rule change, the cache check closes the open writer. It then either deletes every cached
 * file or uploads and deletes the expired ones. Write, the cache check and Dispose share one lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Timers;
using MelmeNix.Helper;
using MelmeNix.Notification;

namespace MelmeNix.Log
{
    internal class WELSAVOLog : IFISLog
    {
        /// <summary>
        /// The rule file lives in the WELSAVO folder itself, not in the log cache folder, so it is
        /// never picked up by the "*.log" scan.
        /// </summary>
        private const string _uploadLogConfigName = "UploadLogConfig.conf";
        /// <summary>
        /// Log files sit in this subfolder, named yyyyMMddHHmmss.log. Both the expiry check and the
        /// reopening of the current file read the age back from that name.
        /// </summary>
        private const string _logCacheFolderName = "UltrasoundMachineLogCache";

        private readonly ILogService _logService;
        private readonly System.Timers.Timer _timer;
        private string _logCacheFolderPath;
        private string _logConfigFilePath;

        #region Dispose part
        //是否已经被释放
        private bool _disposed;
        #endregion
        /// <summary>
        /// Null only when loading failed. Write then returns false, and every cache check throws
        /// and logs.
        /// </summary>
        private WELSAVOUploadLogRule _welsavoUploadLogRule;
        #region Write File Control part
        //当前正在使用的日志文件的创建时间。
        private DateTime _currentLogFileCreateTime;
        /// <summary>
        /// Held open across writes. Each cache check closes it, and the next Write reopens the
        /// current file or starts a new one.
        /// </summary>
        private StreamWriter _logWriter;
        #endregion

        /// <summary>
        /// Only a change from false to true does anything. The rule is then fetched from the
        /// service and, if one comes back, stored, saved and applied at once.
        /// </summary>
        internal bool IsConnected
        {
            get => _isConnected;
            set
            {
                try
                {
                    if (_isConnected != value)
                    {
                        // The flag is set before the fetch because CheckLogCache reads IsConnected
                        // and would otherwise skip uploading.
                        _isConnected = value;
                        if (_isConnected)
                        {
                            // If this call throws, the flag stays true, so the rule is not fetched
                            // again until the connection drops and returns.
                            var welsavoUploadLogRule = _logService.GetUploadLogRule();
                            if (welsavoUploadLogRule != null)
                            {
                                lock (_locker)
                                {
                                    this._welsavoUploadLogRule = welsavoUploadLogRule;
                                    this.SaveUploadLogRule();
                                    this.CheckLogCache();
                                }
                            }
                        }
                    }
                }
                catch
                (Exception e)
                {
                    // GetCurrentMethod inside a setter puts set_IsConnected in the message.
                    WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                        $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
                }
            }
        }

        //日志内容标记
        private readonly string InfoTag = WELSAVODeviceLogCategory.Info.ToString();
        private readonly string WarnTag = WELSAVODeviceLogCategory.Warn.ToString();
        private readonly string ErrorTag = WELSAVODeviceLogCategory.Error.ToString();
        private readonly string VerbTag = WELSAVODeviceLogCategory.Verb.ToString();
        /// <summary>
        /// Serialises access to the rule, the writer and the cache folder among caller threads, the
        /// timer thread and notification handlers.
        /// </summary>
        private readonly object _locker = new object();
        private bool _isConnected;

        /// <summary>
        /// Initialize runs before the timer is built, so the first cache check happens during
        /// construction. Interval 60000 with AutoReset then repeats it every 60 seconds.
        /// </summary>
        public WELSAVOLog()
        {
            _logService = WELSAVOJsonRpcClient.GetService<ILogService>();
            WELSAVONotificationPool.Instance.NotificationReceived += OnNotificationReceived;

            Initialize();

            _timer = new System.Timers.Timer()
            {
                Interval = 60000,
                AutoReset = true,
                Enabled = false
            };
            _timer.Elapsed += OnElapsed;
            _timer.Start();
        }

        /// <summary>
        /// Elapsed fires on a thread-pool thread, hence the lock.
        /// </summary>
        private void OnElapsed(object sender, ElapsedEventArgs e)
        {
            lock (_locker)
            {
                CheckLogCache();
            }
        }

        private void OnNotificationReceived(object sender, WELSAVONotificationArgs e)
        {
            try
            {
                if (e.NotificationType == WELSAVONotificationType.WELSAVOLogUploadLogRuleChanged)
                {
                    // Other notification types and payloads of another type are ignored.
                    if (e.Params is WELSAVOUploadLogRule)
                    {
                        HandleWELSAVOUploadLogRule((WELSAVOUploadLogRule)e.Params);
                    }
                }
            }
            catch
            (Exception ex)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{ex}"));
            }
        }

        /// <summary>
        /// The new rule is saved and acted on immediately instead of at the next timer tick.
        /// </summary>
        private void HandleWELSAVOUploadLogRule(WELSAVOUploadLogRule welsavoUploadLogRule)
        {
            lock (_locker)
            {
                _welsavoUploadLogRule = welsavoUploadLogRule;
                SaveUploadLogRule();
                CheckLogCache();
            }
        }

        /// <summary>
        /// A failure here, such as a null UltrasoundMachineInfo or bad config JSON, is logged and
        /// skips the first cache check, possibly leaving the rule null.
        /// </summary>
        private void Initialize()
        {
            try
            {
                _logCacheFolderPath = Path.Combine(WELSAVO.UltrasoundMachineInfo.WELSAVOFolder, _logCacheFolderName);
                DirectoryHelper.CreateDirectory(_logCacheFolderPath);

                LoadConfig();
                CheckLogCache();
            }
            catch
            (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }
        }

        private void LoadConfig()
        {
            _logConfigFilePath = Path.Combine(WELSAVO.UltrasoundMachineInfo.WELSAVOFolder, _uploadLogConfigName);
            if (File.Exists(_logConfigFilePath))
            {
                string uploadLogConfigs = File.ReadAllText(_logConfigFilePath);
                // JSON text of null yields a null rule.
                _welsavoUploadLogRule = JsonSerializer.Deserialize<WELSAVOUploadLogRule>(uploadLogConfigs);
            }
            else
            {
                // First-run default: uploading off, zero hours, no categories. It is saved to
                // create the config file.
                _welsavoUploadLogRule = new WELSAVOUploadLogRule(false, 0, new List<WELSAVODeviceLogCategory>());
                SaveUploadLogRule();
            }
        }

        private void SaveUploadLogRule()
        {
            try
            {
                // Errors are logged rather than thrown, so callers still go on to CheckLogCache
                // after a failed save.
                if (_welsavoUploadLogRule != null)
                {
                    var content = JsonSerializer.Serialize(_welsavoUploadLogRule, new JsonSerializerOptions()
                    {
                        WriteIndented = true
                    });
                    File.WriteAllText(_logConfigFilePath, content);
                }
            }
            catch
            (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }
        }

        private void CheckLogCache()
        {
            try
            {
                // Closing first releases the handle on the current file, so it can be deleted or
                // uploaded like the others. The next Write reopens it.
                _logWriter?.Close();
                _logWriter?.Dispose();
                _logWriter = null;

                string[] logs = Directory.GetFiles(_logCacheFolderPath, "*.log"); // 没有的话，会报错误
                if (_welsavoUploadLogRule == null)
                {
                    throw new Exception("_welsavoUploadLogRule is null");
                }

                if (!_welsavoUploadLogRule.UploadLogStatus) // 如果不上传日志
                {
                    // Every .log file goes, whatever its name.
                    foreach (var log in logs) // 就全部移除
                    {
                        FileHelper.DeleteFile(log);
                    }
                }
                else // 如果需要上传日志
                {
                    // While disconnected nothing is removed; files wait for a later pass.
                    if (IsConnected) // 如果网络连接，则可以进行上传
                    {
                        var needUploadFiles = new List<string>();
                        //只要过期文件。文件是指创建的时候的文件。
                        foreach (var file in logs) // 获取过期文件
                        {
                            string fileName = Path.GetFileNameWithoutExtension(file);
                            string createTime = GetCreateTime(fileName);
                            // A name that is not a 14-character timestamp gives null and fails
                            // TryParse, so that file is not uploaded while uploading stays on.
                            if (DateTime.TryParse(createTime, out DateTime createDateTime))
                            {
                                DateTime currentDateTime = DateTime.Now;
                                // With RuleType 24, a file created 25 hours ago is uploaded and
                                // one created 23 hours ago waits. With RuleType 0, any file older
                                // than the current moment qualifies.
                                if ((currentDateTime - createDateTime) >
                                    TimeSpan.FromHours(_welsavoUploadLogRule.RuleType)) // 如果当前时间和log创建的时间相差超过RuleType小时，则记录
                                {
                                    needUploadFiles.Add(file);
                                }
                            }
                        }

                        if (needUploadFiles.Count > 0) // 如果有 日志文件
                        {
                            // The batch succeeds or fails as one call. On false, every file stays
                            // for the next check, at most a minute later while the timer runs.
                            if (_logService.UploadLogFiles(needUploadFiles)) // 如果上传成功,则删除文件，如果不成功则不删除
                            {
                                foreach (string file in needUploadFiles)
                                {
                                    FileHelper.DeleteFile(file);
                                }
                            }
                        }
                    }
                }
            }
            catch
            (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
            }
        }

        /// <summary>
        /// Splits a 14-character name 4-2-2-2-2-2 into year-month-day hour:minute:second text for
        /// DateTime.TryParse. Any other length returns null.
        /// </summary>
        private string GetCreateTime(string fileName) // string fileName = "20220101080000"; // 14位
        {
            if (fileName.Length != 14) return null;
            string year = fileName.Substring(0, 4);  // 年份
            string month = fileName.Substring(4, 2);  // 月份
            string day = fileName.Substring(6, 2);  // 日
            string hour = fileName.Substring(8, 2);  // 时
            string minute = fileName.Substring(10, 2);  // 分
            string second = fileName.Substring(12, 2);  // 秒
            return $"{year}-{month}-{day} {hour}:{minute}:{second}";
        }

        /// <summary>
        /// Does nothing while a writer is open. Otherwise it reopens the path recorded on WELSAVO
        /// if that file still exists, or creates a new file named from the current time.
        /// </summary>
        private void UpdateCurrentLogFile()
        {
            if (!_welsavoUploadLogRule.UploadLogStatus) return;

            if (_logWriter == null) // 没有可用的写入器时，需要打开或重新创建一个日志文件
            {
                // The path lives on WELSAVO, so it outlasts this writer and lets a reopened writer
                // continue the same file.
                if (!string.IsNullOrEmpty(WELSAVO.CurrentLogFilePath))
                {
                    if (File.Exists(WELSAVO.CurrentLogFilePath)) // 如果原始日志文件存在，那么就获取原始日志的创建时间
                    {
                        // A name that is not a timestamp makes ConvertToDateTime throw. Write logs
                        // the error and returns false, and the writer stays null, so writes keep
                        // failing while that path is recorded.
                        _currentLogFileCreateTime = ConvertToDateTime(WELSAVO.CurrentLogFilePath);
                        var fileStreamInSeek = new FileStream(WELSAVO.CurrentLogFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                        // Seeking to the end makes new lines append. ReadWrite sharing lets other
                        // readers and writers open the file meanwhile.
                        fileStreamInSeek.Position = fileStreamInSeek.Length;
                        _logWriter = new StreamWriter(fileStreamInSeek);
                    }
                    else // 如果不存在，那么就用现在日志的创建时间
                    {
                        _currentLogFileCreateTime = DateTime.Now;
                        // The name format is the one GetCreateTime parses back.
                        WELSAVO.CurrentLogFilePath = Path.Combine(_logCacheFolderPath, _currentLogFileCreateTime.ToString("yyyyMMddHHmmss") + ".log");
                        var fileStreamInWrite = new FileStream(WELSAVO.CurrentLogFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                        _logWriter = new StreamWriter(fileStreamInWrite);
                    }
                }
                else
                {
                    _currentLogFileCreateTime = DateTime.Now;
                    WELSAVO.CurrentLogFilePath = Path.Combine(_logCacheFolderPath, _currentLogFileCreateTime.ToString("yyyyMMddHHmmss") + ".log");
                    var fileStream = new FileStream(WELSAVO.CurrentLogFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                    _logWriter = new StreamWriter(fileStream);
                }
            }
        }

        /// <summary>
        /// Parses the creation time out of the file name. An empty path or a name that is not a
        /// timestamp throws.
        /// </summary>
        private DateTime ConvertToDateTime(string currentLogFilePath)
        {
            if (string.IsNullOrEmpty(currentLogFilePath))
            {
                throw new Exception("The current Log file Path is invalid." + currentLogFilePath);
            }
            string fileName = Path.GetFileNameWithoutExtension(currentLogFilePath);
            string createTime = GetCreateTime(fileName);
            if (DateTime.TryParse(createTime, out DateTime result))
            {
                return result;
            }
            else
            {
                throw new Exception("The current Log file Path is invalid." + currentLogFilePath);
            }
        }

        /// <summary>
        /// Returns true only when the rule is present, uploading is on and the category is listed.
        /// Null arguments, disposal and exceptions all give false.
        /// </summary>
        public bool Write(WELSAVOLogEventArgs logEventArgs)
        {
            try
            {
                if (logEventArgs == null)
                    return false;
                lock (_locker)
                {
                    if (_disposed)
                    {
                        return false;
                    }

                    if (_welsavoUploadLogRule != null && _welsavoUploadLogRule.UploadLogStatus // 需要上传日志
                        && _welsavoUploadLogRule.LogCategories.Contains(logEventArgs.LogType)) // 需要记录的日志分类中
                    {
                        //检查当前使用的日志
                        UpdateCurrentLogFile();

                        string message = FormatMessage(logEventArgs);
                        _logWriter.WriteLine(message);
                        // Flushing each line puts it on disk before the timer may upload or delete
                        // the file.
                        _logWriter.Flush();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch
            (Exception e)
            {
                WELSAVO.WELSAVOLogInfoNotificated?.Invoke(null, new WELSAVOLogEventArgs(WELSAVODeviceLogCategory.Error,
                    $"错误方法名：{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}, 错误信息：{e}"));
                return false;
            }
        }

        /// <summary>
        /// Builds '[date time mmm]-Tag-[Thread:n]message'. Milliseconds are padded to three digits,
        /// so 7 ms prints as 007, and the message follows the bracket with no space.
        /// </summary>
        private string FormatMessage(WELSAVOLogEventArgs logEventArgs)
        {
            if (logEventArgs == null)
            {
                return null;
            }

            DateTime dateTime = DateTime.Now;
            StringBuilder sb = new StringBuilder(); // 拼接字符串
            sb.Append($"[{dateTime:yyyy-MM-dd HH:mm:ss} {dateTime.Millisecond:d3}]-");
            string msg = logEventArgs.Msg;
            switch (logEventArgs.LogType)
            {
                case WELSAVODeviceLogCategory.Info:
                    sb.Append(InfoTag);
                    break;
                case WELSAVODeviceLogCategory.Error:
                    sb.Append(ErrorTag);
                    break;
                case WELSAVODeviceLogCategory.Warn:
                    sb.Append(WarnTag);
                    break;
                case WELSAVODeviceLogCategory.Verb:
                    sb.Append(VerbTag);
                    break;
                // An unlisted category adds no tag, leaving two dashes in a row.
                default:
                    break;
            }

            sb.Append($"-[Thread:{Thread.CurrentThread.ManagedThreadId}]");
            sb.Append(msg);
            return sb.ToString();
        }

        /// <summary>
        /// Taking the lock waits for any running Write or locked cache check, and afterwards Write
        /// returns false. Repeated calls do nothing.
        /// </summary>
        internal void Dispose()
        {
            lock (_locker)  // 指在某个特定的时刻只允许一个线程来访问这个锁定的对象
            {
                if (!_disposed)
                {
                    WELSAVONotificationPool.Instance.NotificationReceived -= OnNotificationReceived;
                    _timer.Elapsed -= OnElapsed;
                    _timer.Enabled = false;
                    _timer.Dispose();
                    _logWriter?.Dispose();

                    _disposed = true;
                }
            }
        }
    }
}

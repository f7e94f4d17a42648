namespace MelmeNix.AfterSales
{
    /// <summary>
    /// Each value is a wire code shared with the server; existing numbers must stay fixed and new
    /// members must take the next free value.
    /// </summary>
    public enum WELSAVODetailType
    {
        // NOTE: 导致的CommandStatus为successed
        Success = 0,

        // NOTE: 正常连接状态码
        Connected = 1,

        // NOTE：错误的链接状态码
        ConnectedDeny = 2,

        // NOTE: 导致finished状态码
        Disconnected = 3,

        // NOTE: 导致finished状态码
        PushPatchDeny = 4,

        // NOTE: Deny/Failed状态码
        PushPatchCancel = 5,

        // NOTE: 导致error状态码
        PushPatchError = 6,

        // NOTE: 导致finished状态码
        GetLogDeny = 7,

        // NOTE: 导致error状态码
        GetLogCancel = 8,

        // NOTE: Deny/Failed
        GetLogError = 9,

        // NOTE: 状态码，不会导致任何状态的转换
        DownloadLog = 10,

        // NOTE: 换状态码
        GetLogSuccess = 11,

        // NOTE: 导致finished状态码
        ExcuteApiDeny = 12,

        /// <summary>
        /// Same transition effect as ExcuteApiDeny is not stated; treat it as a plain error code.
        /// </summary>
        ExcuteApiError = 13,

        //Deny/failed (CommandStatus)
        TimeOut = 14,

        //NOTE: 导致error状态码
        UplaodLog=15,

        //NOTE: 导致error状态码
        PropareLogFile=16,

        //NOTE: 导致error状态码
        DownLoadPacth=17,

        //NOTE: 导致error状态码
        ExtractPatchFile=18,

        //NOTE: 换状态码
        PushPatchSuccess=19,

        //NOTE: 导致finished状态码
        TerminalBusy = 20,        // 忙碌

        //NOTE: 换状态码
        Free = 21,                // 空闲中

        //Deny/failed (CommandStatus)
        ConnectedError = 22,         // 连接错误

        //Deny/failed (CommandStatus)
        VersionError = 23,           // 版本号不匹配

        //Cancelling
        Canceling = 24,              // 正在断开连接中

        //Deny/failed (CommandStatus)
        ForceDisconnect = 25,        // 强制断开链接

        //Deny/failed (CommandStatus)
        AbnormalDisconnect = 26,     // 异常断开连接

        //Deny/failed (CommandStatus)
        AutoDisconnect = 27,         // 长时间未操作，自动断开

        /// <summary>
        /// Codes from here on carry no note about the command status they cause.
        /// </summary>
        DownloadLogError = 28,        // 下载日志失败
        UpdateProbeApplicationError = 29,       // 更新探头应用程序错误

        UpdateProbeApplicationSetting = 30,           // 正在更新探头应用程设置
        UpdateProbeApplicationSettingError = 31,      // 更新探头应用程序设置错误
        UpdateProbeApplicationSettingCancel = 32,     // 更新探头应用程序设置被取消

        GetProbeApplicationSettingSuccess = 33,       // 获取探头应用程序设置成功
        UpdateAndExitProbeApplicationSettingSuccess = 34,     // 更新探头应用程序设置成功并退出应用程序

        GetScreenshotError = 35,      // 获取设备截图错误
        GetScreenshotSuccess = 36,    // 获取设备截图成功

        ExecuteApiCancel = 37,            // 执行Api被取消

        UpdateProbeApplicationCancel = 38,          // 更新探头应用程序被取消

        UpdateSystemSetting = 39,        // 更新系统设置
        UpdateSystemSettingError = 40,       // 更新系统设置错误
        UpdateSystemSettingCancel = 41,      // 更新系统设置被取消
        UpdateAndExitSystemSettingSuccess = 42,      // 更新系统设置成功并退出应用程序
        GetSystemSettingSuccess = 43,        // 获取系统设置成功

        // NOTE: 激活成功
        ApplyLicenseSuccess = 44,            // 激活成功

        // NOTE: 激活码不正确
        InvalidLicense = 45,                 // 激活码不正确

        // NOTE: Dicom 测试失败
        TestDicomServerFailed = 46,          // Dicom服务器测试失败
        TestDicomServerSuccess = 47,         // Dicom服务器测试成功

        /// <summary>
        /// Reported when a lock release is rejected because the password does not match.
        /// </summary>
        ReleaseLockWrongPassword=48,

        StartTrialAllOptionFaild=49,

        /// <summary>
        /// A broader catch-all than PrintTestPage for operations that did not finish.
        /// </summary>
        IncompleteOperation = 50,           // 不完整的操作，比PrintTestPage该枚举类型更广泛
        // NOTE: 终端未启动，未打开飞影
        TerminalNotStarted=51,

        GetPrinters=52,                     // 获取打印机成功
        UpdatePrinterSetting = 53,          // 更新打印机设置成功
        PrintTestPage=54,                   // 打印测试页成功
        UpdatePrinterConfiguration=55,      // 连接打印机成功

        GetUninstalledPrinters=56,          // 获取未安装的打印机成功
        UpdatePrinterSettingCancel=57,      // 更新打印机被取消

        // 安装打印机驱动
        InstallPrinterDrive=58,             // 安装打印机驱动成功
        DownloadPrinterDrive=59,            // 下载打印机驱动成功
        ExtractPrinterDrive = 60,           // 提取打印机驱动成功
        InstallPrinterCancelled = 61,       // 安装打印机被取消

        // 删除打印机
        DeletePrinter = 62,                 // 删除打印机成功
        /// <summary>
        /// Monitor RGB and file transfer codes pair with UpdateMonitorRGB, UploadFile and
        /// DownloadFile requests.
        /// </summary>
        GetMonitorRGB = 63,                 // 获取显示器RGB信息成功了 
        UpdateMonitorRGB = 64,
        UploadFile = 65,
        DownloadFile = 66,
    }
}

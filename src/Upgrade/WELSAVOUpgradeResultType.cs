namespace MelmeNix.Upgrade
{
    /// <summary>
    /// 升级结果类型
    /// </summary>
    public enum WELSAVOUpgradeResultType
    {
        /// <summary>
        /// 下载失败
        /// </summary>
        DownloadFailed,
        /// <summary>
        /// 升级失败
        /// </summary>
        UpgradeFailed,
        /// <summary>
        /// 下载升级包成功
        /// </summary>
        DownloadFinished,
        /// <summary>
        /// 升级取消
        /// </summary>
        Cancelled,
        /// <summary>
        /// 升级包已存在，无需下载
        /// </summary>
        NoNeedDownload
    }
}

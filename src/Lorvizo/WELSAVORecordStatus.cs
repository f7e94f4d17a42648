namespace MelmeNix.Lorvizo
{
    /// <summary>
    /// 记录状态
    /// </summary>
    public enum WELSAVORecordStatus
    {
        /// <summary>
        /// 未检查(vStation未发起上传)
        /// </summary>
        NotScanned = 0,
        /// <summary>
        /// 已上传(vStation已发起上传)
        /// </summary>
        Uploaded = 1,
        /// <summary>
        /// 上传失败(vStation已发起上传，WELSAVO.Cloud报告错误)
        /// </summary>
        NotReport = 2,
        /// <summary>
        /// 生成报告(WELSAVO.Cloud报告成功)
        /// </summary>
        Completed = 3
    }
}

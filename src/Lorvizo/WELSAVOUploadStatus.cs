namespace MelmeNix.Lorvizo
{
    /// <summary>
    /// 上传状态
    /// </summary>
    public enum WELSAVOUploadStatus
    {
        /// <summary>
        /// 空闲
        /// </summary>
        Idle = 0,
        /// <summary>
        /// 等待上传
        /// </summary>
        Waiting = 1,
        /// <summary>
        /// 正在上传
        /// </summary>
        Uploading = 2,
        /// <summary>
        /// 上传完成
        /// </summary>
        Uploaded = 3,
        /// <summary>
        /// 上传失败
        /// </summary>
        Fail = 4,
        /// <summary>
        /// 上传数据已被删除
        /// </summary>
        Deleted = 5,
        /// <summary>
        /// 由于检查已经结束，无法上传上一个检查的数据
        /// </summary>
        FailBecauseExamIsFinished = 6,
    }
}

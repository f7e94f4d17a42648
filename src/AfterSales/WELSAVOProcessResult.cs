namespace MelmeNix.AfterSales
{
    /// <summary>
    /// 进度信息
    /// </summary>
    public class WELSAVOProcessResult
    {
        /// <summary>
        /// 目标Id
        /// </summary>
        public string TargetId { get; }

        /// <summary>
        /// 执行任务类型
        /// </summary>
        public WELSAVOTaskType RunTaskType { get; }

        /// <summary>
        /// 执行任务状态
        /// </summary>
        public WELSAVOTaskStatus RunTaskStatus { get; }

        /// <summary>
        /// 错误描述详细信息
        /// </summary>
        public WELSAVODetailType Detail { get; }

        /// <summary>
        /// 进度
        /// </summary>
        public double Percent { get; }

        /// <summary>
        /// 来源
        /// </summary>
        public WELSAVOProcessSource Source { get; }

        /// <summary>
        /// 文件Token
        /// </summary>
        public string FileToken { get; }

        /// <summary>
        /// 进度信息
        /// </summary>
        public WELSAVOProcessResult(string targetId, WELSAVOTaskType runTaskType, WELSAVOTaskStatus runTaskStatus, WELSAVODetailType detail, double percent, WELSAVOProcessSource source, string fileToken)
        {
            // All values are fixed at construction. FileToken can be null when no file is
            // involved, and Percent follows the same 0-to-1 fraction used by task progress.
            TargetId = targetId;
            RunTaskType = runTaskType;
            RunTaskStatus = runTaskStatus;
            Detail = detail;
            Percent = percent;
            Source = source;
            FileToken = fileToken;
        }
    }
}

namespace MelmeNix.AfterSales
{
    /// <summary>
    /// 进度信息
    /// </summary>
    public class WELSAVOProcessInfo
    {
        /// <summary>
        /// 进度
        /// </summary>
        public double Percent { get; }

        /// <summary>
        /// 进度状态
        /// </summary>
        public WELSAVOProgressStatus Status { get; }

        /// <summary>
        /// 详细类型
        /// </summary>
        public WELSAVODetailType DetailType { get; }

        /// <summary>
        /// 进度信息
        /// </summary>
        public WELSAVOProcessInfo(double percent, WELSAVOProgressStatus status, WELSAVODetailType detailType)
        {
            // Percent is read as a fraction where 1 means complete, because any value of 1 or more
            // marks the task as successful.
            Percent = percent;
            Status = status;
            DetailType = detailType;
        }
    }
}

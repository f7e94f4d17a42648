namespace MelmeNix.Vid.Visuals
{
    /// <summary>
    /// 显示模式
    /// </summary>
    public enum WELSAVOAlsarenDisplayMode
    {
        /// <summary>
        /// 普通显示
        /// </summary>
        Normal,
        /// <summary>
        /// 上下 1/3 2/3
        /// </summary>
        UpDown13B,
        /// <summary>
        /// 上下 1/2 1/2
        /// </summary>
        UpDownHalfHalf,
        /// <summary>
        /// 上下 2/3 1/3
        /// </summary>
        UpDown23B,
        /// <summary>
        /// 左右，二分之一全屏显示大小
        /// </summary>
        SideBySideHalfHalf,
        /// <summary>
        /// 左右，其他,4/5 全屏显示大小
        /// </summary>
        SideBySide14BOther,
        /// <summary>
        /// 全屏
        /// </summary>
        FullOther,
        /// <summary>
        /// 全屏
        /// </summary>
        FullTissue
    }
}

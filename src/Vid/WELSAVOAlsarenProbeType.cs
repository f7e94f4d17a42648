namespace MelmeNix.Vid
{
    /// <summary>
    /// 探头类型
    /// </summary>
    public enum WELSAVOAlsarenProbeType
    {
        /// <summary>
        /// 未定义的探头类型
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// 线阵探头
        /// </summary>
        Linear = 1,

        /// <summary>
        /// 凸阵探头
        /// </summary>
        Convex = 2,

        /// <summary>
        /// 扇形探头
        /// </summary>
        Sector = 3
    }
}

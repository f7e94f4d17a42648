namespace MelmeNix.Vid
{
    /// <summary>
    /// 单帧图像文件的格式
    /// </summary>
    public enum WELSAVOVidImageFormat
    {
        /// <summary>
        /// jpeg图像格式
        /// </summary>
        Jpeg=0,
        /// <summary>
        /// png图像格式
        /// </summary>
        Png=1,
        /// <summary>
        /// Vinno图像压缩格式（视音频文件）
        /// </summary>
        H264=2,
        /// <summary>
        /// Vinno图像压缩格式（视频文件）
        /// </summary>
        Zip=3,
        /// <summary>
        /// 未知格式（一般正常不会使用）
        /// </summary>
        Diff=4
    }
}

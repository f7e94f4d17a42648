namespace MelmeNix.Vid
{
    /// <summary>
    /// 文件的本质类型
    /// </summary>
    public enum WELSAVOVidType
    {
        /// <summary>
        /// 静态本质文件 KM5 KL8
        /// </summary>
        AlsarenVidSingle = 0,
        /// <summary>
        /// 静态本质文件 ThirdParty
        /// </summary>
        ThirdVidSingle = 1,
        /// <summary>
        /// 动态本质文件 KM5 KL8
        /// </summary>
        AlsarenVidMovie = 2,
        /// <summary>
        /// 动态本质文件 ThirdParty
        /// </summary>
        ThirdVidMovie = 3,
        /// <summary>
        /// 单帧图像文件
        /// </summary>
        Image = 4
    }
}

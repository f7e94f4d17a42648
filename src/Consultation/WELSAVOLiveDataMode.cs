namespace MelmeNix.Consultation
{
    /// <summary>
    /// Chooses whether the stream mixes the camera with the ultrasound image.
    /// </summary>
    public enum WELSAVOLiveDataMode
    {
        /// <summary>
        /// 视频直流和B超画面混合
        /// </summary>
        MergeLive,

        /// <summary>
        /// 只有视频直播
        /// </summary>
        OnlyLive
    }
}

namespace MelmeNix.Upgrade
{
    /// <summary>
    /// DevicePatch类型
    /// </summary>
    public enum WELSAVODevicePatchType
    {
        /// <summary>
        /// 未知
        /// </summary>
        Unkown = -1,
        /// <summary>
        /// 默认补丁
        /// </summary>
        DefaultPatch = 0,
        /// <summary>
        /// FIS补丁
        /// </summary>
        WELSAVOPatch = 1,
    }
}

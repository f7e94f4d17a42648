namespace MelmeNix.Vid.Visuals
{
    /// <summary>
    /// 视图项指示器
    /// </summary>
    public enum WELSAVOAlsarenVisualIndicator
    {
        /// <summary>
        /// A 档界面
        /// </summary>
        A = 0,

        /// <summary>
        /// B 档界面
        /// </summary>
        B = 1,

        /// <summary>
        /// C 档界面
        /// </summary>
        C = 2,

        /// <summary>
        /// D 档界面，Trace 界面
        /// </summary>
        D = 3
    }
}

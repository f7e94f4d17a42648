namespace MelmeNix.Vid.Visuals
{
    /// <summary>
    /// 双超的指示器
    /// </summary>
    public enum WELSAVOAlsarenAreaIndicator
    {
        /// <summary>
        /// 全局
        /// </summary>
        Global = 0,

        /// <summary>
        /// A 档
        /// </summary>
        A = 1,

        /// <summary>
        /// B 档
        /// </summary>
        B = 2,

        /// <summary>
        /// C 档
        /// </summary>
        C = 3,

        /// <summary>
        /// 3D带码（远程手术中的双路显示指示器为3D）
        /// </summary>
        ThreeD = 4
    }
}

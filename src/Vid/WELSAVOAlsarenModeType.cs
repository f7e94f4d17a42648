namespace MelmeNix.Vid
{
    /// <summary>
    /// 模式类型(即超声扫查模式)
    /// </summary>
    public enum WELSAVOAlsarenModeType
    {
        /// <summary>
        /// 未定义的超声模式
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// 二维（软组织）模式
        /// </summary>
        Tissue = 1,

        /// <summary>
        /// 彩色多普勒（彩流）模式（CFM）
        /// </summary>
        Flow = 2,

        /// <summary>
        /// 频谱多普勒模式（PW/CW）
        /// </summary>
        Doppler = 3,

        /// <summary>
        /// M 组织模式（运动模式）
        /// </summary>
        TissueTM = 4,

        /// <summary>
        /// 3D/4D模式
        /// </summary>
        Tissue3D = 5,

        /// <summary>
        /// 彩色M模式
        /// </summary>
        FlowM = 6
    }
}

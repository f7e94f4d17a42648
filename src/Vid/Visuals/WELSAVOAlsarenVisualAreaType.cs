namespace MelmeNix.Vid.Visuals
{
    /// <summary>
    /// 视图类型
    /// </summary>
    public enum WELSAVOAlsarenVisualAreaType
    {
        /// <summary>
        /// 二维模式下的感兴趣区域
        /// </summary>
        Tissue = 0,

        /// <summary>
        /// 彩色模式下的感兴趣区域
        /// </summary>
        Flow = 1,

        /// <summary>
        /// M 模式下的观察窗口显示区
        /// </summary>
        TimeMotion = 2,

        /// <summary>
        /// 频谱模式的显示区域
        /// </summary>
        Doppler = 3,

        /// <summary>
        /// 频谱显示模式下，仅有单门模式的 tissue 显示区
        /// </summary>
        TissueTimeMotion = 4,

        /// <summary>
        /// 频谱模式下结果测量波形的显示区
        /// </summary>
        Trace = 5,

        /// <summary>
        /// 频谱模式的结果带码
        /// </summary>
        Colorbar = 6,

        /// <summary>
        /// 3D/4D模式下的图像区
        /// </summary>
        Tissue3D = 7,

        /// <summary>
        /// 二维放大模式下的图像区
        /// </summary>
        ZoomTissue = 8,

        /// <summary>
        /// 彩色放大模式下的图像区
        /// </summary>
        ZoomFlow = 9,

        /// <summary>
        /// 伴随二维模式下的图像区
        /// </summary>
        AssociateTissue = 10,

        /// <summary>
        /// 伴随彩色模式下的图像区
        /// </summary>
        AssociateFlow = 11
    }
}

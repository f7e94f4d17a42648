namespace MelmeNix.Vid.Visuals
{
    /// <summary>
    /// 坐标类型
    /// </summary>
    public enum WELSAVOPhysicalCoordinateType
    {
        /// <summary>
        /// Tissue 模式坐标类型
        /// </summary>
        Tissue,
        /// <summary>
        /// TM 模式坐标类型
        /// </summary>
        TimeMotion,
        /// <summary>
        /// 凸阵探头下的 Tissue 模式坐标类型
        /// </summary>
        ConvexTissue,
        /// <summary>
        /// 线阵探头下的 Tissue 模式坐标类型
        /// </summary>
        LinearTissue,
        /// <summary>
        /// 凸阵探头下的 Tissue 模式坐标类型的TV显示
        /// </summary>
        ConvexTVTissue,
        /// <summary>
        /// 线阵探头下的 Tissue 模式坐标类型的TV显示
        /// </summary>
        LinearTVTissue,
        /// <summary>
        /// 频谱多普勒模式下的坐标类型
        /// </summary>
        Doppler,
        /// <summary>
        /// 频谱多普勒下，仅有单门模式的tissue显示
        /// </summary>
        TissueTimeMotion,
        /// <summary>
        /// MAM 模式坐标类型
        /// </summary>
        MAM,
        /// <summary>
        /// PWV 模式坐标类型
        /// </summary>
        PWV
    }
}

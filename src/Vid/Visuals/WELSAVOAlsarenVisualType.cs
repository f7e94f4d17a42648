namespace MelmeNix.Vid.Visuals
{
    /// <summary>
    /// 视图类型
    /// </summary>
    public enum WELSAVOAlsarenVisualType
    {
        /// <summary>
        /// 2-Dimensional 2D 模式
        /// </summary>
        V2D = 0,

        /// <summary>
        /// 3D、4D 模式
        /// </summary>
        V3D = 1
    }
}

namespace MelmeNix.Lorvizo
{
    /// <summary>
    /// 本质数据改变状态
    /// </summary>
    public enum WELSAVOVidDataChangeType
    {
        /// <summary>
        /// 添加相关
        /// </summary>
        Added = 0,
        /// <summary>
        /// 移除相关
        /// </summary>
        Removed = 1,
        /// <summary>
        /// 更新
        /// </summary>
        Update = 2
    }
}

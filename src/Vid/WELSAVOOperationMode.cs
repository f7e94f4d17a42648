namespace MelmeNix.Vid
{
    /// <summary>
    /// 操作模式
    /// </summary>
    public enum WELSAVOOperationMode
    {
        /// <summary>
        /// Matches IFISVid, which can either open existing image data or create new image data.
        /// </summary>
        Open,
        Create
    }
}

namespace MelmeNix.Vid
{
    /// <summary>
    /// 颈动脉方向
    /// top：上方；bottom：下方
    /// left：左侧；right：右侧
    /// </summary>
    public enum WELSAVOCarotidDirection
    {
        /// <summary>
        /// Values match WELSAVOTissueCategory.TopToBottomCarotidName and BottomToTopCarotidName.
        /// </summary>
        TopToBottom = 0,

        BottomToTop = 1
    }
}

namespace MelmeNix.Vid
{
    /// <summary>
    /// 颈动脉类型
    /// </summary>
    public enum WELSAVOCarotidType
    {
        /// <summary>
        /// Member names match WELSAVOTissueCategory.LeftCarotidName and RightCarotidName.
        /// </summary>
        Left = 0,

        Right = 1
    }
}

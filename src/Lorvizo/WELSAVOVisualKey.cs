namespace MelmeNix.Lorvizo
{
    /// <summary>
    /// Pairs a type name with the area holding its child controls.
    /// </summary>
    public class WELSAVOVisualKey
    {
        /// <summary>
        /// 子控件类型名
        /// </summary>
        public string? VisualKeyTypeName { get; set; }

        /// <summary>
        /// 子控件
        /// </summary>
        public WELSAVOVisualArea? VisualArea { get; set; }
    }
}

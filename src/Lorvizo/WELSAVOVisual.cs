namespace MelmeNix.Lorvizo
{
    /// <summary>
    /// 设备UI的显示和输入控件树
    /// </summary>
    public class WELSAVOVisual
    {
        /// <summary>
        /// 子控件
        /// </summary>
        public List<WELSAVOVisualKey>? Children { get; set; }
    }
}

/*
 * A node of the control tree holding an optional list of child areas.
 */
namespace MelmeNix.Lorvizo
{
    public class WELSAVOVisualArea
    {
        /// <summary>
        /// 子控件
        /// </summary>
        public List<WELSAVOBaseArea>? Children { get; set; }
    }
}

namespace MelmeNix.Lorvizo
{
    /// <summary>
    /// 点数据
    /// </summary>
    public class WELSAVOPoint
    {
        /// <summary>
        /// X坐标
        /// </summary>
        public double x { get; set; }
        /// <summary>
        /// Y坐标
        /// </summary>
        public double y { get; set; }
    }
}

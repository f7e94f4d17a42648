namespace MelmeNix.Lorvizo
{
    /// <summary>
    /// 兽用
    /// </summary>
    public class WELSAVOAnimalDetail
    {
        /// <summary>
        /// 物种
        /// </summary>
        public WELSAVOAnimalSpecies? Species { get; set; }

        /// <summary>
        /// 饲养员
        /// </summary>
        public string Owner { get; set; }

        /// <summary>
        /// 品种
        /// </summary>
        public string Breed { get; set; }
    }
}

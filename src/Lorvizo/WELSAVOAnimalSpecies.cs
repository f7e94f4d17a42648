namespace MelmeNix.Lorvizo
{
    /// <summary>
    /// 动物种类
    /// </summary>
    public enum WELSAVOAnimalSpecies
    {
        /// <summary>
        /// 牛
        /// </summary>
        Bovine = 0,
        /// <summary>
        /// 犬
        /// </summary>
        Canidae = 1,
        /// <summary>
        /// 马
        /// </summary>
        Equidae = 2,
        /// <summary>
        /// 猫
        /// </summary>
        Felidae = 3,
        /// <summary>
        /// 羊
        /// </summary>
        Caprinae = 4,
        /// <summary>
        /// 猪
        /// </summary>
        Suidae = 5,
    }
}

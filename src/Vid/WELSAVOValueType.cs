namespace MelmeNix.Vid
{
    /// <summary>
    /// Tells how the object from IFISVidValue.GetValue should be cast; the order of the members
    /// fixes their numbers, String being 0.
    /// </summary>
    public enum WELSAVOValueType
    {
        /// <summary>
        /// 字符串
        /// </summary>
        String,
        /// <summary>
        /// 整型
        /// </summary>
        Integer,
        /// <summary>
        /// 双精度
        /// </summary>
        Double,
        /// <summary>
        /// 单精度
        /// </summary>
        Float,
        /// <summary>
        /// 无符号整型
        /// </summary>
        Uint,
        /// <summary>
        /// 短整型
        /// </summary>
        Short,
        /// <summary>
        /// 无符号短整型
        /// </summary>
        Ushort,
        /// <summary>
        /// 长整型
        /// </summary>
        Long,
        /// <summary>
        /// 无符号长整型
        /// </summary>
        Ulong,
        /// <summary>
        /// 字节
        /// </summary>
        Byte
    }
}

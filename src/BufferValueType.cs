/*
 * Internal enum of value kinds, implicitly numbered from zero with String first.
 */
namespace MelmeNix
{
    /// <summary>
    /// 以json为格式，发送数据时实际能发送的数据格式
    /// </summary>
    internal enum BufferValueType
    {
        String,
        Int,
        Short,
        Long,
        Float,
        Double,
        Bool,
        Bytes,
        Image,
    }
}

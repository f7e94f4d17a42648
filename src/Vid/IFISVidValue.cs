using System;

namespace MelmeNix.Vid
{
    /// <summary>
    /// Type says what the object returned by GetValue holds, so callers can cast it.
    /// </summary>
    public interface IFISVidValue
    {
        /// <summary>
        /// 模式对应的参数的数据类型
        /// </summary>
        WELSAVOValueType Type { get; }

        /// <summary>
        /// 返回参数数据，可按照实际情况进行类型转换
        /// </summary>
        object GetValue();
    }
}

namespace MelmeNix.Test
{
    /// <summary>
    /// 测试结果
    /// </summary>
    public enum WELSAVODeviceTestResult
    {
        /// <summary>
        /// 连接成功
        /// </summary>
        Success = 0,
        /// <summary>
        /// 无法链接
        /// </summary>
        CanNotConnect = 1,
        /// <summary>
        /// 账号或密码错误
        /// </summary>
        ErrorAccountOrPassword = 2,
    }
}

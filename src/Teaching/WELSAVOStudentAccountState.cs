namespace MelmeNix.Teaching
{
    /// <summary>
    /// 学生账户状态
    /// </summary>
    public enum WELSAVOStudentAccountState
    {
        /// <summary>
        /// 连接成功
        /// </summary>
        Connected = 0,
        /// <summary>
        /// 用户名错误和账户被禁用/删除
        /// </summary>
        WrongAccount = 1,
        /// <summary>
        /// 错误密码
        /// </summary>
        WrongPassword = 2,
        /// <summary>
        /// 权限类型错误
        /// </summary>
        WrongRoleType = 3,
        /// <summary>
        /// 账户被顶替
        /// </summary>
        Replaced = 4,
        /// <summary>
        /// 账户断开(和服务器断开,一般是切换平板端)
        /// </summary>
        DisConnected = 5,
        /// <summary>
        /// 未知
        /// </summary>
        Unknown = 6,
        ForceLogout = 7
    }
}

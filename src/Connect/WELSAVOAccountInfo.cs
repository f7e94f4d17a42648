namespace MelmeNix.Connect
{
    /// <summary>
    /// 账户信息
    /// </summary>
    public class WELSAVOAccountInfo
    {
        /// <summary>
        /// 账户
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 是否由客户自行设置账户密码
        /// </summary>
        public bool IsUserDefined { get; set; }

        /// <summary>
        /// Stores the values as given with no checks, so a null or empty name or password passes
        /// through unchanged.
        /// </summary>
        public WELSAVOAccountInfo(string name, string password, bool isUserDefined)
        {
            Name = name;
            Password = password;
            IsUserDefined = isUserDefined;
        }
    }
}

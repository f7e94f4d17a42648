namespace MelmeNix.AfterSales
{
    /// <summary>
    /// 客户信息
    /// </summary>
    public class WELSAVOMasterInfo
    {
        /// <summary>
        /// 客户Id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Its UserId becomes the after-sales ClientId when the master changes.
        /// </summary>
        public WELSAVOMasterInfo(string userId, string userName)
        {
            UserId = userId;
            UserName = userName;
        }
    }
}

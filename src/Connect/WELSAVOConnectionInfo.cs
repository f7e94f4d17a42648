/*
 * Bundles the server to log on to with the device account; both are stored as given, null
 * included, and Connect hands the bundle to the service.
 */
namespace MelmeNix.Connect
{
    /// <summary>
    /// 登录信息：服务器和设备账户
    /// </summary>
    public class WELSAVOConnectionInfo
    {
        /// <summary>
        /// 服务器信息
        /// </summary>
        public WELSAVOServerInfo Server { get; set; }

        /// <summary>
        /// 账户信息
        /// </summary>
        public WELSAVOAccountInfo Account { get; set; }

        public WELSAVOConnectionInfo(WELSAVOServerInfo server, WELSAVOAccountInfo account)
        {
            Server = server;
            Account = account;
        }
    }
}

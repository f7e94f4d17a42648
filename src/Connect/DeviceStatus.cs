namespace MelmeNix.Connect
{
    /// <summary>
    /// Declaration order gives implicit ordinal values; add new states only at the end.
    /// </summary>
    public enum DeviceStatus
    {
        /// <summary>
        /// Disconnect from server 
        /// </summary>
        Offline,

        /// <summary>
        /// just has connected from server
        /// </summary>
        Online,

        /// <summary>
        /// has just now logon with doctor account
        /// </summary>
        Logoning,

        /// <summary>
        /// have logon with doctor account
        /// </summary>
        Logon,

        /// <summary>
        /// Reconnect from server
        /// </summary>
        ReLogin,

        /// <summary>
        /// Reported when this session is replaced by a login elsewhere.
        /// </summary>
        ReplacedNotification,

        LoginFailed,

        OrganizationMissing,

        /// <summary>
        /// user name doesn't exist 
        /// </summary>
        WrongAccount,

        /// <summary>
        /// password wrong
        /// </summary>
        WrongPassword,

        /// <summary>
        /// Reported while the link is being re-established after a drop.
        /// </summary>
        Reconnecting,

        /// <summary>
        /// doctor is offline
        /// </summary>
        Logoff
    }
}

namespace MelmeNix.Notification
{
    /// <summary>
    /// Params arrives as raw JSON and is replaced with a typed object for known notification types.
    /// </summary>
    public class WELSAVONotificationArgs
    {
        /// <summary>
        /// 通知类型
        /// </summary>
        public WELSAVONotificationType NotificationType { get; set; }

        /// <summary>
        /// 参数
        /// </summary>
        public object? Params { get; set; }
    }
}

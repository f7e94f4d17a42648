using System;

namespace MelmeNix.Notification
{
    /// <summary>
    /// 通知服务接口
    /// </summary>
    public interface IFISNotificationService
    {
        /// <summary>
        /// 当接收到通知时触发该事件。
        /// </summary>
        event EventHandler<WELSAVONotificationArgs> NotificationReceived;
        /// <summary>
        /// 发送通知
        /// </summary>
        void SendNotification(WELSAVONotificationArgs notificationReceivedArgs);
    }
}

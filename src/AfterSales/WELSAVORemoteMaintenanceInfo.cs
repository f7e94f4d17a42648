using System.Collections.Generic;

namespace MelmeNix.AfterSales
{
    /// <summary>
    /// 远程维护信息
    /// </summary>
    public class WELSAVORemoteMaintenanceInfo
    {
        /// <summary>
        /// 售后任务类型
        /// </summary>
        public WELSAVORemoteMaintenanceType RemoteMaintenanceType { get; }

        /// <summary>
        /// 来源Id
        /// </summary>
        public string SenderId { get; }

        /// <summary>
        /// 参数
        /// </summary>
        public IEnumerable<WELSAVOAdditionParameter> Parameters { get; }

        /// <summary>
        /// 远程维护信息
        /// </summary>
        /// <param name="remoteMaintenanceType">售后任务类型</param>
        /// <param name="senderId">来源Id</param>
        /// <param name="parameters">参数</param>
        public WELSAVORemoteMaintenanceInfo(WELSAVORemoteMaintenanceType remoteMaintenanceType, string senderId, IEnumerable<WELSAVOAdditionParameter> parameters)
        {
            // Parameters is handed to the selected task unchanged and may be null. Nothing here
            // checks that the type has a registered task.
            RemoteMaintenanceType = remoteMaintenanceType;
            SenderId = senderId;
            Parameters = parameters;
        }
    }
}

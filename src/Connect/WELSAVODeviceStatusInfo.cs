namespace MelmeNix.Connect
{
    /// <summary>
    /// 设备状态信息
    /// </summary>
    public class WELSAVODeviceStatusInfo
    {
        /// <summary>
        /// 设备状态
        /// </summary>
        public DeviceStatus Status { get; set; }

        /// <summary>
        /// 设备唯一码
        /// </summary>
        public string UniqueId { get; set; }
    }
}

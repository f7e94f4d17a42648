namespace MelmeNix.AfterSales
{
    /// <summary>
    /// Marks the host's task that serves WELSAVORemoteMaintenanceType.GetDeviceScreenShot requests.
    /// </summary>
    public interface IGetDeviceScreenShotTask : IFISAfterSalesTask
    {
    }
}

namespace MelmeNix.AfterSales
{
    /// <summary>
    /// Marks the host's task that serves WELSAVORemoteMaintenanceType.UpdateMonitorRGB requests.
    /// </summary>
    public interface IUpdateMonitorRGBTask : IFISAfterSalesTask
    {
    }
}

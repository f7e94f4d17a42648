namespace MelmeNix.AfterSales
{
    /// <summary>
    /// Marks the host's task that serves WELSAVORemoteMaintenanceType.GetLog requests.
    /// </summary>
    public interface IGetLogTask : IFISAfterSalesTask
    {
    }
}

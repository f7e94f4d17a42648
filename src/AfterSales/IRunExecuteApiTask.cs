namespace MelmeNix.AfterSales
{
    /// <summary>
    /// Marks the host's task that serves WELSAVORemoteMaintenanceType.RunExecuteApi requests.
    /// </summary>
    public interface IRunExecuteApiTask : IFISAfterSalesTask
    {
    }
}

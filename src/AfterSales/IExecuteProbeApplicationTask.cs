namespace MelmeNix.AfterSales
{
    /// <summary>
    /// Marks the host's task that serves WELSAVORemoteMaintenanceType.ExecuteProbeApplication requests.
    /// </summary>
    public interface IExecuteProbeApplicationTask : IFISAfterSalesTask
    {
    }
}

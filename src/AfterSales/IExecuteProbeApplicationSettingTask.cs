namespace MelmeNix.AfterSales
{
    /// <summary>
    /// Marks the host's task that serves WELSAVORemoteMaintenanceType.ExecuteProbeApplicationSetting requests.
    /// </summary>
    public interface IExecuteProbeApplicationSettingTask : IFISAfterSalesTask
    {
    }
}

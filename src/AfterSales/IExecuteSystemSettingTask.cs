namespace MelmeNix.AfterSales
{
    /// <summary>
    /// Marks the host's task that serves WELSAVORemoteMaintenanceType.ExecuteSystemSetting requests.
    /// </summary>
    public interface IExecuteSystemSettingTask : IFISAfterSalesTask
    {
    }
}

namespace MelmeNix.AfterSales
{
    /// <summary>
    /// Marks the host's task that serves WELSAVORemoteMaintenanceType.ExecutePrinterSetting requests.
    /// </summary>
    public interface IExecutePrinterSettingTask : IFISAfterSalesTask
    {
    }
}

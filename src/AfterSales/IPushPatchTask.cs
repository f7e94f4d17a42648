namespace MelmeNix.AfterSales
{
    /// <summary>
    /// Marks the host's task that serves WELSAVORemoteMaintenanceType.PushPatch requests.
    /// </summary>
    public interface IPushPatchTask : IFISAfterSalesTask
    {
    }
}

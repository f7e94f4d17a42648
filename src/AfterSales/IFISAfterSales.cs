/*
 * Exposes a client's after-sales id and current task, raises events when the master info or the
 * task changes, and is disposable.
 */
using System;
namespace MelmeNix.AfterSales
{
    public interface IFISAfterSales : IDisposable
    {
        string ClientId { get; }
        WELSAVOAfterSalesTask CurrentTask { get; }

        event EventHandler<WELSAVOMasterInfo> MasterChanged;
        event EventHandler<WELSAVOAfterSalesTask> CurrentTaskChanged;

        void ForceDisconnect();
    }
}

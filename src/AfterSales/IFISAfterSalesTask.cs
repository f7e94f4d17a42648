/*
 * Describes one after-sales task that is run with Execute and stopped with Cancel. Status and
 * ProgressPercent are settable. CommandStatusChanged and ProgressChanged carry plain EventArgs, so
 * handlers must read the new values from the task itself.
 */
using System;
using System.Collections.Generic;
using System.Threading;
namespace MelmeNix.AfterSales
{
    public interface IFISAfterSalesTask : IDisposable
    {
        void Execute();
        event EventHandler CommandStatusChanged;
        event EventHandler ProgressChanged;
        /// <summary>
        /// Because the CancellationTokenSource is exposed, any holder of the task can trigger
        /// cancellation, not only Cancel.
        /// </summary>
        CancellationTokenSource CancellationTokenSource { get; }
        WELSAVORemoteMaintenanceType Type { get; }
        AfterSalesCommandStatus Status { get; set; }
        double ProgressPercent { get; set; }
        WELSAVODetailType DetailType { get; }
        WELSAVOProgressStatus ProgressStatus { get; }

        IEnumerable<WELSAVOAdditionParameter> WELSAVOAdditionParameters { get; }
        void Cancel(bool fromRemoteService);


        string RequestMessage { get; set; }
        string ResultMessage { get; set; }
        bool NeedRestart { get; set; }
        string RestartInfo { get; set; }

        void SendProcessResultToServer(WELSAVOProcessResult welsavoProcessResult);
        void SendRemoteMaintenanceResultToServer(WELSAVORemoteMaintenanceResult welsavoRemoteMaintenanceResult);
    }
}

/*
 * Declares the after-sales service contract. Events report master, remote-maintenance and process
 * changes, along with file transfer progress and results. Methods start and stop downloads and
 * uploads, send results to the server and force a disconnect. It extends IService like the other
 * feature services.
 */
using System;
using System.Collections.Generic;
namespace MelmeNix.AfterSales
{
    /// <summary>
    /// 终端售后服务
    /// </summary>
    public interface IAfterSalesService : IService
    {
        /// <summary>
        /// 依据RemoteMaintenanceType判断是不是售后需要的退出指令
        /// </summary>
        event EventHandler RestartEventForSonopost;
        event EventHandler<WELSAVOMasterInfo> MasterChanged;
        event EventHandler<WELSAVORemoteMaintenanceInfo> RemoteMaintenanceEvent;
        event EventHandler<WELSAVOProcessInfo> ProcessChanged;
        /// <summary>
        /// Download results carry an int and upload results carry a string, so handlers for the two
        /// result events take different argument types.
        /// </summary>
        event EventHandler<int> DownloadResultRaised;
        event EventHandler<string> UploadResultRaised;
        event EventHandler<double> DownloadProgressChanged;
        event EventHandler<double> UploadProgressChanged;
        void ForceDisconnect();

        void DownloadFile(string fileToken, string filePath);
        void DownloadLargeFile(List<string> fileTokenList, string filePath);
        void UploadFile(string filePath);

        void SendProcessResultToServer(WELSAVOProcessResult welsavoProcessResult);
        void SendRemoteMaintenanceResultToServer(WELSAVORemoteMaintenanceResult welsavoRemoteMaintenanceResult);

        void StopUpload();
        void StopDownload();
    }
}

// Stand-in for the helper process WELSAVO.exe, written for this project: its AfterSalesService.
using System.Collections.Concurrent;
using MelmeNix.AfterSales;
using MelmeNix.Notification;

namespace WELSAVOStandIn
{
    public partial class StandInData
    {
        /// <summary>Bytes moved between two progress notifications of an after-sales transfer.</summary>
        public int AfterSalesChunkSize { get; set; } = 65536;
    }
}

namespace WELSAVOStandIn.Services
{
    /// <summary>
    /// Keeps uploaded files under a token and writes them back on download, reporting progress in
    /// chunks; keeps the results sent to the server; holds the master the server gave.
    /// </summary>
    public class AfterSalesService : IAfterSalesService
    {
        private static readonly object _locker = new object();
        private static WELSAVOMasterInfo _master;
        private readonly ConcurrentDictionary<string, byte[]> _files = new();
        private CancellationTokenSource _upload = new();
        private CancellationTokenSource _download = new();

        public event EventHandler RestartEventForSonopost { add { } remove { } }

        public event EventHandler<WELSAVOMasterInfo> MasterChanged { add { } remove { } }

        public event EventHandler<WELSAVORemoteMaintenanceInfo> RemoteMaintenanceEvent { add { } remove { } }

        public event EventHandler<WELSAVOProcessInfo> ProcessChanged { add { } remove { } }

        public event EventHandler<int> DownloadResultRaised { add { } remove { } }

        public event EventHandler<string> UploadResultRaised { add { } remove { } }

        public event EventHandler<double> DownloadProgressChanged { add { } remove { } }

        public event EventHandler<double> UploadProgressChanged { add { } remove { } }

        public static void SetMaster(WELSAVOMasterInfo master)
        {
            lock (_locker)
            {
                _master = master;
                Host.Log($"After-sales master {master?.UserId ?? "none"}");
                Host.Notify(WELSAVONotificationType.WELSAVOAfterSalesMasterChanged, master);
            }
        }

        public void ForceDisconnect()
        {
            lock (_locker)
            {
                if (_master != null)
                {
                    Host.Record("AfterSalesForceDisconnect", _master.UserId);
                    SetMaster(null);
                }
            }
        }

        public void UploadFile(string filePath)
        {
            var stop = (_upload = new CancellationTokenSource()).Token;
            Task.Run(() =>
            {
                try
                {
                    using var kept = new MemoryStream();
                    if (Transfer(File.ReadAllBytes(filePath), kept, WELSAVONotificationType.WELSAVOAfterSalesUploadProgressChanged, stop))
                    {
                        var token = Guid.NewGuid().ToString("N");
                        _files[token] = kept.ToArray();
                        Host.Log($"Uploaded {filePath} as {token}");
                        Host.Notify(WELSAVONotificationType.WELSAVOAfterSalesUploadResultRaised, token);
                    }
                }
                catch (Exception e)
                {
                    Host.Log($"Upload {filePath} failed: {e.Message}");
                    Host.Notify(WELSAVONotificationType.WELSAVOAfterSalesUploadResultRaised, 0);
                }
            });
        }

        public void DownloadFile(string fileToken, string filePath)
        {
            DownloadLargeFile(new List<string> { fileToken }, filePath);
        }

        public void DownloadLargeFile(List<string> fileTokenList, string filePath)
        {
            var stop = (_download = new CancellationTokenSource()).Token;
            Task.Run(() =>
            {
                try
                {
                    var bytes = fileTokenList.SelectMany(t => _files.TryGetValue(t ?? "", out var b) ? b : throw new KeyNotFoundException(t)).ToArray();
                    bool done;
                    using (var file = File.Create(filePath))
                    {
                        done = Transfer(bytes, file, WELSAVONotificationType.WELSAVOAfterSalesDownloadProgressChanged, stop);
                    }
                    if (!done)
                    {
                        File.Delete(filePath);
                        return;
                    }
                    Host.Notify(WELSAVONotificationType.WELSAVOAfterSalesDownloadResultRaised, 1);
                }
                catch (Exception e)
                {
                    Host.Log($"Download to {filePath} failed: {e.Message}");
                    Host.Notify(WELSAVONotificationType.WELSAVOAfterSalesDownloadResultRaised, 0);
                }
            });
        }

        public void SendProcessResultToServer(WELSAVOProcessResult welsavoProcessResult)
        {
            Host.Record("AfterSalesProcessResult", welsavoProcessResult);
        }

        public void SendRemoteMaintenanceResultToServer(WELSAVORemoteMaintenanceResult welsavoRemoteMaintenanceResult)
        {
            Host.Record("AfterSalesRemoteMaintenanceResult", welsavoRemoteMaintenanceResult);
        }

        public void StopUpload() => _upload.Cancel();

        public void StopDownload() => _download.Cancel();

        /// <summary>Copies the bytes chunk by chunk with a progress fraction after each; false when stopped.</summary>
        private static bool Transfer(byte[] bytes, Stream target, WELSAVONotificationType progress, CancellationToken stop)
        {
            var chunk = Math.Max(1, Host.Data.AfterSalesChunkSize);
            var done = 0;
            do
            {
                if (stop.IsCancellationRequested)
                {
                    return false;
                }
                var count = Math.Min(chunk, bytes.Length - done);
                target.Write(bytes, done, count);
                done += count;
                Host.Notify(progress, bytes.Length == 0 ? 1.0 : (double)done / bytes.Length);
            } while (done < bytes.Length);
            return true;
        }
    }
}

using MelmeNix;
using MelmeNix.AfterSales;
using MelmeNix.Connect;
using MelmeNix.Consultation;
using MelmeNix.Hardware;
using MelmeNix.LiveVideo;
using MelmeNix.Log;
using MelmeNix.Lorvizo;
using MelmeNix.Teaching;
using MelmeNix.Test;
using MelmeNix.Translator;
using MelmeNix.Upgrade;
using MelmeNix.Vid;
using MelmeNix.Vid.TransVid;
using MelmeNix.vStation;

namespace WELSAVOStandIn.Services
{
    /// <summary>The helper's AfterSalesService (not yet served: every call fails).</summary>
    public class AfterSalesService : IAfterSalesService
    {
        public event EventHandler RestartEventForSonopost { add { } remove { } }

        public event EventHandler<WELSAVOMasterInfo> MasterChanged { add { } remove { } }

        public event EventHandler<WELSAVORemoteMaintenanceInfo> RemoteMaintenanceEvent { add { } remove { } }

        public event EventHandler<WELSAVOProcessInfo> ProcessChanged { add { } remove { } }

        public event EventHandler<int> DownloadResultRaised { add { } remove { } }

        public event EventHandler<string> UploadResultRaised { add { } remove { } }

        public event EventHandler<double> DownloadProgressChanged { add { } remove { } }

        public event EventHandler<double> UploadProgressChanged { add { } remove { } }

        public void ForceDisconnect() => throw new NotSupportedException();

        public void DownloadFile(string fileToken, string filePath) => throw new NotSupportedException();

        public void DownloadLargeFile(List<string> fileTokenList, string filePath) => throw new NotSupportedException();

        public void UploadFile(string filePath) => throw new NotSupportedException();

        public void SendProcessResultToServer(WELSAVOProcessResult welsavoProcessResult) => throw new NotSupportedException();

        public void SendRemoteMaintenanceResultToServer(WELSAVORemoteMaintenanceResult welsavoRemoteMaintenanceResult) => throw new NotSupportedException();

        public void StopUpload() => throw new NotSupportedException();

        public void StopDownload() => throw new NotSupportedException();
    }
}

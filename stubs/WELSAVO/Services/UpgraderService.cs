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
    /// <summary>The helper's UpgraderService (not yet served: every call fails).</summary>
    public class UpgraderService : IUpgraderService
    {
        public event EventHandler<double> DownloadProgressChanged { add { } remove { } }

        public void DownloadPackage(string fileToken, string packagePath) => throw new NotSupportedException();

        public WELSAVOUpgradePatchInfo GetLatestPackageInfo(WELSAVODevicePatchType patchType, WELSAVOPlatform welsavoPlatform) => throw new NotSupportedException();

        public void StopDownload() => throw new NotSupportedException();

        public void DownloadPackageForSonopost(string packagePath, WELSAVOPlatform platform, string version) => throw new NotSupportedException();
    }
}

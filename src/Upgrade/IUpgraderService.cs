/*
 * Service-side upgrade contract. It looks up the latest package for a patch type and platform,
 * downloads by file token with progress events, stops downloads, and has a separate Sonopost
 * download keyed by platform and version.
 */
using MelmeNix;
using System;

namespace MelmeNix.Upgrade
{
    public interface IUpgraderService : IService
    {
        event EventHandler<double> DownloadProgressChanged;
        void DownloadPackage(string fileToken, string packagePath);
        WELSAVOUpgradePatchInfo GetLatestPackageInfo(WELSAVODevicePatchType patchType, WELSAVOPlatform welsavoPlatform);
        void StopDownload();

        /// <summary>
        /// 供低端使用
        /// </summary>
        void DownloadPackageForSonopost(string packagePath, WELSAVOPlatform platform, string version);
    }
}

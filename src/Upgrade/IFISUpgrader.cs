using System;

namespace MelmeNix.Upgrade
{
    public interface IFISUpgrader : IDisposable
    {
        //callback
        event EventHandler<double> DownloadProgressChanged;
        /// <summary>
        /// WELSAVOUpgradeResultType reports success, failure, cancellation, or that no download was
        /// needed.
        /// </summary>
        event EventHandler<WELSAVOUpgradeResultType> ResultEventRaised;

        void UpgradetheLatestWELSAVOPackage();
        /// <summary>
        /// 下载指定升级包
        /// </summary>
        /// <param name="fileToken">升级包标识</param>
        /// <param name="packagePath">升级包下载路径</param>
        void DownloadPackage(string fileToken, string packagePath);

        /// <summary>
        /// 取消下载
        /// </summary>
        void Cancel();

        /// <summary>
        /// 最新升级包
        /// </summary>
        WELSAVOUpgradePatchInfo GetLatestPackageInfo();
    }
}

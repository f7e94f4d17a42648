// Stand-in for the helper process WELSAVO.exe, written for this project: its UpgraderService.
using System.IO.Compression;
using MelmeNix;
using MelmeNix.Notification;
using MelmeNix.Upgrade;

namespace WELSAVOStandIn
{
    public partial class StandInData
    {
        /// <summary>Folder beside the helper with one folder per package version, each holding a folder per platform.</summary>
        public string PackageFolder { get; set; }
    }
}

namespace WELSAVOStandIn.Services
{
    /// <summary>
    /// Offers the newest package of its package folder; a download zips that package to the given
    /// path in the background with 401 progress (0..1), then 401 with 2 at the end, or 3 when stopped.
    /// </summary>
    public class UpgraderService : IUpgraderService
    {
        private const int Steps = 10;
        private readonly object _locker = new object();
        private CancellationTokenSource _download;

        private static string PackageFolder => Path.Combine(Host.Folder, Host.Data.PackageFolder ?? "");

        public event EventHandler<double> DownloadProgressChanged { add { } remove { } }

        public WELSAVOUpgradePatchInfo GetLatestPackageInfo(WELSAVODevicePatchType patchType, WELSAVOPlatform welsavoPlatform)
        {
            var latest = Directory.Exists(PackageFolder) ? new DirectoryInfo(PackageFolder).GetDirectories()
                .Where(d => Version.TryParse(d.Name, out _) && Directory.Exists(Path.Combine(d.FullName, welsavoPlatform.ToString())))
                .MaxBy(d => Version.Parse(d.Name)) : null;
            if (latest == null)
            {
                return null;
            }
            var versionFile = Path.Combine(latest.FullName, welsavoPlatform.ToString(), "Version.ini");
            var description = File.Exists(versionFile) ? File.ReadLines(versionFile).FirstOrDefault(l => l.StartsWith("Description="))?["Description=".Length..] : null;
            return new WELSAVOUpgradePatchInfo(patchType, latest.Name, latest.Name, description);
        }

        public void DownloadPackage(string fileToken, string packagePath)
        {
            var download = new CancellationTokenSource();
            lock (_locker)
            {
                _download?.Cancel();
                _download = download;
            }
            Task.Run(() => Download(Path.Combine(PackageFolder, fileToken ?? ""), packagePath, download));
        }

        private void Download(string source, string packagePath, CancellationTokenSource download)
        {
            var tempPath = packagePath + ".tmp";
            try
            {
                using var zip = new MemoryStream();
                ZipFile.CreateFromDirectory(source, zip);
                var bytes = zip.ToArray();
                using (var file = File.Create(tempPath))
                {
                    for (var step = 0; step < Steps && !download.IsCancellationRequested; step++)
                    {
                        file.Write(bytes, bytes.Length * step / Steps, bytes.Length * (step + 1) / Steps - bytes.Length * step / Steps);
                        Host.Notify(WELSAVONotificationType.WELSAVOUpgradeDownloadProgressChanged, (step + 1) / (double)Steps);
                        download.Token.WaitHandle.WaitOne(50);
                    }
                }
                if (!download.IsCancellationRequested)
                {
                    File.Move(tempPath, packagePath, true);
                }
            }
            catch (Exception e)
            {
                Host.Log($"Download {source} failed: {e.Message}");
            }
            File.Delete(tempPath);
            lock (_locker)
            {
                if (_download == download)
                {
                    _download = null;
                }
            }
            Host.Notify(WELSAVONotificationType.WELSAVOUpgradeDownloadProgressChanged, download.IsCancellationRequested ? 3.0 : 2.0);
        }

        public void StopDownload()
        {
            lock (_locker)
            {
                _download?.Cancel();
            }
        }

        public void DownloadPackageForSonopost(string packagePath, WELSAVOPlatform platform, string version) => throw new NotSupportedException();
    }
}

// Stand-in for the helper process WELSAVO.exe, written for this project: its LogService.
using MelmeNix;
using MelmeNix.Log;

namespace WELSAVOStandIn
{
    public partial class StandInData
    {
        public WELSAVOUploadLogRule UploadLogRule { get; set; }
    }
}

namespace WELSAVOStandIn.Services
{
    /// <summary>Gives the log rule of its data file and keeps the machine's log files sent to it.</summary>
    public class LogService : ILogService
    {
        /// <summary>Copies the files into its own store when all of them exist.</summary>
        public bool UploadLogFiles(IEnumerable<string> logPaths)
        {
            var paths = logPaths.ToList();
            if (!paths.All(File.Exists))
            {
                return false;
            }
            var folder = Directory.CreateDirectory(Path.Combine(Host.Folder, "UploadedLogs")).FullName;
            foreach (var path in paths)
            {
                File.Copy(path, Path.Combine(folder, Path.GetFileName(path)), true);
            }
            return true;
        }

        public WELSAVOUploadLogRule GetUploadLogRule() => Host.Data.UploadLogRule;

        public MelmeNix.Consultation.WELSAVOResultInfoDTO WriteLogFromFlutter(WELSAVOLogEventArgs welsavoLogEventArgs) => throw new NotSupportedException();
    }
}

using System.Collections.Generic;
namespace MelmeNix.Log
{
    /// <summary>
    /// Service for log upload and Flutter log forwarding.
    /// </summary>
    public interface ILogService : IService
    {
        /// <summary>
        /// Upload specified files to the server.
        /// </summary>
        /// <param name="logPaths"></param>
        /// <returns></returns>
        bool UploadLogFiles(IEnumerable<string> logPaths);

        /// <summary>
        /// get log upload rule for flutter
        /// </summary>
        /// <returns></returns>
        WELSAVOUploadLogRule GetUploadLogRule();
        // ForFlutter
        [WELSAVOAttribute("ForFlutter")]
        MelmeNix.Consultation.WELSAVOResultInfoDTO WriteLogFromFlutter(WELSAVOLogEventArgs welsavoLogEventArgs);
    }
}

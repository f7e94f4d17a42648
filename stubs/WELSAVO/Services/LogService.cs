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
    /// <summary>The helper's LogService (not yet served: every call fails).</summary>
    public class LogService : ILogService
    {
        public bool UploadLogFiles(IEnumerable<string> logPaths) => throw new NotSupportedException();

        public WELSAVOUploadLogRule GetUploadLogRule() => throw new NotSupportedException();

        public MelmeNix.Consultation.WELSAVOResultInfoDTO WriteLogFromFlutter(WELSAVOLogEventArgs welsavoLogEventArgs) => throw new NotSupportedException();
    }
}

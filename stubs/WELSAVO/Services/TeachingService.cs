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
    /// <summary>The helper's TeachingService (not yet served: every call fails).</summary>
    public class TeachingService : ITeachingService
    {
        public event EventHandler<WELSAVOStudentAccountState> StudentAccountStateChanged { add { } remove { } }

        public event EventHandler<WELSAVOVidDataChangedEventArgs> CaptureDataChanged { add { } remove { } }

        public WELSAVOStudentAccountState StudentLogin(string accountName, string password) => throw new NotSupportedException();

        public void StudentLogOff() => throw new NotSupportedException();

        public void UploadCaptureData(string filePath, WELSAVOUploadStatus status) => throw new NotSupportedException();

        public void ReUploadCaptureData(IEnumerable<string> captureDataFilePathList) => throw new NotSupportedException();

        public string GetUniqueCode() => throw new NotSupportedException();

        public WELSAVOStudentInfo GetCurrentStudentInfo() => throw new NotSupportedException();

        public void DeleteCaptureData(string filePath) => throw new NotSupportedException();
    }
}

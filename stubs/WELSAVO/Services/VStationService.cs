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
    /// <summary>The helper's VStationService (not yet served: every call fails).</summary>
    public class VStationService : IVStationService
    {
        public event EventHandler<WELSAVOVidDataChangedEventArgs> vStationVidDataChanged { add { } remove { } }

        public void UpdatevStation(string ipAddress, string port, int timeout) => throw new NotSupportedException();

        public void UploadFiles(IEnumerable<string> filePathList) => throw new NotSupportedException();

        public bool TestConnection() => throw new NotSupportedException();

        public void ReuploadFiles(IEnumerable<string> filePathList) => throw new NotSupportedException();

        public void LoadvStationDatas() => throw new NotSupportedException();

        public void DeletevStationData(string filePath) => throw new NotSupportedException();

        public void DisablevStation() => throw new NotSupportedException();
    }
}

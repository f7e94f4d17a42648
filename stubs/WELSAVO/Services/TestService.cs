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
    /// <summary>The helper's TestService (not yet served: every call fails).</summary>
    public class TestService : ITestService
    {
        public event EventHandler<FISVCloudServiceTestResult> TestStatusChanged { add { } remove { } }

        public event EventHandler TestFinished { add { } remove { } }

        public IEnumerable<string> CreateVCloudService(string vCloudHost, int vCloudPort, string currentUSVersion, string workingFolder, int screenWidth, int screenHeight, string deviceType) => throw new NotSupportedException();

        public void Excute(bool enableLorvizoService, bool enableLiveUsService, string deviceName = null) => throw new NotSupportedException();

        public void SkipCurrentItemTest() => throw new NotSupportedException();

        public void Retry() => throw new NotSupportedException();

        public void StopTest() => throw new NotSupportedException();

        public void CloseVCloudService() => throw new NotSupportedException();

        public WELSAVODeviceTestResult Test(string host, int port, string account, string password) => throw new NotSupportedException();
    }
}

/*
 * Service form of IFISTest. Creating the service also needs a version, a working folder, the
 * screen size and the device type, and deviceName is optional. Test checks a host, port, account
 * and password in one call.
 */
using System;
using System.Collections.Generic;

namespace MelmeNix.Test
{
    public interface ITestService : IService
    {
        event EventHandler<FISVCloudServiceTestResult> TestStatusChanged;
        event EventHandler TestFinished;
        IEnumerable<string> CreateVCloudService(string vCloudHost, int vCloudPort, string currentUSVersion, string workingFolder, int screenWidth, int screenHeight, string deviceType);
        void Excute(bool enableLorvizoService, bool enableLiveUsService, string deviceName = null);
        void SkipCurrentItemTest();
        void Retry();
        void StopTest();
        void CloseVCloudService();
        WELSAVODeviceTestResult Test(string host, int port, string account, string password);
    }
}

// Stand-in for the helper process WELSAVO.exe, written for this project: its TestService.
using System.Collections.Concurrent;
using System.Net.Sockets;
using MelmeNix.Notification;
using MelmeNix.Test;

namespace WELSAVOStandIn.Services
{
    /// <summary>
    /// Tests the link to the vCloud host item by item in the background (600 per status, 601 at the
    /// end). A failed item waits for Retry or SkipCurrentItemTest; StopTest ends the run.
    /// </summary>
    public class TestService : ITestService
    {
        private const string ServerLink = "ServerLink", DeviceAccount = "DeviceAccount", Lorvizo = "Lorvizo", LiveVideo = "LiveVideo";
        private static readonly string[] Items = { ServerLink, DeviceAccount, Lorvizo, LiveVideo };

        private readonly object _locker = new object();
        private string _host;
        private int _port;
        private Run _run;

        private sealed class Run
        {
            public readonly CancellationTokenSource Stop = new CancellationTokenSource();
            public readonly BlockingCollection<bool> Retries = new BlockingCollection<bool>();
            public CancellationTokenSource Item;
            public bool Waiting;
        }

        public event EventHandler<FISVCloudServiceTestResult> TestStatusChanged { add { } remove { } }

        public event EventHandler TestFinished { add { } remove { } }

        public IEnumerable<string> CreateVCloudService(string vCloudHost, int vCloudPort, string currentUSVersion, string workingFolder, int screenWidth, int screenHeight, string deviceType)
        {
            lock (_locker)
            {
                _host = vCloudHost;
                _port = vCloudPort;
            }
            return Items;
        }

        public void Excute(bool enableLorvizoService, bool enableLiveUsService, string deviceName = null)
        {
            Run run;
            lock (_locker)
            {
                if (_host == null)
                {
                    throw new InvalidOperationException("No vCloud service created.");
                }
                if (_run != null)
                {
                    throw new InvalidOperationException("A test is running.");
                }
                run = _run = new Run();
            }
            var enabled = new Dictionary<string, bool> { [Lorvizo] = enableLorvizoService, [LiveVideo] = enableLiveUsService };
            Task.Run(() => Execute(run, enabled, deviceName));
        }

        private void Execute(Run run, Dictionary<string, bool> enabled, string deviceName)
        {
            for (var i = 0; i < Items.Length && !run.Stop.IsCancellationRequested;)
            {
                var item = Items[i];
                if (enabled.TryGetValue(item, out var isEnabled) && !isEnabled)
                {
                    Report(new FISVCloudServiceTestResult(item, FISVCloudTestItemStatus.CanSkipped));
                    i++;
                    continue;
                }
                using var itemCts = CancellationTokenSource.CreateLinkedTokenSource(run.Stop.Token);
                lock (_locker)
                {
                    run.Item = itemCts;
                }
                Report(new FISVCloudServiceTestResult(item, FISVCloudTestItemStatus.TestBeginned));
                var result = item == DeviceAccount ? TestAccount(deviceName) : TestLink(item, itemCts.Token);
                bool skipped, waiting;
                lock (_locker)
                {
                    run.Item = null;
                    skipped = itemCts.IsCancellationRequested;
                    waiting = run.Waiting = !skipped && result.Status != FISVCloudTestItemStatus.TestDone;
                }
                if (run.Stop.IsCancellationRequested)
                {
                    break;
                }
                if (!skipped)
                {
                    Report(result);
                }
                var retry = false;
                if (waiting)
                {
                    try
                    {
                        retry = run.Retries.Take(run.Stop.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                }
                if (!retry)
                {
                    if (skipped || result.Status != FISVCloudTestItemStatus.TestDone)
                    {
                        Report(new FISVCloudServiceTestResult(item, FISVCloudTestItemStatus.Skipped));
                    }
                    i++;
                }
            }
            lock (_locker)
            {
                if (_run == run)
                {
                    _run = null;
                }
            }
            Host.Notify(WELSAVONotificationType.WELSAVOTestFinished);
        }

        private FISVCloudServiceTestResult TestLink(string item, CancellationToken token)
        {
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(token);
            timeout.CancelAfter(3000);
            try
            {
                using var client = new TcpClient();
                client.ConnectAsync(_host, _port, timeout.Token).AsTask().Wait();
                return new FISVCloudServiceTestResult(item, FISVCloudTestItemStatus.TestDone, messageParam: $"{_host}:{_port}");
            }
            catch (AggregateException e) when (e.InnerException is OperationCanceledException)
            {
                return new FISVCloudServiceTestResult(item, FISVCloudTestItemStatus.TestTimeout, $"{_host}:{_port} did not answer", $"{_host}:{_port}");
            }
            catch (AggregateException e)
            {
                return new FISVCloudServiceTestResult(item, FISVCloudTestItemStatus.TestFailed, e.InnerException?.Message, $"{_host}:{_port}");
            }
        }

        private static FISVCloudServiceTestResult TestAccount(string deviceName)
        {
            return Host.Data.Accounts.Any(a => a.Name == deviceName)
                ? new FISVCloudServiceTestResult(DeviceAccount, FISVCloudTestItemStatus.TestDone, messageParam: deviceName)
                : new FISVCloudServiceTestResult(DeviceAccount, FISVCloudTestItemStatus.TestFailed, $"Unknown device account {deviceName}", deviceName);
        }

        private static void Report(FISVCloudServiceTestResult result)
        {
            Host.Log($"Test {result.TestItemId} {result.Status}");
            Host.Notify(WELSAVONotificationType.WELSAVOTestStatusChanged, result);
        }

        public void SkipCurrentItemTest()
        {
            lock (_locker)
            {
                if (_run?.Item != null)
                {
                    _run.Item.Cancel();
                }
                else if (_run is { Waiting: true })
                {
                    _run.Waiting = false;
                    _run.Retries.Add(false);
                }
            }
        }

        public void Retry()
        {
            lock (_locker)
            {
                if (_run is { Waiting: true })
                {
                    _run.Waiting = false;
                    _run.Retries.Add(true);
                }
            }
        }

        public void StopTest()
        {
            lock (_locker)
            {
                _run?.Stop.Cancel();
                _run = null;
            }
        }

        public void CloseVCloudService()
        {
            StopTest();
            lock (_locker)
            {
                _host = null;
            }
        }

        public WELSAVODeviceTestResult Test(string host, int port, string account, string password) => throw new NotSupportedException();
    }
}

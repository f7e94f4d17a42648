using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using JsonRpcLite.Network;
using JsonRpcLite.Rpc;
using MelmeNix.AfterSales;
using MelmeNix.Connect;
using WELSAVOStandIn;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelmeNix.Tests;

/// <summary>
/// The host's side of a test: a WELSAVOFolder holding a copy of the stand-in helper, the library
/// enabled on it as a host enables it, and the stand-in's own service to play the server's side.
/// </summary>
public sealed class StandIn : IDisposable
{
    private static readonly string BuildFolder = typeof(StandIn).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
        .First(a => a.Key == "WELSAVOBuildFolder").Value!;

    private readonly JsonRpcClient _controlClient = new();
    private Process? _androidHelper;

    public string Folder { get; } = Path.Combine(Path.GetTempPath(), "MelmeNixTest_" + Guid.NewGuid().ToString("N"));
    public UltrasoundMachineInfo Info { get; }
    public WELSAVOProxy? Proxy { get; private set; }
    public IStandInService Control { get; }
    public List<WELSAVOLogEventArgs> Logs { get; } = new();

    private StandIn(WELSAVOPlatform platform)
    {
        CopyFolder(BuildFolder, Folder);
        Info = new UltrasoundMachineInfo("SN-001", "DG-001", false, "North Hospital", "M9", "2.1.9000", "Linux", "x64",
            1280, 1024, Folder, Path.Combine(Folder, "helper.log"), platform: platform);
        _controlClient.UseEngine(new JsonRpcHttpClientEngine("http://127.0.0.1:8090/"));
        Control = _controlClient.CreateProxy<IStandInService>();
        WELSAVO.WELSAVOLogInfoNotificated += OnLog;
    }

    /// <summary>Enables the library; on Android the test starts the helper itself first, as the device does.</summary>
    public static StandIn Enable(WELSAVOPlatform platform = WELSAVOPlatform.Windows, IEnumerable<IFISAfterSalesTask>? tasks = null)
    {
        var standIn = new StandIn(platform);
        if (platform == WELSAVOPlatform.Android)
        {
            standIn.StartHelper();
        }
        standIn.Proxy = WELSAVO.Enable(standIn.Info, tasks ?? HostTasks.All());
        Assert.NotNull(standIn.Proxy);
        return standIn;
    }

    /// <summary>Starts the helper as Android does and waits until its services answer.</summary>
    public void StartHelper()
    {
        int ServicesUpLines() => File.Exists(Info.WELSAVOLogPath) ? File.ReadAllText(Info.WELSAVOLogPath).Split("Services up").Length - 1 : 0;
        var upBefore = ServicesUpLines();
        _androidHelper = Process.Start(new ProcessStartInfo(Path.Combine(Folder, "WELSAVO.exe"), Info.WELSAVOLogPath) { UseShellExecute = false });
        // A connection made while the helper's HttpListener starts can crash it (the managed
        // listener accepts before it is fully built), so it is called only once this start logs it is up.
        Assert.True(WaitFor(() => ServicesUpLines() > upBefore));
        Assert.True(WaitFor(() =>
        {
            try { Control.Recorded("none"); return true; } catch { return false; }
        }));
    }

    /// <summary>Stops the helper started as Android does, as when it goes down.</summary>
    public void StopHelper()
    {
        _androidHelper!.Kill();
        _androidHelper.WaitForExit();
    }

    public IFISConnect Connect => Proxy!.GetWELSAVOConnect();

    public DeviceStatus Logon(string account = "device01", string password = "pass01")
    {
        return Connect.Connect(new WELSAVOConnectionInfo(new WELSAVOServerInfo("127.0.0.1", 9100), new WELSAVOAccountInfo(account, password, true)));
    }

    /// <summary>A culture whose decimal separator is a comma and group separator a dot.</summary>
    public static CultureInfo CommaDecimalCulture()
    {
        var commaDecimal = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        (commaDecimal.NumberFormat.NumberDecimalSeparator, commaDecimal.NumberFormat.NumberGroupSeparator) = (",", ".");
        return commaDecimal;
    }

    public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
    {
        var watch = Stopwatch.StartNew();
        while (watch.ElapsedMilliseconds < milliseconds)
        {
            if (condition()) return true;
            Thread.Sleep(20);
        }
        return condition();
    }

    private void OnLog(object? sender, WELSAVOLogEventArgs e)
    {
        lock (Logs) Logs.Add(e);
    }

    public void Dispose()
    {
        WELSAVO.Disable();
        WELSAVO.WELSAVOLogInfoNotificated -= OnLog;
        if (_androidHelper is { HasExited: false })
        {
            _androidHelper.Kill();
            _androidHelper.WaitForExit();
        }
        _controlClient.Dispose();
        try { Directory.Delete(Folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
    }

    private static void CopyFolder(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target);
        }
    }
}

using System.Runtime.Loader;
using System.Text.Json;
using JsonRpcLite.Network;
using JsonRpcLite.Rpc;
using MelmeNix.Connect;

namespace MelmeNix.Tests;

/// <summary>J6–J9: settings, device log-on and status, organizations, QR text and page signals.</summary>
public class ConnectTests
{
    /// <summary>
    /// Subscribe before the action under test. The returned list gains one entry per
    /// FeatureUpdated, each holding copies of both lists made with ToList, and the lock covers
    /// handlers running on other threads.
    /// </summary>
    private static List<(List<WELSAVOFeature> Created, List<WELSAVOFeature> Disposed)> WatchFeatures(WELSAVOProxy proxy)
    {
        var updates = new List<(List<WELSAVOFeature>, List<WELSAVOFeature>)>();
        proxy.FeatureUpdated += (_, e) => { lock (updates) updates.Add((e.CreateFeatureList.ToList(), e.DisposeFeatureList.ToList())); };
        return updates;
    }

    [Fact]
    public void LogonMakesTheFeaturesAndLogoffDropsThem()
    {
        using var standIn = StandIn.Enable();
        // These settings are saved before logon, so the features created at logon follow them, and
        // Teaching must not appear.
        WELSAVO.WELSAVOSettingsInfo.LorvizoEnabled = true;
        WELSAVO.WELSAVOSettingsInfo.TeachingEnabled = false;
        WELSAVO.WELSAVOSettingsInfo.AfterSalesEnabled = true;
        WELSAVO.WELSAVOSettingsInfo.ConsultationEnabled = true;
        WELSAVO.SaveSettings();
        var proxy = standIn.Proxy!;
        var updates = WatchFeatures(proxy);
        var statuses = new List<DeviceStatus>();
        standIn.Connect.StatusChanged += (_, s) => { lock (statuses) statuses.Add(s); };

        // A failed logon is expected to return its own status and raise StatusChanged, and to
        // create no feature, as the null Lorvizo check confirms.
        Assert.Equal(DeviceStatus.WrongAccount, standIn.Logon("nobody", "pass01"));
        Thread.Sleep(200);
        Assert.Equal(DeviceStatus.WrongPassword, standIn.Logon("device01", "wrong"));
        Thread.Sleep(200);
        Assert.Null(proxy.GetWELSAVOLorvizo());

        Assert.Equal(DeviceStatus.Logon, standIn.Logon());
        // The test waits for all three statuses, then pauses, so the exact comparison would also
        // catch a status raised late.
        Assert.True(StandIn.WaitFor(() => statuses.Count == 3));
        Thread.Sleep(200);
        Assert.Equal(new[] { DeviceStatus.WrongAccount, DeviceStatus.WrongPassword, DeviceStatus.Logon }, statuses);
        // UniqueId joins the machine serial SN-001 and the device account device01 with a hyphen.
        Assert.Equal("SN-001-device01", standIn.Connect.UniqueId);
        Assert.True(standIn.Connect.GetCurrentDeviceStatusIsLogon());
        Assert.False(standIn.Connect.IsConnectWithOldServer());
        // LiveVideo and Upgrade are created though no setting here names them, and Teaching is
        // absent because it was switched off. Exactly one update may carry created features.
        Assert.Equal(new[] { WELSAVOFeature.AfterSales, WELSAVOFeature.Consultation, WELSAVOFeature.LiveVideo, WELSAVOFeature.Lorvizo, WELSAVOFeature.Upgrade },
            updates.Single(u => u.Created.Count > 0).Created);
        Assert.NotNull(proxy.GetWELSAVOAfterSales());
        Assert.NotNull(proxy.GetWELSAVOConsultation());
        Assert.NotNull(proxy.GetWELSAVOLiveVideo());
        Assert.NotNull(proxy.GetWELSAVOLorvizo());
        Assert.NotNull(proxy.GetWELSAVOUpgrader());
        Assert.Null(proxy.GetWELSAVOTeaching());

        // Disconnect must set Offline before it returns, since the check does not wait. It must
        // dispose the same five features in its last update.
        standIn.Connect.Disconnect();
        Assert.Equal(DeviceStatus.Offline, standIn.Connect.Status);
        Assert.False(standIn.Connect.GetCurrentDeviceStatusIsLogon());
        Assert.Equal(new[] { WELSAVOFeature.AfterSales, WELSAVOFeature.Consultation, WELSAVOFeature.LiveVideo, WELSAVOFeature.Lorvizo, WELSAVOFeature.Upgrade },
            updates.Last().Disposed);
        Assert.Null(proxy.GetWELSAVOLorvizo());
        Assert.Null(proxy.GetWELSAVOUpgrader());
    }

    [Fact]
    public void SettingsCanBeReadBeforeTheFirstEnable()
    {
        // A fresh copy of the library, as a host has it before it enables.
        var context = new AssemblyLoadContext("BeforeEnable", true);
        try
        {
            // Loading the library's file into a collectible context gives a second copy whose
            // static state no Enable has touched. The settings property must already be non-null
            // there.
            var welsavo = context.LoadFromAssemblyPath(typeof(WELSAVO).Assembly.Location).GetType("MelmeNix.WELSAVO")!;
            Assert.NotNull(welsavo.GetProperty(nameof(WELSAVO.WELSAVOSettingsInfo))!.GetValue(null));
        }
        finally
        {
            // Unloading in finally releases the collectible context even when the assertion fails.
            context.Unload();
        }
    }

    [Fact]
    public void SavedSettingsAreWrittenAndSwitchFeaturesWhileLoggedOn()
    {
        using var standIn = StandIn.Enable();
        // Logon happens with Teaching off and Lorvizo on, and watching starts after it, so only
        // the later switch appears in updates.
        WELSAVO.WELSAVOSettingsInfo.TeachingEnabled = false;
        WELSAVO.WELSAVOSettingsInfo.LorvizoEnabled = true;
        WELSAVO.SaveSettings();
        Assert.Equal(DeviceStatus.Logon, standIn.Logon());
        var updates = WatchFeatures(standIn.Proxy!);

        WELSAVO.WELSAVOSettingsInfo.TeachingEnabled = true;
        WELSAVO.WELSAVOSettingsInfo.LorvizoEnabled = false;
        WELSAVO.WELSAVOSettingsInfo.DeviceAccount = "device01";
        var hardware = standIn.Proxy!.GetWELSAVOHardwareDetector();
        // Last camera and first microphone of the detector's lists. The checks below expect their
        // ids to be cam-doc-2 and mic-1.
        WELSAVO.WELSAVOSettingsInfo.ConsultationConfiguration.ConsultationCameraInfo = hardware.GetCameraList().Last();
        WELSAVO.WELSAVOSettingsInfo.ConsultationConfiguration.ConsultationMicInfo = hardware.GetMicList().First();
        // This one save must both write the file and switch features while the device is logged
        // on.
        WELSAVO.SaveSettings();

        var file = JsonDocument.Parse(File.ReadAllText(Path.Combine(standIn.Folder, "WELSAVOSettings.json"))).RootElement;
        Assert.True(file.GetProperty("TeachingEnabled").GetBoolean());
        Assert.Equal("device01", file.GetProperty("DeviceAccount").GetString());
        // Exactly one update is expected, with Teaching created and Lorvizo disposed together.
        var update = Assert.Single(updates);
        Assert.Equal(new[] { WELSAVOFeature.Teaching }, update.Created);
        Assert.Equal(new[] { WELSAVOFeature.Lorvizo }, update.Disposed);
        Assert.NotNull(standIn.Proxy!.GetWELSAVOTeaching());
        Assert.Null(standIn.Proxy.GetWELSAVOLorvizo());
        // The last Features entry the helper recorded must show the new switches.
        var features = JsonDocument.Parse(standIn.Control.Recorded("Features").Last()).RootElement;
        Assert.True(features.GetProperty("TeachingEnabled").GetBoolean());
        Assert.False(features.GetProperty("LorvizoEnabled").GetBoolean());

        Assert.Equal("cam-doc-2", JsonDocument.Parse(standIn.Control.Recorded("ConsultationCamera").Last()).RootElement.GetProperty("Id").GetString());
        Assert.Equal("mic-1", JsonDocument.Parse(standIn.Control.Recorded("ConsultationMic").Last()).RootElement.GetProperty("Id").GetString());

        // Saving again with nothing changed must raise no further update.
        WELSAVO.SaveSettings();
        Assert.Single(updates);
    }

    [Fact]
    public void InitializePicksTheServerByTheMachineVersion()
    {
        using var standIn = StandIn.Enable();
        // With the machine info StandIn.Enable supplies, Initialize is expected to choose the
        // default server on port 9100.
        standIn.Connect.Initialize();
        Assert.Equal(9100, WELSAVO.WELSAVOSettingsInfo.CurrentServer.Port);
        Assert.True(WELSAVO.WELSAVOSettingsInfo.CurrentServer.IsDefault);

        // Machine version 1.9.0 is expected to make Initialize pick the port 9200 server as the
        // only default and as current. The choice must also be saved in the settings file.
        WELSAVO.UpdateUltrasoundMachineInfo(new UltrasoundMachineInfo("SN-001", "DG-001", false, "North Hospital", "M9", "1.9.0", "Linux", "x64",
            1280, 1024, standIn.Folder, standIn.Info.WELSAVOLogPath));
        standIn.Connect.Initialize();
        var servers = WELSAVO.WELSAVOSettingsInfo.Servers;
        Assert.Equal(9200, Assert.Single(servers, s => s.IsDefault).Port);
        Assert.Equal(9200, WELSAVO.WELSAVOSettingsInfo.CurrentServer.Port);
        var saved = JsonDocument.Parse(File.ReadAllText(Path.Combine(standIn.Folder, "WELSAVOSettings.json"))).RootElement;
        Assert.Equal(9200, saved.GetProperty("CurrentServer").GetProperty("Port").GetInt32());

        // Connecting to that server logs on. IsConnectWithOldServer may turn true only after the
        // call returns, hence the wait.
        Assert.Equal(DeviceStatus.Logon, standIn.Connect.Connect(new WELSAVOConnectionInfo(WELSAVO.WELSAVOSettingsInfo.CurrentServer, new WELSAVOAccountInfo("device01", "pass01", false))));
        Assert.True(StandIn.WaitFor(() => standIn.Connect.IsConnectWithOldServer()));
    }

    [Fact]
    public void OrganizationsAreListedSetAndCreated()
    {
        using var standIn = StandIn.Enable();
        var connect = standIn.Connect;
        // The search texts "hospital" and, later, "east" are expected to match capitalised names.
        Assert.Equal(new[] { "North Hospital", "South Hospital" }, connect.GetOrganizations("hospital"));
        // Only North Hospital counts as the default hospital name.
        Assert.True(connect.IsDefaultHospitalOrganizationName("North Hospital"));
        Assert.False(connect.IsDefaultHospitalOrganizationName("South Hospital"));

        Assert.True(connect.UpdateDeviceOrganizationName("South Hospital", false));
        Assert.Equal("South Hospital", connect.GetOrganizationName());
        // Without the create flag an unknown name is refused. With it, the name is created, set
        // and listed afterwards.
        Assert.False(connect.UpdateDeviceOrganizationName("East Hospital", false));
        Assert.True(connect.UpdateDeviceOrganizationName("East Hospital", true));
        Assert.Equal("East Hospital", connect.GetOrganizationName());
        Assert.Contains("East Hospital", connect.GetOrganizations("east"));
    }

    [Fact]
    public void QrTextAndPageSignals()
    {
        using var standIn = StandIn.Enable();
        standIn.Logon();
        // The QR text carries the serial and the device's UniqueId as its sn= and device= parts.
        Assert.Contains("sn=SN-001", standIn.Connect.GetQRStringForVCloudLogin());
        Assert.Contains("device=SN-001-device01", standIn.Connect.GetQRStringForVCloudLogin());

        int hidden = 0, closed = 0;
        standIn.Connect.HideFlyinsonoPageEvent += (_, _) => hidden++;
        standIn.Connect.CloseFlyinsonoPageEvent += (_, _) => closed++;
        using var frontEnd = new JsonRpcClient();
        frontEnd.UseEngine(new JsonRpcHttpClientEngine("http://127.0.0.1:8090/"));
        var connectionService = frontEnd.CreateProxy<IConnectionService>();
        connectionService.HideFlyinsonoPageForFlutter();
        connectionService.CloseFlyinsonoPageForFlutter();
        // Each front-end call must raise its matching Connect event exactly once. The events may
        // arrive after the calls return, hence the wait.
        Assert.True(StandIn.WaitFor(() => hidden == 1 && closed == 1));
    }
}

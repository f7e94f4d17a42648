using MelmeNix.Connect;

namespace MelmeNix.Tests;

/// <summary>J1–J3: enable on both platforms, its refusals, and disable.</summary>
public class EnableTests
{
    [Fact]
    public void EnableOnWindowsStartsAndPairsTheHelper()
    {
        using var standIn = StandIn.Enable();
        Assert.Contains(standIn.Logs, l => l.Msg.Contains("Pair WELSAVO Exe Success"));
        Assert.True(StandIn.WaitFor(() => File.Exists(standIn.Info.WELSAVOLogPath) && File.ReadAllText(standIn.Info.WELSAVOLogPath).Contains("Paired with")));
        Assert.Single(standIn.Control.Recorded("UltrasoundMachineInfo"));
        Assert.NotNull(standIn.Proxy!.GetWELSAVOConnect());
        Assert.Equal(DeviceStatus.Offline, standIn.Connect.Status);
    }
}

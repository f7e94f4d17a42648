// Stand-in for the helper process WELSAVO.exe, written for this project: its data file.
using System.Text.Json;
using MelmeNix.Connect;

namespace WELSAVOStandIn
{
    /// <summary>
    /// What the helper knows without asking a server, read from WELSAVOData.json beside it. Each
    /// service adds the part it needs in its own file.
    /// </summary>
    public partial class StandInData
    {
        public List<StandInAccount> Accounts { get; set; } = new();

        public List<string> Organizations { get; set; } = new();

        public WELSAVOServerInfo NewServer { get; set; }

        public WELSAVOServerInfo OldServer { get; set; }

        public static StandInData Load(string path)
        {
            return File.Exists(path) ? JsonSerializer.Deserialize<StandInData>(File.ReadAllText(path)) : new StandInData();
        }
    }

    public class StandInAccount
    {
        public string Name { get; set; }

        public string Password { get; set; }
    }
}

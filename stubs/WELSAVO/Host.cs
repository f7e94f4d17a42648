// Stand-in for the helper process WELSAVO.exe, written for this project: what its services share.
using System.Collections.Concurrent;
using System.Text.Json;
using JsonRpcLite.Network;
using JsonRpcLite.Rpc;
using MelmeNix;
using MelmeNix.Notification;

namespace WELSAVOStandIn
{
    /// <summary>
    /// The helper's state: its data file, the machine it serves, what it was sent, and the way back
    /// to the library's notification server.
    /// </summary>
    public static class Host
    {
        private static readonly ConcurrentDictionary<string, ConcurrentQueue<string>> _recorded = new();
        private static readonly object _notifyLocker = new();
        private static IFISNotificationService _notificationService;

        public static string Folder { get; } = AppContext.BaseDirectory;

        public static string LogPath { get; set; }

        public static StandInData Data { get; set; } = new StandInData();

        public static UltrasoundMachineInfo MachineInfo { get; set; }

        /// <summary>Calls SendNotification on the library's FISNotificationService at 8091.</summary>
        public static void Notify(WELSAVONotificationType notificationType, object parameters = null)
        {
            try
            {
                lock (_notifyLocker)
                {
                    if (_notificationService == null)
                    {
                        var client = new JsonRpcClient();
                        client.UseEngine(new JsonRpcHttpClientEngine("http://127.0.0.1:8091/"));
                        _notificationService = client.CreateProxy<IFISNotificationService>();
                    }
                    _notificationService.SendNotification(new WELSAVONotificationArgs { NotificationType = notificationType, Params = parameters });
                }
            }
            catch (Exception e)
            {
                Log($"Notify {notificationType} failed: {e.Message}");
            }
        }

        /// <summary>Keeps what the helper was sent under a key, for StandInService.Recorded.</summary>
        public static void Record(string key, object value)
        {
            _recorded.GetOrAdd(key, _ => new ConcurrentQueue<string>()).Enqueue(JsonSerializer.Serialize(value));
        }

        public static string[] Recorded(string key)
        {
            return _recorded.TryGetValue(key, out var values) ? values.ToArray() : Array.Empty<string>();
        }

        public static void Log(string text)
        {
            var line = $"{DateTime.Now:HH:mm:ss.fff} {text}";
            Console.WriteLine(line);
            if (!string.IsNullOrEmpty(LogPath))
            {
                try
                {
                    lock (_recorded)
                    {
                        File.AppendAllText(LogPath, line + Environment.NewLine);
                    }
                }
                catch
                {
                }
            }
        }
    }
}

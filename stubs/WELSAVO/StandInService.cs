// Stand-in for the helper process WELSAVO.exe, written for this project: its own service.
using System.Text.Json;
using MelmeNix.Notification;
using WELSAVOStandIn.Services;

namespace WELSAVOStandIn
{
    public partial class StandInService : IStandInService
    {
        public void Notify(int notificationType, string paramsJson)
        {
            Host.Notify((WELSAVONotificationType)notificationType, paramsJson == null ? null : JsonDocument.Parse(paramsJson).RootElement);
        }

        public string[] Recorded(string key)
        {
            return Host.Recorded(key);
        }

        public void VidImageBytesLate(int milliseconds)
        {
            VidService.NextImageBytesDelay = milliseconds;
        }
    }
}

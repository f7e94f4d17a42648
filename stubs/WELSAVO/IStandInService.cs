// Stand-in for the helper process WELSAVO.exe, written for this project: its own service.
using MelmeNix;

namespace WELSAVOStandIn
{
    /// <summary>
    /// Served beside the helper's services on 8090 as StandInService: through it a test or the
    /// example plays the server's side, and asks what the helper was sent.
    /// </summary>
    public partial interface IStandInService : IService
    {
        /// <summary>Pushes a notification of the given type; paramsJson is its payload as JSON (or null).</summary>
        void Notify(int notificationType, string paramsJson);

        /// <summary>What the helper was sent under the key, each as JSON, oldest first.</summary>
        string[] Recorded(string key);

        /// <summary>The next Vid GetImage answers at once and sends its bytes after the delay, as a slow helper does.</summary>
        void VidImageBytesLate(int milliseconds);
    }
}

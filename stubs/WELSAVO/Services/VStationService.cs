// Stand-in for the helper process WELSAVO.exe, written for this project: its VStationService.
using System.Net.Sockets;
using MelmeNix.Lorvizo;
using MelmeNix.Notification;
using MelmeNix.vStation;

namespace WELSAVOStandIn.Services
{
    /// <summary>
    /// Keeps the vStation the library names and really connects to it on TestConnection; files sent
    /// are kept in its own store and reported with 200.
    /// </summary>
    public class VStationService : IVStationService
    {
        private readonly UploadStore _store = new UploadStore("vStationStore", WELSAVONotificationType.FISvStationVidDataChanged);
        private string _ipAddress;
        private string _port;
        private int _timeout;

        public event EventHandler<WELSAVOVidDataChangedEventArgs> vStationVidDataChanged { add { } remove { } }

        public void UpdatevStation(string ipAddress, string port, int timeout)
        {
            (_ipAddress, _port, _timeout) = (ipAddress, port, timeout);
        }

        /// <summary>Connects to ip:port within the timeout (milliseconds).</summary>
        public bool TestConnection()
        {
            if (string.IsNullOrEmpty(_ipAddress) || !int.TryParse(_port, out var port))
            {
                return false;
            }
            using var client = new TcpClient();
            try
            {
                return client.ConnectAsync(_ipAddress, port).Wait(_timeout > 0 ? _timeout : 3000) && client.Connected;
            }
            catch (AggregateException)
            {
                return false;
            }
        }

        public void UploadFiles(IEnumerable<string> filePathList)
        {
            foreach (var filePath in filePathList)
            {
                _store.Send(filePath, WELSAVOVidDataChangeType.Added);
            }
        }

        public void ReuploadFiles(IEnumerable<string> filePathList)
        {
            foreach (var filePath in filePathList)
            {
                _store.Send(filePath, WELSAVOVidDataChangeType.Update);
            }
        }

        /// <summary>Reports every file it keeps, as added.</summary>
        public void LoadvStationDatas()
        {
            foreach (var item in _store.Items)
            {
                _store.Report(WELSAVOVidDataChangeType.Added, item);
            }
        }

        public void DeletevStationData(string filePath) => _store.Delete(filePath);

        public void DisablevStation()
        {
            (_ipAddress, _port, _timeout) = (null, null, 0);
        }
    }
}

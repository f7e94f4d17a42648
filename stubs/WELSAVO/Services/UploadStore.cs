// Stand-in for the helper process WELSAVO.exe, written for this project: the store its upload services share.
using MelmeNix;
using MelmeNix.Lorvizo;
using MelmeNix.Notification;

namespace WELSAVOStandIn.Services
{
    /// <summary>
    /// Files sent for upload, kept by path: each is copied into a folder of the helper's own and
    /// reported by a notification of the given type; a file that is missing fails.
    /// </summary>
    public class UploadStore
    {
        private readonly object _locker = new object();
        private readonly Dictionary<string, WELSAVOVidData> _items = new();
        private readonly string _folder;
        private readonly WELSAVONotificationType _notificationType;

        public UploadStore(string folderName, WELSAVONotificationType notificationType)
        {
            _folder = Path.Combine(Host.Folder, folderName);
            _notificationType = notificationType;
        }

        public List<WELSAVOVidData> Items
        {
            get
            {
                lock (_locker)
                {
                    return _items.Values.ToList();
                }
            }
        }

        public string StoredPath(WELSAVOVidData item) => Path.Combine(_folder, item.Id + Path.GetExtension(item.VidFilePath));

        /// <summary>Copies the file (a new one with Added, a known one with Update) and reports it.</summary>
        public WELSAVOVidData Send(string filePath, WELSAVOVidDataChangeType changeType)
        {
            WELSAVOVidData item;
            lock (_locker)
            {
                if (!_items.TryGetValue(filePath, out item))
                {
                    item = new WELSAVOVidData { VidFilePath = filePath, Id = Guid.NewGuid().ToString("N") };
                    _items[filePath] = item;
                }
                item.Status = WELSAVOUploadStatus.Fail;
                if (File.Exists(filePath))
                {
                    Directory.CreateDirectory(_folder);
                    File.Copy(filePath, StoredPath(item), true);
                    item.Status = WELSAVOUploadStatus.Uploaded;
                }
            }
            Host.Log($"{_notificationType} {changeType} {filePath}: {item.Status}");
            Report(changeType, item);
            return item;
        }

        public void Delete(string filePath)
        {
            WELSAVOVidData item;
            lock (_locker)
            {
                if (!_items.Remove(filePath, out item))
                {
                    return;
                }
                File.Delete(StoredPath(item));
                item.Status = WELSAVOUploadStatus.Deleted;
            }
            Report(WELSAVOVidDataChangeType.Removed, item);
        }

        public void Report(WELSAVOVidDataChangeType changeType, WELSAVOVidData item)
        {
            Host.Notify(_notificationType, new WELSAVOVidDataChangedEventArgs(changeType, item));
        }
    }
}

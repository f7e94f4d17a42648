// Stand-in for the helper process WELSAVO.exe, written for this project: its TeachingService.
using System.Security.Cryptography;
using System.Text;
using MelmeNix.Lorvizo;
using MelmeNix.Notification;
using MelmeNix.Teaching;

namespace WELSAVOStandIn
{
    public partial class StandInData
    {
        public List<StandInStudent> Students { get; set; } = new();
    }

    public class StandInStudent
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Account { get; set; }

        public string Password { get; set; }
    }
}

namespace WELSAVOStandIn.Services
{
    /// <summary>Logs students on against its data file (300) and keeps their captures (301).</summary>
    public class TeachingService : ITeachingService
    {
        private readonly UploadStore _store = new UploadStore("TeachingStore", WELSAVONotificationType.WELSAVOTeachingCaptureDataChanged);
        private StandInStudent _student;

        public event EventHandler<WELSAVOStudentAccountState> StudentAccountStateChanged { add { } remove { } }

        public event EventHandler<WELSAVOVidDataChangedEventArgs> CaptureDataChanged { add { } remove { } }

        public WELSAVOStudentAccountState StudentLogin(string accountName, string password)
        {
            var student = Host.Data.Students.FirstOrDefault(s => s.Account == accountName);
            var state = student == null ? WELSAVOStudentAccountState.WrongAccount
                : student.Password != password ? WELSAVOStudentAccountState.WrongPassword
                : WELSAVOStudentAccountState.Connected;
            if (state == WELSAVOStudentAccountState.Connected)
            {
                _student = student;
                Host.Notify(WELSAVONotificationType.WELSAVOTeachingStudentAccountStateChanged, state);
            }
            return state;
        }

        public void StudentLogOff()
        {
            if (Interlocked.Exchange(ref _student, null) != null)
            {
                Host.Notify(WELSAVONotificationType.WELSAVOTeachingStudentAccountStateChanged, WELSAVOStudentAccountState.DisConnected);
            }
        }

        public void UploadCaptureData(string filePath, WELSAVOUploadStatus status)
        {
            _store.Send(filePath, WELSAVOVidDataChangeType.Added);
        }

        public void ReUploadCaptureData(IEnumerable<string> captureDataFilePathList)
        {
            foreach (var filePath in captureDataFilePathList)
            {
                _store.Send(filePath, WELSAVOVidDataChangeType.Update);
            }
        }

        /// <summary>The machine's code for the teaching side: a hash of its serial number and dongle id.</summary>
        public string GetUniqueCode()
        {
            var machine = Host.MachineInfo;
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes($"{machine?.SerialNumber}|{machine?.DongleId}")))[..8];
        }

        public WELSAVOStudentInfo GetCurrentStudentInfo()
        {
            var student = _student;
            return student == null ? null : new WELSAVOStudentInfo(student.Id, student.Name);
        }

        public void DeleteCaptureData(string filePath) => _store.Delete(filePath);
    }
}

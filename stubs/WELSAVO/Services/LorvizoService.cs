// Stand-in for the helper process WELSAVO.exe, written for this project: its LorvizoService.
using MelmeNix;
using MelmeNix.Lorvizo;
using MelmeNix.Notification;
using MelmeNix.Vid;

namespace WELSAVOStandIn.Services
{
    /// <summary>
    /// Keeps the scan data sent (100) and the exams they belong to; a finished exam's report is
    /// the images uploaded for it.
    /// </summary>
    public class LorvizoService : ILorvizoService
    {
        private readonly UploadStore _store = new UploadStore("LorvizoStore", WELSAVONotificationType.WELSAVOLorvizoScanDataChanged);
        private readonly Dictionary<string, Exam> _exams = new();

        public event EventHandler<WELSAVOVidDataChangedEventArgs> WELSAVOScanDataChanged { add { } remove { } }

        public string UploadScanData(string patientId, string examId, string workOrderId, string filePath, WELSAVOVidType welsavoVidType, string description, WELSAVOPatientScanInfo welsavoPatientInfo, string examRecordId = null, WELSAVOMeasuredResults welsavoMeasuredResults = null, WELSAVOCommentResults welsavoCommentResult = null, bool isScreenShotVersion = false)
        {
            lock (_exams)
            {
                if (!_exams.TryGetValue(examId ?? "", out var exam))
                {
                    exam = _exams[examId ?? ""] = new Exam { PatientScanInfo = welsavoPatientInfo, PairInfo = new WELSAVOExamPairInfo(examId, patientId, null, null) };
                }
                exam.FilePaths.Add(filePath);
            }
            return _store.Send(filePath, WELSAVOVidDataChangeType.Added).Id;
        }

        public void ReUploadScanData(IEnumerable<string> welsavoVidDataFilePathList)
        {
            foreach (var filePath in welsavoVidDataFilePathList)
            {
                _store.Send(filePath, WELSAVOVidDataChangeType.Update);
            }
        }

        public void ReUploadScanDataByIds(IEnumerable<string> welsavoVidDataIds) => throw new NotSupportedException();

        public void DeleteScanData(string filePath) => _store.Delete(filePath);

        public void DeleteScanDataById(string welsavoVidDataId) => throw new NotSupportedException();

        public IEnumerable<WELSAVOVidData> LoadFailedScanDatas() => _store.Items.Where(i => i.Status == WELSAVOUploadStatus.Fail).ToList();

        /// <summary>Drops the scan data that failed: they will not be uploaded.</summary>
        public void ClearExamRecorderCache()
        {
            foreach (var item in LoadFailedScanDatas())
            {
                _store.Delete(item.VidFilePath);
            }
        }

        public bool FinishvCloudExam(string examId)
        {
            lock (_exams)
            {
                if (examId == null || !_exams.TryGetValue(examId, out var exam) || exam.Finished)
                {
                    return false;
                }
                return exam.Finished = true;
            }
        }

        public List<FISvCloudExamInfo> GetvCloudExamList()
        {
            var items = _store.Items;
            lock (_exams)
            {
                return _exams.Values.Select(e => new FISvCloudExamInfo(e.PatientScanInfo, e.PairInfo, e.Status(items))).ToList();
            }
        }

        public FISvCloudExamInfo GetvCloudExamInfo(string examRecordId) => throw new NotSupportedException();

        public string GetCollcetingRecordCode() => throw new NotSupportedException();

        /// <summary>Sets the server's ids on the exams named by the machine's ids; true when all were found.</summary>
        public bool UpdateExamPairInfo(List<WELSAVOExamPairInfo> examPairInfos)
        {
            lock (_exams)
            {
                var found = 0;
                foreach (var pairInfo in examPairInfos)
                {
                    if (pairInfo.ExamIdInUSMachine != null && _exams.TryGetValue(pairInfo.ExamIdInUSMachine, out var exam) && exam.PairInfo.PatientIdInUSMachine == pairInfo.PatientIdInUSMachine)
                    {
                        exam.PairInfo = pairInfo;
                        found++;
                    }
                }
                return found == examPairInfos.Count;
            }
        }

        /// <summary>One report per finished exam of the patient (of the exam, when given): its uploaded images and a share link.</summary>
        public List<WELSAVOReportImageInfo> GetReportImages(string patientId, string examId)
        {
            var items = _store.Items;
            lock (_exams)
            {
                var server = Host.Data.NewServer;
                return _exams.Values
                    .Where(e => e.Finished && e.PairInfo.PatientIdInUSMachine == patientId && (examId == null || e.PairInfo.ExamIdInUSMachine == examId))
                    .Select(e => new WELSAVOReportImageInfo(
                        items.Where(i => i.Status == WELSAVOUploadStatus.Uploaded && e.FilePaths.Contains(i.VidFilePath)).Select(i => File.ReadAllBytes(_store.StoredPath(i))).ToList(),
                        $"http://{server?.Host}:{server?.Port}/report/{e.PairInfo.ExamIdInServer ?? e.PairInfo.ExamIdInUSMachine}"))
                    .ToList();
            }
        }

        private class Exam
        {
            public WELSAVOPatientScanInfo PatientScanInfo { get; set; }

            public WELSAVOExamPairInfo PairInfo { get; set; }

            public HashSet<string> FilePaths { get; } = new();

            public bool Finished { get; set; }

            public WELSAVORecordStatus Status(List<WELSAVOVidData> items)
            {
                var scans = items.Where(i => FilePaths.Contains(i.VidFilePath)).ToList();
                return Finished ? WELSAVORecordStatus.Completed
                    : scans.Any(i => i.Status == WELSAVOUploadStatus.Fail) ? WELSAVORecordStatus.NotReport
                    : scans.Count > 0 ? WELSAVORecordStatus.Uploaded
                    : WELSAVORecordStatus.NotScanned;
            }
        }
    }
}

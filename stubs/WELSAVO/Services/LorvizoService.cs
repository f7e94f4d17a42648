using MelmeNix;
using MelmeNix.AfterSales;
using MelmeNix.Connect;
using MelmeNix.Consultation;
using MelmeNix.Hardware;
using MelmeNix.LiveVideo;
using MelmeNix.Log;
using MelmeNix.Lorvizo;
using MelmeNix.Teaching;
using MelmeNix.Test;
using MelmeNix.Translator;
using MelmeNix.Upgrade;
using MelmeNix.Vid;
using MelmeNix.Vid.TransVid;
using MelmeNix.vStation;

namespace WELSAVOStandIn.Services
{
    /// <summary>The helper's LorvizoService (not yet served: every call fails).</summary>
    public class LorvizoService : ILorvizoService
    {
        public event EventHandler<WELSAVOVidDataChangedEventArgs> WELSAVOScanDataChanged { add { } remove { } }

        public string UploadScanData(string patientId, string examId, string workOrderId, string filePath, WELSAVOVidType welsavoVidType, string description, WELSAVOPatientScanInfo welsavoPatientInfo , string examRecordId = null,WELSAVOMeasuredResults welsavoMeasuredResults=null, WELSAVOCommentResults welsavoCommentResult=null, bool isScreenShotVersion = false) => throw new NotSupportedException();

        public void ReUploadScanData(IEnumerable<string> welsavoVidDataFilePathList) => throw new NotSupportedException();

        public void ReUploadScanDataByIds(IEnumerable<string> welsavoVidDataIds) => throw new NotSupportedException();

        public void DeleteScanData(string filePath) => throw new NotSupportedException();

        public void DeleteScanDataById(string welsavoVidDataId) => throw new NotSupportedException();

        public IEnumerable<WELSAVOVidData> LoadFailedScanDatas() => throw new NotSupportedException();

        public void ClearExamRecorderCache() => throw new NotSupportedException();

        public bool FinishvCloudExam(string examId) => throw new NotSupportedException();

        public List<FISvCloudExamInfo> GetvCloudExamList() => throw new NotSupportedException();

        public FISvCloudExamInfo GetvCloudExamInfo(string examRecordId) => throw new NotSupportedException();

        public string GetCollcetingRecordCode() => throw new NotSupportedException();

        public bool UpdateExamPairInfo(List<WELSAVOExamPairInfo> examPairInfos) => throw new NotSupportedException();

        public List<WELSAVOReportImageInfo> GetReportImages(string patientId, string examId) => throw new NotSupportedException();
    }
}

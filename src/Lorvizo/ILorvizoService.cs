/*
 * Declares the service-side scan data contract. It has every member of IFISLorvizo, plus id-based
 * retry and delete, a single exam lookup by examRecordId, and GetCollcetingRecordCode.
 */
using MelmeNix.Vid;
using System;
using System.Collections.Generic;

namespace MelmeNix.Lorvizo
{
    public interface ILorvizoService : IService
    {
        event EventHandler<WELSAVOVidDataChangedEventArgs> WELSAVOScanDataChanged;
        /// <summary>
        /// This differs from IFISLorvizo.UploadScanData in two ways: it adds optional examRecordId
        /// and isScreenShotVersion, and examRecordId comes before the measured and comment results,
        /// so a positional caller that passes results must supply examRecordId first, even as null.
        /// </summary>
        string UploadScanData(string patientId, string examId, string workOrderId, string filePath,
            WELSAVOVidType welsavoVidType, string description, WELSAVOPatientScanInfo welsavoPatientInfo
            , string examRecordId = null,WELSAVOMeasuredResults welsavoMeasuredResults=null, WELSAVOCommentResults welsavoCommentResult=null, bool isScreenShotVersion = false);
        void ReUploadScanData(IEnumerable<string> welsavoVidDataFilePathList);
        /// <summary>
        /// These by-id overloads work with WELSAVOVidData ids, such as the one UploadScanData returns,
        /// rather than with file paths.
        /// </summary>
        void ReUploadScanDataByIds(IEnumerable<string> welsavoVidDataIds);
        void DeleteScanData(string filePath);
        void DeleteScanDataById(string welsavoVidDataId);
        IEnumerable<WELSAVOVidData> LoadFailedScanDatas();
        void ClearExamRecorderCache();
        //Cloud
        bool FinishvCloudExam(string examId);
        List<FISvCloudExamInfo> GetvCloudExamList();
        FISvCloudExamInfo GetvCloudExamInfo(string examRecordId);
        string GetCollcetingRecordCode();
        //Pair
        bool UpdateExamPairInfo(List<WELSAVOExamPairInfo> examPairInfos);
        List<WELSAVOReportImageInfo> GetReportImages(string patientId, string examId);
    }
}

using System;
using System.Collections.Generic;
using MelmeNix.Vid;

namespace MelmeNix.Lorvizo
{
    /// <summary>
    /// 远程医疗（vStation）
    /// </summary>
    public interface IFISLorvizo : IDisposable
    {
        /// <summary>
        /// 远程医疗相关本质数据有更新时的事件
        /// </summary>
        event EventHandler<WELSAVOVidDataChangedEventArgs> WELSAVOScanDataChanged;

        /// <summary>
        /// 上传扫描数据
        /// </summary>
        /// <param name="patientId">病人ID</param>
        /// <param name="examId">检查ID</param>
        /// <param name="workOrderId">离线工单ID</param>
        /// <param name="filePath">本地路径</param>
        /// <param name="welsavoVidType">文件本质类型</param>
        /// <param name="description">描述</param>
        /// <param name="welsavoPatientInfo">病人信息</param>
        /// <param name="welsavoMeasuredResults">测量数据</param>
        /// <param name="welsavoCommentResult">评语数据</param>
        /// <returns>WELSAVOVidData的Id</returns>
        string UploadScanData(string patientId, string examId, string workOrderId, string filePath,
            WELSAVOVidType welsavoVidType, string description, WELSAVOPatientScanInfo welsavoPatientInfo
            , WELSAVOMeasuredResults welsavoMeasuredResults = null, WELSAVOCommentResults welsavoCommentResult = null);

        /// <summary>
        /// 重传扫描数据
        /// </summary>
        /// <param name="welsavoVidDataFilePathList">待上传的文件路径</param>
        void ReUploadScanData(IEnumerable<string> welsavoVidDataFilePathList);

        /// <summary>
        /// 删除指定扫描数据
        /// </summary>
        /// <param name="filePath">待删除的文件路径</param>
        void DeleteScanData(string filePath);

        /// <summary>
        /// 获取所有失败的扫描数据
        /// </summary>
        /// <returns>welsavoVidData列表</returns>
        IEnumerable<WELSAVOVidData> LoadFailedScanDatas();

        /// <summary>
        /// 清理ExamRecorder中所有创建过的StudyInfo，StudyObject和用于检查的图像（包括未关闭的和已关闭的但不会上传的，只有在超声界面调用该方法）
        /// </summary>
        void ClearExamRecorderCache();
        //Cloud
        /// <summary>
        /// 结束一个检查
        /// </summary>
        /// <param name="examId">检查ID</param>
        /// <returns>完成结果</returns>
        bool FinishvCloudExam(string examId);

        /// <summary>
        /// 获取离线收集数据列表信息
        /// </summary>
        List<FISvCloudExamInfo> GetvCloudExamList();

        /// <summary>
        /// 修改配对的数据
        /// </summary>
        bool UpdateExamPairInfo(List<WELSAVOExamPairInfo> examPairInfos);

        /// <summary>
        /// 获取当前病人的报告图片和多期
        /// </summary>
        List<WELSAVOReportImageInfo> GetReportImages(string patientId, string examId);
    }
}

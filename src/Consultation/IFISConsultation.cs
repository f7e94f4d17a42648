/*
 * Client-facing consultation interface that mirrors IConsultationService but passes camera,
 * microphone and speaker info objects from MelmeNix.Hardware instead of string ids. Events report
 * login status, local, remote and ultrasound video frames, record changes, incoming requests,
 * member changes, board data and page switches. Request and reply calls return WELSAVOLiveStates,
 * record calls return bool, and Dispose comes through IDisposable.
 */
using System;
using System.Collections.Generic;

namespace MelmeNix.Consultation
{
    public interface IFISConsultation : IDisposable
    {
        event EventHandler<WELSAVOUserLoginStatusArgs> UserStatusChanged;
        event EventHandler<WELSAVOConsultationVideoFrameData> ConsultationLocalVideoFrameArrived;
        event EventHandler<WELSAVOConsultationVideoFrameData> ConsultationRemoteVideoFrameArrived;
        /// <summary>
        /// Ultrasound image and camera frames use LiveVideo.WELSAVOVideoFrameData, while the local
        /// and remote consultation frames use WELSAVOConsultationVideoFrameData.
        /// </summary>
        event EventHandler<LiveVideo.WELSAVOVideoFrameData> ConsultationUltrasoundImageFrameArrived;
        event EventHandler<LiveVideo.WELSAVOVideoFrameData> ConsultationUltrasoundCameraFrameArrived;
        event EventHandler<WELSAVOConsultationRecordCollectionChangedArgs> ConsultationRecordsChanged;
        event EventHandler<WELSAVOConsultationRecord> ConsultationRecordUpdated;
        /// <summary>
        /// Gives the end reason as a WELSAVOConsultationDisconnectedType value, such as Timeout or
        /// HangUpBySelf.
        /// </summary>
        event EventHandler<WELSAVOConsultationDisconnectedType> ConsultationDisconnected;

        /// <summary>
        /// Carries a WELSAVOConsultationInfo, the same payload type as
        /// JoinConsultationNotifyArrived.
        /// </summary>
        event EventHandler<WELSAVOConsultationInfo> ConsultationRequestArrived;

        /// <summary>
        /// Join and reject notices use different payloads: WELSAVOConsultationInfo and
        /// WELSAVOConsultationSubscriberInfo.
        /// </summary>
        event EventHandler<WELSAVOConsultationInfo> JoinConsultationNotifyArrived;
        event EventHandler<WELSAVOConsultationSubscriberInfo> RejectConsultationNotifyArrived;
        event EventHandler<WELSAVOConsultationMemberNotification> ConsultationMemberChangedNotificationArrived;

        event EventHandler<WELSAVOInteractiveBoardInfo> InteractiveBoardInfoArrived;
        /// <summary>
        /// Board clearing is signalled with plain EventArgs and carries no board info.
        /// </summary>
        event EventHandler ClearInteractiveBoardArrived;
        /// <summary>
        /// webpage
        /// </summary>
        event EventHandler<string> StartWebConsultationEvent;

        // ForFlutter
        /// <summary>
        /// 操作虚拟键盘
        /// </summary>
        event EventHandler<WELSAVOControlPositionInfo> IsShowSoftKeyBoardEvent;
        /// <summary>
        /// 回退到超声界面
        /// </summary>
        event EventHandler SwitchToFlyinsonoPage;
        event EventHandler<WELSAVOChangeLiveConsultationResult> ChangeLiveConsultationEvent;

        bool IsConsulting();
        /// <summary>
        /// Login and Logoff return void, so no result comes back from the call itself.
        /// </summary>
        void Login(string userName, string password);
        void Logoff();

        WELSAVOLiveStates RejectConsultation();
        /// <summary>
        /// Takes device info objects, whereas IConsultationService.AcceptConsultation takes their
        /// ids as strings.
        /// </summary>
        WELSAVOLiveStates AcceptConsultation(MelmeNix.Hardware.WELSAVOCameraInfo cameraInfo,
            MelmeNix.Hardware.WELSAVOMicInfo micInfo, MelmeNix.Hardware.WELSAVOSpeakerInfo speakerInfo);

        WELSAVOLiveStates HangupConsultation();

        /// <summary>
        /// The recipient list is passed along with the chosen devices, and the returned code
        /// reports the outcome.
        /// </summary>
        WELSAVOLiveStates RequestConsultation(List<WELSAVORecipientInfo> recipients,
            MelmeNix.Hardware.WELSAVOCameraInfo cameraInfo, MelmeNix.Hardware.WELSAVOMicInfo micInfo, MelmeNix.Hardware.WELSAVOSpeakerInfo speakerInfo);

        /// <summary>
        /// Takes no forceClosed flag, unlike IConsultationService.CancelConsultationRequest.
        /// </summary>
        WELSAVOLiveStates CancelConsultationRequest();

        /// <summary>
        /// 100
        /// </summary>
        /// <param name="welsavoConsultationRecord"></param>
        /// <returns></returns>
        bool ApplyConsultationRecord(WELSAVOConsultationRecord welsavoConsultationRecord);
        /// <summary>
        /// Delete and withdraw address a record only by id and report success as a bool.
        /// </summary>
        bool DeleteConsultationRecord(string consultationId);
        bool WithDrawConsultationRecord(string consultationId);
        /// <summary>
        /// 200
        /// </summary>
        /// <param name="welsavoConsultationRecord"></param>
        /// <returns></returns>
        bool UpdateConsultationRecord(WELSAVOConsultationRecord welsavoConsultationRecord);
        /// <summary>
        /// Takes a whole record, like ApplyConsultationRecord and UpdateConsultationRecord, and
        /// returns a bool.
        /// </summary>
        bool ArrangeConsultationRecord(WELSAVOConsultationRecord welsavoConsultationRecord);

        WELSAVOOrganizationInfo GetHospitalInfo();
        IEnumerable<WELSAVODoctorInfo> GetExperts(string hospitalId);

        WELSAVOLiveStates GetCurrentConsultationLiveStates();

        /// <summary>
        /// Sets the current record by id; GetCurrentConsultationLiveStates and
        /// GetCurrentConsultationRecordReportImage take no id of their own.
        /// </summary>
        void SetCurrentConsultationRecord(string consultationId);
        /// <summary>
        /// 发送交互式白板信息
        /// </summary>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        bool SendInteractiveBoardData(string jsonData);

        /// <summary>
        /// 清除交互式白板信息
        /// </summary>
        /// <returns></returns>
        bool ClearInteractiveBoardData();

        /// <summary>
        /// 获取当前会诊记录的报告数据
        /// </summary>
        /// <returns></returns>
        IEnumerable<byte[]> GetCurrentConsultationRecordReportImage();

        /// <summary>
        /// The filter comes first, and startIndex and pageSize default to 0 and 30, so
        /// GetConsultationRecordList(filter) asks for 30 records from index 0. IConsultationService
        /// puts the paging values first and has no defaults. The call returns only a bool.
        /// </summary>
        bool GetConsultationRecordList(WELSAVOConsultationRecordFilter welsavoConsultationRecordFilter, int startIndex = 0, int pageSize = 30);

        string GetQRCodeInfoForScanLogin();
        /// <summary>
        /// 紧急会诊接口
        /// </summary>
        /// <param name="cameraInfo"></param>
        /// <param name="micInfo"></param>
        /// <param name="speakerInfo"></param>
        WELSAVOLiveStates RequestEmergencyConsultation(MelmeNix.Hardware.WELSAVOCameraInfo cameraInfo,
            MelmeNix.Hardware.WELSAVOMicInfo micInfo, MelmeNix.Hardware.WELSAVOSpeakerInfo speakerInfo);

        /// <summary>
        /// 取消紧急会诊
        /// </summary>
        WELSAVOLiveStates CancelEmergencyConsultation();

        /// <summary>
        /// 紧急会诊状态通知
        /// </summary>
        event EventHandler<WELSAVODoctorInfo> EmergencyConsultationRequestArrived;

        /// <summary>
        /// 同意紧急会诊
        /// </summary>
        /// <param name="cameraInfo"></param>
        /// <param name="micInfo"></param>
        /// <param name="speakerInfo"></param>
        WELSAVOLiveStates AcceptEmergencyConsultation(MelmeNix.Hardware.WELSAVOCameraInfo cameraInfo, 
            MelmeNix.Hardware.WELSAVOMicInfo micInfo, MelmeNix.Hardware.WELSAVOSpeakerInfo speakerInfo);
        /// <summary>
        /// 拒绝紧急会诊
        /// </summary>
        /// <returns></returns>
        WELSAVOLiveStates RejectEmergencyConsultation();

        //ForFlutter
        event EventHandler<List<string>> MuteVideoUserListNotifyArrived;

        event EventHandler<Lorvizo.FISvCloudExamInfo> SwitchToLocalPatientEvent;
        /// <summary>
        /// 新版数据服务
        /// </summary>
        /// <param name="welsavoPatientPairInfo"></param>
        /// <returns></returns>
        bool UpdatePatientPairInfo(WELSAVOPatientPairInfo welsavoPatientPairInfo);
        string GetConsultationUrl();
    }
}

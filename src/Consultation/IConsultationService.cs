/*
 * Declares the consultation service contract: login and logoff, consultation record management,
 * hospital and expert lookups, live and emergency consultation requests and replies, an
 * interactive board and paged record queries. Live calls take camera, microphone and speaker ids
 * as strings and return a WELSAVOLiveStates code, where OK is zero and the other values name
 * specific outcomes. Record calls return bool success flags. Members tagged with the ForFlutter
 * attribute take DTO arguments and, with one exception, return WELSAVOResultInfoDTO.
 */
using System.Collections.Generic;
namespace MelmeNix.Consultation
{
    public interface IConsultationService : IService
    {
        /// <summary>
        /// Login and Logoff return void, so the call itself gives the caller no result to check.
        /// </summary>
        void Login(string userName, string password);
        void Logoff();

        string GetQRCodeInfoForScanLogin();
        /// <summary>
        /// 申请应诊会诊，需要专家审批
        /// </summary>
        /// <param name="welsavoConsultationRecord"></param>
        /// <returns></returns>
        bool ApplyConsultationRecord(WELSAVOConsultationRecord welsavoConsultationRecord);
        /// <summary>
        /// Deleting and withdrawing both address a record only by its consultation id and report
        /// the outcome as a bool.
        /// </summary>
        bool DeleteConsultationRecord(string consultationId);
        bool WithDrawConsultationRecord(string consultationId);
        /// <summary>
        /// 编图报告
        /// </summary>
        /// <param name="consultationRecord"></param>
        /// <returns></returns>
        bool UpdateConsultationRecord(WELSAVOConsultationRecord consultationRecord);
        /// <summary>
        /// 安排会诊，无需专家审批
        /// </summary>
        /// <param name="welsavoConsultationRecord"></param>
        /// <returns></returns>
        bool ArrangeConsultationRecord(WELSAVOConsultationRecord welsavoConsultationRecord);
        WELSAVOOrganizationInfo GetHospitalInfo();
        IEnumerable<WELSAVODoctorInfo> GetExperts(string hospitalId);
        /// <summary>
        /// Accepting takes the device ids to use for the session, and the returned
        /// WELSAVOLiveStates code reports the outcome.
        /// </summary>
        WELSAVOLiveStates AcceptConsultation(string cameraHardwareId, string micHardwareId,
            string speakerHardwareId);
        WELSAVOLiveStates RejectConsultation();
        WELSAVOLiveStates HangupConsultation();

        /// <summary>
        /// Sends a request to the listed recipients with the chosen device ids and returns a
        /// WELSAVOLiveStates code.
        /// </summary>
        WELSAVOLiveStates RequestConsultation(List<WELSAVORecipientInfo> recipientIds,
            string cameraHardwareId, string micHardwareId, string speakerHardwareId);
        /// <summary>
        /// Only this service version takes forceClosed; IFISConsultation.CancelConsultationRequest
        /// has no parameter.
        /// </summary>
        WELSAVOLiveStates CancelConsultationRequest(bool forceClosed);
        WELSAVOLiveStates GetCurrentConsultationLiveStates();
        /// <summary>
        /// Sets the current record by id. The members named with Current, such as
        /// GetCurrentConsultationLiveStates and GetCurrentConsultationRecordReportImage, take no id
        /// of their own.
        /// </summary>
        void SetCurrentConsultationRecord(string consultationId);

        /// <summary>
        /// Board data is passed as a single string, and ClearInteractiveBoardData needs no
        /// argument.
        /// </summary>
        bool SendInteractiveBoardData(string jsonData);
        bool ClearInteractiveBoardData();

        /// <summary>
        /// get current consultation record report image
        /// </summary>
        /// <returns></returns>
        IEnumerable<byte[]> GetCurrentConsultationRecordReportImage();

        /// <summary>
        /// Paging uses a start index and a page size, but the call returns only a bool, so the
        /// records themselves do not come back from it.
        /// </summary>
        bool GetConsultationRecordList(int startIndex, int pageSize, WELSAVOConsultationRecordFilter consultationRecordFilter);
        /// <summary>
        /// 紧急会诊
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="micId"></param>
        /// <param name="speakerId"></param>
        /// <returns></returns>
        WELSAVOLiveStates RequestEmergencyConsultation(string cameraId, string micId, string speakerId);

        /// <summary>
        /// 取消紧急会诊
        /// </summary>
        /// <returns></returns>
        WELSAVOLiveStates CancelEmergencyConsultation();

        /// <summary>
        /// 接受紧急会诊
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="micId"></param>
        /// <param name="speakerId"></param>
        /// <returns></returns>
        WELSAVOLiveStates AcceptEmergencyConsultation(string cameraId, string micId, string speakerId);
        /// <summary>
        /// The emergency calls mirror the normal request, cancel, accept and reject calls, taking
        /// string device ids where needed and returning WELSAVOLiveStates.
        /// </summary>
        WELSAVOLiveStates RejectEmergencyConsultation();

        // ForFlutter
        #region ForFlutter
        /// <summary>
        /// 发送会诊关键信息
        /// </summary>
        /// <param name="welsavoFlutterLiveConsultationInfo"></param>
        /// <returns></returns>
        [WELSAVOAttribute("ForFlutter")]
        WELSAVOResultInfoDTO SendFlutterLiveConsultationInfo(WELSAVOFlutterLiveConsultationInfo welsavoFlutterLiveConsultationInfo);
        /// <summary>
        /// Flutter entry points that report back through WELSAVOResultInfoDTO.
        /// </summary>
        [WELSAVOAttribute("ForFlutter")]
        WELSAVOResultInfoDTO StartLiveConsultationFromFlutter(WELSAVOLiveConsultationRequestDTO welsavoLiveConsultationRequestDTO);
        [WELSAVOAttribute("ForFlutter")]
        WELSAVOResultInfoDTO HangupLiveConsultationFromFlutter(WELSAVOHangupLiveConsultationDTO welsavoHangupLiveConsultationDTO);
        [WELSAVOAttribute("ForFlutter")]
        WELSAVOResultInfoDTO LiveConsultationMemberChangedFromFlutter(WELSAVOConsultationMemberChangeDTO welsavoConsultationMemberChangeDTO);
        [WELSAVOAttribute("ForFlutter")]
        WELSAVOResultInfoDTO ChangeLiveConsultationFromFlutter(WELSAVOChangeLiveConsultationDTO welsavoChangeLiveConsultationDTO);
        [WELSAVOAttribute("ForFlutter")]
        WELSAVOResultInfoDTO SwitchToLocalPatientFromFlutter(WELSAVOSwitchToLocalPatientRequestDTO welsavoSwitchToLocalPatientRequestDTO);
        [WELSAVOAttribute("ForFlutter")]
        WELSAVOResultInfoDTO ReceiveWhiteBoardDataFromFlutter(WELSAVOWhiteBoardDataDTO welsavoWhiteBoardDataDTO);
        [WELSAVOAttribute("ForFlutter")]
        WELSAVOResultInfoDTO SwitchVideoPlayFromFlutter(WELSAVOSwtichVideoPlayDTO welsavoVideoPlayChangedDTO);
        [WELSAVOAttribute("ForFlutter")]
        WELSAVOResultInfoDTO StartOnlyForRtmpPushingFromFlutter(WELSAVOStartOnlyForRtmpPushingDTO welsavoStartOnlyForRtmpPushingDTO);
        /// <summary>
        /// Takes no DTO, unlike StartOnlyForRtmpPushingFromFlutter.
        /// </summary>
        [WELSAVOAttribute("ForFlutter")]
        WELSAVOResultInfoDTO StopOnlyForRtmpPushingFromFlutter();

        /// <summary>
        /// Reuses WELSAVOChangeLiveConsultationDTO from ChangeLiveConsultationFromFlutter, so a
        /// change to that DTO affects both calls.
        /// </summary>
        [WELSAVOAttribute("ForFlutter")]
        WELSAVOResultInfoDTO ChangeConsultationCodeOnlyForRtmpPushingFromFlutter(WELSAVOChangeLiveConsultationDTO welsavoChangeLiveConsultationDTO);

        /// <summary>
        /// This is the only member tagged ForFlutter here that returns WELSAVOLiveConsultationState
        /// rather than WELSAVOResultInfoDTO.
        /// </summary>
        [WELSAVOAttribute("ForFlutter")]
        WELSAVOLiveConsultationState CheckLiveConsultationState();
        #endregion
        /// <summary>
        /// 新版数据服务
        /// </summary>
        /// <param name="welsavoPatientPairInfo"></param>
        /// <returns></returns>
        bool UpdatePatientPairInfo(WELSAVOPatientPairInfo welsavoPatientPairInfo);
        string GetConsultationUrl();

        /// <summary>
        /// 操作本地Pad虚拟键盘
        /// </summary>
        /// <param name="welsavoPositionInfo"></param>
        /// <returns></returns>
        [WELSAVOAttribute("ForFlutter")]
        WELSAVOResultInfoDTO OperateSoftKeyBoard(WELSAVOControlPositionInfo welsavoPositionInfo);
        [WELSAVOAttribute("ForFlutter")]
        WELSAVOResultInfoDTO SwitchToFlyinsonoPage();
        /// <summary>
        /// Takes the same WELSAVOUserLoginStatusArgs type that IFISConsultation.UserStatusChanged
        /// carries.
        /// </summary>
        [WELSAVOAttribute("ForFlutter")]
        WELSAVOResultInfoDTO InformUserStatusFormFlutter(WELSAVOUserLoginStatusArgs userLoginStatusArgs);
    }
}

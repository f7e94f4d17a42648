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
    /// <summary>The helper's ConsultationService (not yet served: every call fails).</summary>
    public class ConsultationService : IConsultationService
    {
        public void Login(string userName, string password) => throw new NotSupportedException();

        public void Logoff() => throw new NotSupportedException();

        public string GetQRCodeInfoForScanLogin() => throw new NotSupportedException();

        public bool ApplyConsultationRecord(WELSAVOConsultationRecord welsavoConsultationRecord) => throw new NotSupportedException();

        public bool DeleteConsultationRecord(string consultationId) => throw new NotSupportedException();

        public bool WithDrawConsultationRecord(string consultationId) => throw new NotSupportedException();

        public bool UpdateConsultationRecord(WELSAVOConsultationRecord consultationRecord) => throw new NotSupportedException();

        public bool ArrangeConsultationRecord(WELSAVOConsultationRecord welsavoConsultationRecord) => throw new NotSupportedException();

        public WELSAVOOrganizationInfo GetHospitalInfo() => throw new NotSupportedException();

        public IEnumerable<WELSAVODoctorInfo> GetExperts(string hospitalId) => throw new NotSupportedException();

        public WELSAVOLiveStates AcceptConsultation(string cameraHardwareId, string micHardwareId, string speakerHardwareId) => throw new NotSupportedException();

        public WELSAVOLiveStates RejectConsultation() => throw new NotSupportedException();

        public WELSAVOLiveStates HangupConsultation() => throw new NotSupportedException();

        public WELSAVOLiveStates RequestConsultation(List<WELSAVORecipientInfo> recipientIds, string cameraHardwareId, string micHardwareId, string speakerHardwareId) => throw new NotSupportedException();

        public WELSAVOLiveStates CancelConsultationRequest(bool forceClosed) => throw new NotSupportedException();

        public WELSAVOLiveStates GetCurrentConsultationLiveStates() => throw new NotSupportedException();

        public void SetCurrentConsultationRecord(string consultationId) => throw new NotSupportedException();

        public bool SendInteractiveBoardData(string jsonData) => throw new NotSupportedException();

        public bool ClearInteractiveBoardData() => throw new NotSupportedException();

        public IEnumerable<byte[]> GetCurrentConsultationRecordReportImage() => throw new NotSupportedException();

        public bool GetConsultationRecordList(int startIndex, int pageSize, WELSAVOConsultationRecordFilter consultationRecordFilter) => throw new NotSupportedException();

        public WELSAVOLiveStates RequestEmergencyConsultation(string cameraId, string micId, string speakerId) => throw new NotSupportedException();

        public WELSAVOLiveStates CancelEmergencyConsultation() => throw new NotSupportedException();

        public WELSAVOLiveStates AcceptEmergencyConsultation(string cameraId, string micId, string speakerId) => throw new NotSupportedException();

        public WELSAVOLiveStates RejectEmergencyConsultation() => throw new NotSupportedException();

        public WELSAVOResultInfoDTO SendFlutterLiveConsultationInfo(WELSAVOFlutterLiveConsultationInfo welsavoFlutterLiveConsultationInfo) => throw new NotSupportedException();

        public WELSAVOResultInfoDTO StartLiveConsultationFromFlutter(WELSAVOLiveConsultationRequestDTO welsavoLiveConsultationRequestDTO) => throw new NotSupportedException();

        public WELSAVOResultInfoDTO HangupLiveConsultationFromFlutter(WELSAVOHangupLiveConsultationDTO welsavoHangupLiveConsultationDTO) => throw new NotSupportedException();

        public WELSAVOResultInfoDTO LiveConsultationMemberChangedFromFlutter(WELSAVOConsultationMemberChangeDTO welsavoConsultationMemberChangeDTO) => throw new NotSupportedException();

        public WELSAVOResultInfoDTO ChangeLiveConsultationFromFlutter(WELSAVOChangeLiveConsultationDTO welsavoAcceptLiveConsultationRequestDTO) => throw new NotSupportedException();

        public WELSAVOResultInfoDTO SwitchToLocalPatientFromFlutter(WELSAVOSwitchToLocalPatientRequestDTO welsavoSwitchToLocalPatientRequestDTO) => throw new NotSupportedException();

        public WELSAVOResultInfoDTO ReceiveWhiteBoardDataFromFlutter(WELSAVOWhiteBoardDataDTO welsavoWhiteBoardDataDTO) => throw new NotSupportedException();

        public WELSAVOResultInfoDTO SwitchVideoPlayFromFlutter(WELSAVOSwtichVideoPlayDTO welsavoVideoPlayChangedDTO) => throw new NotSupportedException();

        public WELSAVOResultInfoDTO StartOnlyForRtmpPushingFromFlutter(WELSAVOStartOnlyForRtmpPushingDTO welsavoStartOnlyForRtmpPushingDTO) => throw new NotSupportedException();

        public WELSAVOResultInfoDTO StopOnlyForRtmpPushingFromFlutter() => throw new NotSupportedException();

        public WELSAVOResultInfoDTO ChangeConsultationCodeOnlyForRtmpPushingFromFlutter(WELSAVOChangeLiveConsultationDTO welsavoChangeLiveConsultationDTO) => throw new NotSupportedException();

        public WELSAVOLiveConsultationState CheckLiveConsultationState() => throw new NotSupportedException();

        public bool UpdatePatientPairInfo(WELSAVOPatientPairInfo welsavoPatientPairInfo) => throw new NotSupportedException();

        public string GetConsultationUrl() => throw new NotSupportedException();

        public WELSAVOResultInfoDTO OperateSoftKeyBoard(WELSAVOControlPositionInfo welsavoPositionInfo) => throw new NotSupportedException();

        public WELSAVOResultInfoDTO SwitchToFlyinsonoPage() => throw new NotSupportedException();

        public WELSAVOResultInfoDTO InformUserStatusFormFlutter(WELSAVOUserLoginStatusArgs userLoginStatusArgs) => throw new NotSupportedException();
    }
}

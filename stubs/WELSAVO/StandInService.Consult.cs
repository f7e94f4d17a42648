// Stand-in for the helper process WELSAVO.exe, written for this project: the far side of a consultation.
using MelmeNix.Consultation;
using MelmeNix.LiveVideo;
using WELSAVOStandIn.Services;

namespace WELSAVOStandIn
{
    public partial interface IStandInService
    {
        /// <summary>A phone logged on as the doctor with this account scans the QR text the helper gave out.</summary>
        bool ConsultationScanLogin(string qrText, string account);

        /// <summary>The doctor asks the logged-on user for a consultation, or an emergency one.</summary>
        bool ConsultationRequestFrom(string doctorId, bool isEmergency);

        /// <summary>A recipient of the user's request accepts or rejects it.</summary>
        bool ConsultationAnsweredBy(string doctorId, bool accept);

        bool ConsultationHungUpByOther();

        /// <summary>A doctor joins, changes or leaves the live session, as member.OperationType says.</summary>
        bool ConsultationMemberChanged(WELSAVOConsultationMemberInfo member);

        /// <summary>A live member's video changes size: the new size is announced, then its frames follow at it.</summary>
        bool ConsultationRemoteImageSizeChanged(string doctorId, int width, int height);

        /// <summary>A member draws on the board; empty jsonData clears it.</summary>
        bool ConsultationBoardDrawnBy(string doctorId, string jsonData);

        /// <summary>The expert's side changes a record, with the report's images when it reports.</summary>
        bool ConsultationRecordChanged(string consultationId, WELSAVOConsultationState state, List<byte[]> reportImages);
    }

    public partial class StandInService
    {
        public bool ConsultationScanLogin(string qrText, string account) => ConsultationService.Instance.ScanLogin(qrText, account);

        public bool ConsultationRequestFrom(string doctorId, bool isEmergency) => ConsultationService.Instance.Arrive(doctorId, isEmergency);

        public bool ConsultationAnsweredBy(string doctorId, bool accept) => ConsultationService.Instance.AnsweredBy(doctorId, accept);

        public bool ConsultationHungUpByOther() => ConsultationService.Instance.HungUpByOther();

        public bool ConsultationMemberChanged(WELSAVOConsultationMemberInfo member) => ConsultationService.Instance.MemberChanged(member);

        public bool ConsultationRemoteImageSizeChanged(string doctorId, int width, int height) => ConsultationService.Instance.RemoteImageSizeChanged(new WELSAVORemoteImageSize(width, height, doctorId));

        public bool ConsultationBoardDrawnBy(string doctorId, string jsonData) => ConsultationService.Instance.BoardDrawnBy(doctorId, jsonData);

        public bool ConsultationRecordChanged(string consultationId, WELSAVOConsultationState state, List<byte[]> reportImages) => ConsultationService.Instance.RecordChanged(consultationId, state, reportImages);
    }
}

/*
 * Pairs a consultation id with a patient exam record as the result of a live-consultation change.
 * The constructor sets both, and both stay settable.
 */
using MelmeNix.Lorvizo;

namespace MelmeNix.Consultation {
    public class WELSAVOChangeLiveConsultationResult {

        public WELSAVOChangeLiveConsultationResult(string consultationId, FISvCloudExamInfo patientInfo) {
            ConsultationId = consultationId;
            PatientInfo = patientInfo;
        }

        public string ConsultationId { get; set; }
        public FISvCloudExamInfo PatientInfo { get; set; }
    }
}

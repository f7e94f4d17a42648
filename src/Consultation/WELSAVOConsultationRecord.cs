namespace MelmeNix.Consultation
{
    /// <summary>
    /// A booked consultation: the patient and exam it is about, the hospital and expert asked,
    /// when it takes place and how far it has got.
    /// </summary>
    public class WELSAVOConsultationRecord
    {
        /// <summary>
        /// Consultation id that Delete, WithDraw and SetCurrent take.
        /// </summary>
        public string Id { get; set; }

        public WELSAVOConsultationState State { get; set; }

        /// <summary>
        /// Time the consultation is booked for.
        /// </summary>
        public DateTime AppointmentTime { get; set; }

        public string PatientName { get; set; }

        public WELSAVOGenderType PatientGender { get; set; }

        /// <summary>
        /// Body region the exam is filed under.
        /// </summary>
        public WELSAVOInspectionItemType InspectionItem { get; set; }

        /// <summary>
        /// Hospital asked for the consultation.
        /// </summary>
        public string OrganizationId { get; set; }

        /// <summary>
        /// Doctor asked to handle it.
        /// </summary>
        public string ExpertId { get; set; }

        /// <summary>
        /// Quality review outcome of the exam.
        /// </summary>
        public WELSAVOQualityType Quality { get; set; }
    }
}

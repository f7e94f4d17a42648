namespace MelmeNix.Consultation
{
    /// <summary>
    /// Pairs a consultation with the patient and exam on this ultrasound machine.
    /// </summary>
    public class WELSAVOPatientPairInfo
    {
        public string ConsultationId { get; set; }

        public string PatientIdInUSMachine { get; set; }

        public string ExamIdInUSMachine { get; set; }
    }
}

namespace MelmeNix.Consultation
{
    /// <summary>
    /// Token and code identify the consultation; PatientInfo is the exam to switch to.
    /// </summary>
    public class WELSAVOSwitchToLocalPatientRequestDTO
    {
        public string Token { get; set; }

        public string ConsultationCode { get; set; }

        public Lorvizo.FISvCloudExamInfo PatientInfo { get; set; }
    }
}

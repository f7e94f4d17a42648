namespace MelmeNix.Consultation
{
    /// <summary>
    /// Token and code identify the consultation to start; Members holds whom it includes.
    /// </summary>
    public class WELSAVOLiveConsultationRequestDTO
    {
        public string Token { get; set; }

        public string ConsultationCode { get; set; }

        public List<WELSAVOConsultationMemberInfo> Members { get; set; }
    }
}

namespace MelmeNix.Consultation
{
    /// <summary>
    /// Token and code identify the consultation to hang up.
    /// </summary>
    public class WELSAVOHangupLiveConsultationDTO
    {
        public string Token { get; set; }

        public string ConsultationCode { get; set; }
    }
}

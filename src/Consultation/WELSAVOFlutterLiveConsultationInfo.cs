namespace MelmeNix.Consultation
{
    /// <summary>
    /// Key facts of the live consultation Flutter runs: token, code and the local user's id.
    /// </summary>
    public class WELSAVOFlutterLiveConsultationInfo
    {
        public string Token { get; set; }

        public string ConsultationCode { get; set; }

        public string UserId { get; set; }
    }
}

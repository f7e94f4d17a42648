namespace MelmeNix.Consultation
{
    /// <summary>
    /// Token and code identify the consultation; JsonData is the whiteboard content and UserId who drew it.
    /// </summary>
    public class WELSAVOWhiteBoardDataDTO
    {
        public string Token { get; set; }

        public string ConsultationCode { get; set; }

        public string UserId { get; set; }

        public string JsonData { get; set; }
    }
}

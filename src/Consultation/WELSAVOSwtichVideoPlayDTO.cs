namespace MelmeNix.Consultation
{
    /// <summary>
    /// Token and code identify the consultation; the video of UserId is started or stopped by IsPlay.
    /// </summary>
    public class WELSAVOSwtichVideoPlayDTO
    {
        public string Token { get; set; }

        public string ConsultationCode { get; set; }

        public string UserId { get; set; }

        public bool IsPlay { get; set; }
    }
}

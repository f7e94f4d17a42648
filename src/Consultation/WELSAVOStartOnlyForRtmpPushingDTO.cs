namespace MelmeNix.Consultation
{
    /// <summary>
    /// Token and code identify the consultation; RtmpUrl is where the stream is pushed.
    /// </summary>
    public class WELSAVOStartOnlyForRtmpPushingDTO
    {
        public string Token { get; set; }

        public string ConsultationCode { get; set; }

        public string RtmpUrl { get; set; }
    }
}

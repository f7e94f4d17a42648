namespace MelmeNix.Consultation
{
    /// <summary>
    /// Live consultation state as reported to Flutter: the live state code and the consultation
    /// it belongs to (null when none is live).
    /// </summary>
    public class WELSAVOLiveConsultationState
    {
        public WELSAVOLiveStates LiveState { get; set; }

        public string? ConsultationCode { get; set; }
    }
}

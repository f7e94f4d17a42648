namespace MelmeNix.Consultation
{
    /// <summary>
    /// A consultation video frame with the member it shows. The member info is null until the
    /// member list holds that user, and again after the member is deleted.
    /// </summary>
    public class WELSAVOConsultationVideoFrameData
    {
        /// <summary>
        /// Frame size and pixels.
        /// </summary>
        public LiveVideo.WELSAVOVideoFrameData VideoFrameData { get; set; }

        /// <summary>
        /// Member whose video this is.
        /// </summary>
        public WELSAVOConsultationMemberInfo? ConsultationMemberInfo { get; set; }
    }
}

namespace MelmeNix.Consultation
{
    /// <summary>
    /// A live consultation as a request or join notice carries it: its id, this user's side and
    /// the full member list.
    /// </summary>
    public class WELSAVOConsultationInfo
    {
        /// <summary>
        /// Id of the consultation.
        /// </summary>
        public string ConsultationId { get; set; }

        /// <summary>
        /// Whether this user started the consultation or received it.
        /// </summary>
        public WELSAVOChatRole ChatRole { get; set; }

        /// <summary>
        /// All members; replaces the local member list.
        /// </summary>
        public List<WELSAVOConsultationMemberInfo> ConsultationMemberInfos { get; set; }
    }
}

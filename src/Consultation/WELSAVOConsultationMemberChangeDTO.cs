namespace MelmeNix.Consultation
{
    /// <summary>
    /// Token and code identify the consultation; each member's OperationType says how it changed.
    /// </summary>
    public class WELSAVOConsultationMemberChangeDTO
    {
        public string Token { get; set; }

        public string ConsultationCode { get; set; }

        public List<WELSAVOConsultationMemberInfo> Members { get; set; }
    }
}

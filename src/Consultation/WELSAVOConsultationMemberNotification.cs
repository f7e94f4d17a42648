namespace MelmeNix.Consultation
{
    /// <summary>
    /// Incremental member changes; each entry's OperationType says how it is applied.
    /// </summary>
    public class WELSAVOConsultationMemberNotification
    {
        public List<WELSAVOConsultationMemberInfo> Members { get; set; }
    }
}

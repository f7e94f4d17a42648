namespace MelmeNix.Consultation
{
    /// <summary>
    /// A user asked to join a live consultation, by id.
    /// </summary>
    public class WELSAVORecipientInfo
    {
        /// <summary>
        /// User id of the recipient, e.g. a doctor's Id.
        /// </summary>
        public string Id { get; set; }
    }
}

namespace MelmeNix.Consultation
{
    /// <summary>
    /// Side of a chat session, who started it or who received it.
    /// </summary>
    public enum WELSAVOChatRole
    {
        /// <summary>
        /// Launch a consultation
        /// </summary>
        Initiator,

        /// <summary>
        /// Receive a consultation request
        /// </summary>
        Recipient
    }
}

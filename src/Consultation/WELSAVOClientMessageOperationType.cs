namespace MelmeNix.Consultation
{
    /// <summary>
    /// Tells the message list how to apply an incoming change.
    /// </summary>
    public enum WELSAVOClientMessageOperationType
    {
        /// <summary>
        /// Add a new message into the message list. 
        /// </summary>
        Add,

        /// <summary>
        /// Refresh all loaded messages in the message list.
        /// </summary>
        Update,

        /// <summary>
        /// Delete a certain message from the message list.
        /// </summary>
        Delete
    }
}

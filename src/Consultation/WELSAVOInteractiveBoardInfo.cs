namespace MelmeNix.Consultation
{
    /// <summary>
    /// Whiteboard content from one participant, in the JSON form SendInteractiveBoardData sends.
    /// </summary>
    public class WELSAVOInteractiveBoardInfo
    {
        /// <summary>
        /// User id of the participant who drew it.
        /// </summary>
        public string UserId { get; set; }

        public string JsonData { get; set; }
    }
}

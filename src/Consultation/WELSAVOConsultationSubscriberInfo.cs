namespace MelmeNix.Consultation
{
    /// <summary>
    /// The user a consultation request was sent to, as reported when that user rejects it.
    /// </summary>
    public class WELSAVOConsultationSubscriberInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}

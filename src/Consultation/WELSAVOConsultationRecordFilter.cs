namespace MelmeNix.Consultation
{
    /// <summary>
    /// Narrows a record list; a null value does not filter.
    /// </summary>
    public class WELSAVOConsultationRecordFilter
    {
        public WELSAVOConsultationState? State { get; set; }

        /// <summary>
        /// Appointment time range, both ends included.
        /// </summary>
        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }
    }
}

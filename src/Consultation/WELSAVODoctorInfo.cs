namespace MelmeNix.Consultation
{
    /// <summary>
    /// A doctor: an expert of a hospital, or the caller of an emergency consultation.
    /// </summary>
    public class WELSAVODoctorInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Id of the doctor's hospital.
        /// </summary>
        public string OrganizationId { get; set; }

        /// <summary>
        /// Whether the doctor is online and can be asked for a live consultation.
        /// </summary>
        public bool IsOnline { get; set; }
    }
}

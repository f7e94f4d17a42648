namespace MelmeNix.Consultation
{
    /// <summary>
    /// One participant of a live consultation. OperationType tells a member-change notification
    /// whether this entry is added, updated or deleted.
    /// </summary>
    public class WELSAVOConsultationMemberInfo : ICloneable
    {
        /// <summary>
        /// User id of the member; remote frames and the local user are matched on it.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Display name of the member.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Part the member plays in the consultation.
        /// </summary>
        public WELSAVOConsultationRoleType RoleType { get; set; }

        /// <summary>
        /// Whether the member accepted, rejected, joined or left.
        /// </summary>
        public WELSAVOLiveConsultationMemberStatus Status { get; set; }

        /// <summary>
        /// How a member-change notification applies this entry.
        /// </summary>
        public WELSAVOClientMessageOperationType OperationType { get; set; }

        /// <summary>
        /// Shallow copy; every member is a string or an enum, so the copy shares nothing mutable.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
